/*
 * Builds the table data for the company groups unload. When the settings ask for affiliated
 * companies, the whole job is handed to AffiliatedCompanies, built from the same providers and
 * cache. Otherwise it warns about requested companies that have no INN, fetches mapped company
 * groups from the affiliate provider and sorts them. CommonOptions then pairs the sorted rows with
 * the selected field definitions to produce the list object update options.
 */
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Emitent;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Commands.UnloadingsHandler
{
    internal class CompaniesGroups: BaseNonmodalCommand<ICompanyGroupsSettingsForm, CompanyGroupsSettings, CompanyGroupsByInclusionsFieldsCommand>
    {
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IAffiliateComProvider _affiliateComProvider;
        private readonly IAddInLogger _logger;
        private readonly ICompaniesCache _companiesCache;

        public CompaniesGroups(IUniversalFieldsProvider fieldsProvider, IAffiliateComProvider affiliateComProvider, IAddInLogger logger, ICompaniesCache companiesCache)
        {
            _fieldsProvider = fieldsProvider;
            _affiliateComProvider = affiliateComProvider;
            _logger = logger;
            _companiesCache = companiesCache;
        }

        protected override void SetForm(ICompanyGroupsSettingsForm form, CompanyGroupsSettings settings, Worksheet worksheet)
        {
            // Each time the form is prepared it is reset to the inclusion result type, whatever
            // the passed settings hold.
            form.GroupsType = CompanyGroupsType.ResultTypeInclusion;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CompanyGroupsSettings settings)
        {
            if (settings.GroupsType == CompanyGroupsType.AffiliateCompany)
            {
                return await new AffiliatedCompanies(_fieldsProvider, _affiliateComProvider, _logger, _companiesCache).GetUpdateOptionsAsync(settings);
            }

            // Looks the requested codes up in the companies cache and keeps the hits whose inn is
            // none. This only feeds the warning; settings.Codes is sent on unchanged.
            var issuersWithoutINN = _companiesCache.FindItems(settings.Codes).Item1.Where(v => v.Value.inn.IsNone());
            if (issuersWithoutINN.Any()) _logger.Warn("Следующие компании не имеют ИНН: " + issuersWithoutINN.Select(v => v.Value.shortname_rus).Join(", "));

            // The default header is applied only on this path, because the affiliate branch above
            // returns before reaching it.
            settings.HeaderType ??= HeaderTypes.HeaderWithFieldCodes;

            var companiesGroups = await _affiliateComProvider.GetCompanyGroupsMappedAsync(settings.Codes, settings.Date, (Efir.DataHub.Models.Models.Affiliates.CompanyGroupsResultTypeAffilates)settings.ResultTypeId.Value);


            // Rows are ordered with the most recently updated groups first, then by group short
            // name, then head members ahead of the rest within a group, then by member short name.
            return CommonOptions(
                companiesGroups
                    .OrderByDescending(v => v.group_update_date)
                    .ThenBy(v => v.group_short_name)
                    .ThenByDescending(v => v.member_ishead)
                    .ThenBy(v => v.member_short_name), settings);
        }

        private ListObjectUpdateOptions CommonOptions(IEnumerable<object> data, CompanyGroupsSettings settings)
        {
            var fieldsData = CommandsExt.GetSelectedTuple<BaseColumns>(_fieldsProvider.GetFields<CompanyGroupsByInclusionsFieldsEx>(), settings.SelectedFields, settings.HeaderType);
            return CommandsExt.GetCommonOptions<object>(fieldsData, data, settings);
        }
    }
}
