/*
 * Checks RU Price security codes against the injected RU Price securities cache and turns the
 * matches into list-object update options. SetForm prepares the selection form with the RU Price
 * columns and that cache type. GetUpdateOptionsAsync later looks up the settings' codes, combines
 * the column fields with SelectedFields and HeaderType, and returns the options as a completed
 * task.
 */
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Commands.DictionariesHandler;
using RennoTra.Forms;
using RennoTra.Models;
using DataHubAdapter;
using RennoTra.Providers;
using System;

namespace RennoTra.Commands.SearchHandler
{
	internal class CheckRuPriceIdentifiers : BaseNonmodalCommand<ISelectObjectsForm, CheckRuPriceIdsSettings, CheckRuPriceIdentifiersFieldsCmd>
	{
		private readonly IRuPriceSecuritiesCache _ruPriceCache;
		private readonly IUniversalFieldsProvider _fieldsProvider;

		public CheckRuPriceIdentifiers(IRuPriceSecuritiesCache ruPriceCache, IUniversalFieldsProvider fieldsProvider)
		{
			_ruPriceCache = ruPriceCache;
			_fieldsProvider = fieldsProvider;
		}

		protected override void SetForm(ISelectObjectsForm form, CheckRuPriceIdsSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
		{
			form.SetColumns<RUPriceSecuritiesFieldsEx>();
			form.ResolveCache<IRuPriceSecuritiesCache>();
		}

		public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CheckRuPriceIdsSettings settings)
		{
			var foundIdentifierItems = _ruPriceCache.CheckIdentifiers(settings.Codes);

			return Task.FromResult(CommandsExt.GetCommonOptions(CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<RUPriceSecuritiesFieldsEx>(), settings.SelectedFields, settings.HeaderType), foundIdentifierItems, settings));
		}
	}
}
