/*
 * Checks instrument codes through the InfoCom provider and builds list-object update options.
 * SetForm gives the selection form the metadata columns and resolves the instrument cache for it.
 * GetUpdateOptionsAsync asks the remote provider, not that cache, about the codes held in the
 * settings.
 */
using System.Threading.Tasks;
using RennoTra.Forms;
using RennoTra.Models;
using DataHubAdapter;
using RennoTra.Providers;

namespace RennoTra.Commands.SearchHandler
{
	internal class CheckInstrumentsIdentifiers : BaseNonmodalCommand<ISelectObjectsForm, CheckInstrumentsIdentitiesSettings, LoadMainReferenceFields>
	{
		private readonly IUniversalFieldsProvider _fieldsProvider;
		private readonly IInfoComProvider _infoComProvider;

		public CheckInstrumentsIdentifiers(IUniversalFieldsProvider provider, IInfoComProvider infoComProvider)
		{
			_fieldsProvider = provider;
			_infoComProvider = infoComProvider;
		}

		protected override void SetForm(ISelectObjectsForm form, CheckInstrumentsIdentitiesSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
		{
			form.SetColumns<MetadataColumns>();
			form.ResolveCache<IFinToolCache>();
		}

		public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CheckInstrumentsIdentitiesSettings settings)
		{
			// The awaited remote call has no catch here, so its exceptions propagate out of this
			// method.
			var instruments = await _infoComProvider.CheckInstrumentsIdsAsync(settings.Codes);

			return CommandsExt.GetCommonOptions(CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<MetadataColumns>(), settings.SelectedFields, settings.HeaderType), instruments, settings);
		}
	}
}
