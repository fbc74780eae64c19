/*
 * Builds the worksheet table of company group members for the companies chosen on the form. The
 * form is fixed to the group-members mode. GetUpdateOptionsAsync then warns about chosen companies
 * that have no INN in the cache and fills in a default header type. It fetches affiliated-company
 * rows for the codes, date and result type, sorts them, and hands them with the selected columns
 * to the shared options builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BondCalculator.AccruedInterest.Models;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Commands.UnloadingsHandler;
using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.Commands.UnloadingsHandler
{
    internal class AffiliatedCompanies : BaseNonmodalCommand<ICompanyGroupsSettingsForm, CompanyGroupsSettings, CompanyGroupsMembersFieldsCommand>
    {
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IAffiliateComProvider _affiliateComProvider;
        private readonly IAddInLogger _logger;
        private readonly ICompaniesCache _companiesCache;

        public AffiliatedCompanies(IUniversalFieldsProvider fieldsProvider, IAffiliateComProvider affiliateComProvider, IAddInLogger logger, ICompaniesCache companiesCache)
        {
            _fieldsProvider = fieldsProvider;
            _affiliateComProvider = affiliateComProvider;
            _logger = logger;
            _companiesCache = companiesCache;
        }

        protected override void SetForm(ICompanyGroupsSettingsForm form, CompanyGroupsSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
        {
            // Both the form and the settings get the same mode, so the request built later matches
            // what the form shows.
            form.GroupsType = CompanyGroupsType.GroupsMembers;
            settings.GroupsType = CompanyGroupsType.GroupsMembers;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CompanyGroupsSettings settings)
        {
            // Only companies found in the cache are checked; those without an INN are reported but
            // are still sent in the request.
            var companiesWithoutInn = _companiesCache
                .FindItems(settings.Codes)
                .Item1.Where(v => v.Value.inn.IsNone())
                .ToList();
            if (companiesWithoutInn.Any())
                _logger.Warn($"Следующие компании не имеют ИНН: {companiesWithoutInn.Select(v => v.Value.shortname_rus).Join(", ")}");
            if (!settings.HeaderType.HasValue)
                settings.HeaderType = HeaderTypes.LocalAndMarketShortNames;
            // ResultTypeId must be set, because .Value on an empty nullable throws
            // InvalidOperationException; its number is cast straight to the provider's result-type
            // enum.
            var data = await _affiliateComProvider.GetAffiliatedCompaniesAsync(settings.Codes, settings.Date, (Efir.DataHub.Models.Models.Affiliates.CompanyGroupsResultTypeAffilates)settings.ResultTypeId.Value);
            // Groups with the newest update date come first, then groups by short name, then
            // members with the larger member_ishead value, then members by short name.
            return AccComGroupsRelationalOptions(data
                .OrderByDescending(v => v.group_update_date)
                .ThenBy(v => v.group_short_name)
                .ThenByDescending(v => v.member_ishead)
                .ThenBy(v => v.member_short_name), settings);
        }

        private ListObjectUpdateOptions AccComGroupsRelationalOptions(IEnumerable<object> data, CompanyGroupsSettings settings)
        {
            return CommandsExt.GetCommonOptions(_fieldsProvider.GetFields<UniversalCompanyGroupsMembersFieldsEx>().GetSelectedTuple(settings.SelectedFields, settings.HeaderType), data, settings);
        }
    }
}
