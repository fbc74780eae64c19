/*
 * Fetches company group chains for the requested codes from the affiliate provider. The chain
 * limits from the settings are passed along: stop condition, minimum share part, management
 * relations and result type. The rows are wrapped in update options whose formats and captions
 * come from the CompanyGroupsChainsEx field model.
 */
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.UnloadingsHandler
{
    internal class CompanyGroupChains : BaseNonmodalCommand<ICompanyGroupChainsSettingsForm, CompanyGroupChainsSettings, CompanyGroupChainsFieldsCmd>
    {
        private readonly IAffiliateComProvider _provider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public CompanyGroupChains(IAffiliateComProvider provider, IUniversalFieldsProvider fieldsProvider)
        {
            _provider = provider;
            _fieldsProvider = fieldsProvider;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CompanyGroupChainsSettings settings)
        {        
            var companyGroupChains = await _provider.GetCompanyGroupChainsAsync(settings.Codes, settings.ActualDate  , settings.StopWhen, settings.MinSharePart, settings.UseManagementRelations, (Efir.DataHub.Models.Models.Affiliates.CompanyGroupsResultTypeAffilates)settings.ResultTypeId.Value);
            // HeaderType is passed through exactly as set. Unlike the groups command, no default
            // is filled in here, and no first cell address is set.
            var selectedFieldsData = CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<CompanyGroupsChainsEx>(), settings.SelectedFields, settings.HeaderType);
            return new ListObjectUpdateOptions(companyGroupChains)
            {
                Fields = settings.SelectedFields,
                Formats = selectedFieldsData.Formats,
                Captions = selectedFieldsData.Captions,
                HeaderType = settings.HeaderType
            };
        }
    }
}
