/*
 * Checks a list of company codes through the InfoCom provider and turns the matches into update
 * options for a worksheet list object. SetForm gives the selection form the company columns and
 * cache. GetUpdateOptionsAsync later takes the codes, selected fields and header type from the
 * settings, awaits the remote check and builds the options.
 */
using System.Threading.Tasks;
using RennoTra.Forms;
using RennoTra.Models;
using DataHubAdapter;
using RennoTra.Providers;

namespace RennoTra.Commands.SearchHandler
{
	internal class CheckCompaniesIdentifiers : BaseNonmodalCommand<ISelectObjectsForm, CheckCompaniesIdentitiesSettings, CompanyFieldsDictionary>
	{
		private readonly IUniversalFieldsProvider _fieldsProvider;
		private readonly IInfoComProvider _infoComProvider;

		public CheckCompaniesIdentifiers(IUniversalFieldsProvider fieldsProvider, IInfoComProvider infoComProvider)
		{
			_fieldsProvider = fieldsProvider;
			_infoComProvider = infoComProvider;
		}

		protected override void SetForm(ISelectObjectsForm form, CheckCompaniesIdentitiesSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
		{
			form.SetColumns<EmitentsCacheFieldsEx>();
			form.ResolveCache<ICompaniesCache>();
		}

		public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CheckCompaniesIdentitiesSettings settings)
		{
			// The remote call is awaited and has no catch here, so any exception it raises reaches
			// the caller of GetUpdateOptionsAsync.
			var companies = await _infoComProvider.CheckCompaniesIdsAsync(settings.Codes);

			return CommandsExt.GetCommonOptions(CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<EmitentsCacheFieldsEx>(), settings.SelectedFields, settings.HeaderType), companies, settings);
		}
	}
}
