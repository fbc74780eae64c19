/*
 * Checks trading instrument codes through the InfoCom provider, both while the user picks objects
 * and when update options are built. SetForm installs GetFindResult as the form's object loader,
 * so lookups made on the form go to the provider. GetUpdateOptionsAsync makes the same provider
 * call for the codes saved in the settings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Forms;
using RennoTra.Models;
using DataHubAdapter;
using RennoTra.Providers;

namespace RennoTra.Commands.SearchHandler
{
	internal class CheckTradingInstruments : BaseNonmodalCommand<ISelectObjectsForm, CheckTradingInstrumentsSettings, CheckTradingInstrumentsFieldsCmd>
	{
		private readonly IInfoComProvider _infoComProvider;
		private readonly IUniversalFieldsProvider _fieldsProvider;

		public CheckTradingInstruments(IInfoComProvider infoComProvider, IUniversalFieldsProvider fieldsProvider)
		{
			_infoComProvider = infoComProvider;
			_fieldsProvider = fieldsProvider;
		}

		protected override void SetForm(ISelectObjectsForm form, CheckTradingInstrumentsSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
		{
			form.SetColumns<RennoTra.Models.TradingInstrumentsFields>();
			form.ResolveCache<ITradingInstrumentsCache>();
			form.ObjectLoader = GetFindResult;
		}

		private System.Collections.Generic.IEnumerable<FindResultItem> GetFindResult(System.Collections.Generic.IEnumerable<TypedId> codes)
		{
			// The loader must return a plain sequence. For that reason the async provider call
			// runs on a thread-pool task and its Result is taken synchronously.
			var instruments = Task.Run(async () => await _infoComProvider.CheckTradingInstrumentsAsync(codes.ToArray())).Result;
			// Results are grouped by RequestedCode with case ignored, and only the first item of
			// each group is kept. For example, "abc" and "ABC" give one row, and i numbers the
			// groups from 0.
			var findResult =
				instruments
					.ToLookup(v => v.RequestedCode, System.StringComparer.InvariantCultureIgnoreCase)
					.Select((v, i) => TypedIdExt.NewWithFoundTypeResultItem(v.First(), i));
			
			return findResult;
		}

		public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CheckTradingInstrumentsSettings settings)
		{
			var instruments = await _infoComProvider.CheckTradingInstrumentsAsync(settings.Codes);

			return CommandsExt.GetCommonOptions(CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<RennoTra.Models.TradingInstrumentsFields>(), settings.SelectedFields, settings.HeaderType), instruments, settings);
		}
	}
}
