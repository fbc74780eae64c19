/*
 * Resolves requested company codes to INNs through the companies cache, asks the affiliate API
 * about the company groups those INNs belong to, and reshapes the answers into flat rows tagged
 * with the code that was requested. Codes the cache cannot resolve are sent with their own Id as
 * the INN. The chain, member, mapped and affiliated methods then attach requested codes with
 * UpdateRequestedCodesDistinct and drop some empty placeholder rows for codes that are covered by
 * returned rows. The list and report lookups instead turn an organisation id into a fininstid
 * first and return nothing when the cache does not know it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Affiliates;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class AffiliateComProvider : IAffiliateComProvider
    {
        private readonly IAffiliateApi _affiliateApi;
        private readonly ICompaniesCache _companiesCache;
        /// <summary>
        /// Used only by GetCompanyGroupsMappedAsync, to turn membership and group data into member
        /// rows.
        /// </summary>
        private readonly IEmitentComProvider _emitentComProvider;
        private readonly IEfirMapper _mapper;

        public AffiliateComProvider(IAffiliateApi affiliateApi, IEfirMapper mapper, ICompaniesCache companiesCache,
            IEmitentComProvider emitentComProvider)
        {
            _affiliateApi = affiliateApi;
            _companiesCache = companiesCache;
            _mapper = mapper;
            _emitentComProvider = emitentComProvider;
        }

        /// <summary>
        /// Returns ownership chain rows for the groups of the requested companies, sorted by group,
        /// chain link number and member INN. The optional parameters are passed to the API
        /// unchanged.
        /// </summary>
        public async Task<IEnumerable<CompanyGroupsChainsExNullable>> GetCompanyGroupChainsAsync(
            TypedId[] companyCodes,
            DateTime? actualDate = null,
            StopWhen stopWhen = StopWhen.NotConsolidated,
            int minSharePart = 20,
            bool useManagementRelations = true,
            CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.Operational)
        {
            // Found companies supply their cached INN, and codes missing from the cache fall back
            // to their raw Id. Union removes duplicate INNs.
            var (foundCompanies, notFoundCodes) = _companiesCache.FindItems(companyCodes);

            var innsToRequest = foundCompanies.Values.Select(v => v.inn)
                .Union(notFoundCodes.Keys.Select(v => v.Id));
            var companyGroupsChainsResult = await _affiliateApi.CompanyGroupChainsAsync(
                innsToRequest,
                actualDate: actualDate,
                stopWhen: stopWhen,
                minSharePart: minSharePart,
                useManagementRelations: useManagementRelations,
                resultTypeId: resultTypeId);
            // ValueOrThrow turns a failed API result into an exception. Rows with group_id 0 or
            // below are dropped as not belonging to any group.
            var companyGroupsChainsData = companyGroupsChainsResult.ValueOrThrow()
                .Where(v => v.group_id > 0);

            // Member INNs are looked up in the cache so that rows can carry the member's fininstid
            // and short name.
            var (foundInns, _) = _companiesCache.FindItems(companyGroupsChainsData.Select(r => r.member_inn).ToTypedIds());

            // Collects each member INN for which a row is built. The filter and re-keying below
            // use it to tell requested INNs that produced data from ones that did not, with
            // TypedIdComparer deciding equality.
            var hasDataInns = new HashSet<TypedId>(new TypedIdComparer());

            // Static helper that turns zero ids into null and clears parent or child fields that
            // have no INN, so missing values come out blank. It changes the object passed in and
            // returns that same object.
            static CompanyGroupsChainsExNullable NullifyZeroFininstIds(CompanyGroupsChainsExNullable item)
            {
                if (item.parent_fininstid == 0)
                    item.parent_fininstid = null;
                if (item.parent_sparkid == 0)
                    item.parent_sparkid = null;
                if (item.parent_inn.IsNone())
                    item.parent_ishead = null;

                if (item.child_fininstid == 0)
                    item.child_fininstid = null;
                if (item.child_sparkid == 0)
                    item.child_sparkid = null;
                if (item.child_inn.IsNone())
                {
                    item.child_inn = null;
                    item.child_ismanaged = null;
                    item.child_counterpartyid = null;
                }

                return item;
            }

            // Builds the single row for a group member that has no chain links. Only the group
            // fields and the member are filled, and the member is marked as head.
            CompanyGroupsChainsExNullable HeadOnlyUpdateFunction(CompanyGroupsChainsFieldsBase row)
            {
                var rowTypedId = new TypedId(row.member_inn, TypedIdExt.TYPE_INN);

                hasDataInns.Add(rowTypedId);

                var rowResult = new CompanyGroupsChainsExNullable
                {
                    group_id = row.group_id,
                    group_shortname = row.group_shortname,
                    group_update_date = row.group_update_date,
                    member_fininstid = foundInns.GetValueOrDefault(new TypedId(row.member_inn, TypedIdExt.TYPE_INN))?.GetPrimaryId(),
                    member_inn = row.member_inn,
                    parent_ishead = true
                };

                NullifyZeroFininstIds(rowResult);
                // The row has no parent_inn, so NullifyZeroFininstIds may have cleared
                // parent_ishead. It is set again so that a linkless member still reads as head.
                rowResult.parent_ishead = true;

                return rowResult;
            }

            // Maps one chain link to a row and stamps it with the group and member from the
            // enclosing group row. When the member INN is cached, the cache supplies
            // member_short_name and member_fininstid, with 0 becoming null.
            CompanyGroupsChainsExNullable InOnlyUpdateFunction(CompanyGroupsChainsFieldsBase row, CompanyGroupChainLinkBase l)
            {
                var entityResult = _mapper.Map<CompanyGroupsChainsExNullable>(l);
                var rowTypedId = new TypedId(row.member_inn, TypedIdExt.TYPE_INN);

                hasDataInns.Add(rowTypedId);

                entityResult.group_id = row.group_id;
                entityResult.group_shortname = row.group_shortname;
                entityResult.group_update_date = row.group_update_date;
                entityResult.member_inn = row.member_inn;

                if (foundInns.TryGetValue(rowTypedId, out var fromCache))
                {
                    entityResult.member_fininstid = fromCache.fininstid == 0 ? null : fromCache.fininstid;
                    entityResult.member_short_name = fromCache.shortname_rus;
                }

                NullifyZeroFininstIds(entityResult);

                return entityResult;
            }

            // Each group row expands to one row per chain link, or to one head row when it has
            // none. After requested codes are attached, an empty row is kept only if its requested
            // code, read as an INN, produced no data. Rows for members with data lose a
            // not-expected-result error and are re-keyed to their member INN.
            var excelData = companyGroupsChainsData.SelectMany(v =>
                    v.chain_links.HasNothing() ? new List<CompanyGroupsChainsExNullable>
                                                    {
                                                        HeadOnlyUpdateFunction(v)
                                                    } :
                        v.chain_links.Select(l => InOnlyUpdateFunction(v, l)))
                .UpdateRequestedCodesDistinct(_companiesCache, companyCodes)
                .Where(r => !r.IsEmpty || !hasDataInns.Contains(new TypedId(r.RequestedCode, TypedIdExt.TYPE_INN)))
                .ForEach(r =>
                {
                    if (!hasDataInns.Contains(new TypedId(r.member_inn, TypedIdExt.TYPE_INN)))
                        return;

                    // otherwise the results won't match up
                    if (r.RequestedCodeError != null && r.RequestedCodeError.Contains(RequestedCodeExtensions.RETURNS_NOT_EXPECTED_DESC))
                    {
                        r.RequestedCode = r.member_inn;
                        r.RequestedType = TypedIdExt.TYPE_INN;
                        r.RequestedCodeError = null;
                    }
                });

            // ToList returns a materialised list in a fixed order.
            return excelData.OrderBy(v => v.group_id).ThenBy(v => v.chainlink_num).ThenBy(v => v.member_inn).ToList();
        }

        /// <summary>
        /// Returns group membership rows for the requested companies. Unlike the chain method,
        /// repeated and null cached INNs are removed before the request, and the result is not
        /// sorted.
        /// </summary>
        public async Task<IEnumerable<UniversalCompanyGroupsMembersFieldsEx>> GetCompanyGroupMembersAsync(TypedId[] companyCodes,
            DateTime? actualDate = null, CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.Operational)
        {
            var (foundCompanies, notFoundCodes) = _companiesCache.FindItems(companyCodes);

            var hasDataInns = new HashSet<TypedId>(new TypedIdComparer());

            var innsToRequest = foundCompanies.Values.Select(v => v.inn)
                .Distinct()
                .NoNulls()
                .Union(notFoundCodes.Keys.Select(v => v.Id));
            var altnamesResult = await _affiliateApi.CompanyGroupMembersAsync(
                innsToRequest,
                actualDate: actualDate,
                resultTypeId: resultTypeId
                );
            // Each mapped row records its member INN in hasDataInns. The same empty-row filter and
            // re-keying as in GetCompanyGroupChainsAsync follow.
            var data = altnamesResult.ValueOrThrow()
                .MapTo<UniversalCompanyGroupsMembersFieldsEx>(_mapper)
                .ForEach(r => hasDataInns.Add(new TypedId(r.member_inn, TypedIdExt.TYPE_INN)))
                .UpdateRequestedCodesDistinct(_companiesCache, companyCodes)
                .Where(r => !r.IsEmpty || !hasDataInns.Contains(new TypedId(r.RequestedCode, TypedIdExt.TYPE_INN)))
                .ForEach(r =>
                {
                    // returning not our data
                    if (!hasDataInns.Contains(new TypedId(r.member_inn, TypedIdExt.TYPE_INN)))
                        return;

                    // otherwise the results won't match up
                    if (r.RequestedCodeError != null && r.RequestedCodeError.Contains(RequestedCodeExtensions.RETURNS_NOT_EXPECTED_DESC))
                    {
                        r.RequestedCode = r.member_inn;
                        r.RequestedType = TypedIdExt.TYPE_INN;
                        r.RequestedCodeError = null;
                    }
                });

            return data;
        }

        /// <summary>
        /// Fetches all members of the given group ids straight from the API, with no cache lookups
        /// and no requested-code handling. PrepareDataForGroupsAndAffiliated builds on it.
        /// </summary>
        public Task<IEnumerable<UniversalCompanyGroupsMembersFields>> GetCompanyGroupsAsync(int[] groupIds, DateTime? actualDate = null, CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.Operational)
        {
            return _affiliateApi.CompanyGroupsAsync(groupIds, actualDate, resultTypeId).ValueOrThrow();
        }

        public async Task<IEnumerable<ListFields>> GetListAsync(string orgId, DateTime? actualDate = null)
        {
            // An orgId that the cache cannot resolve yields an empty result, and no API call is
            // made.
            var fininstId = GetFinInstId(orgId);

            if (fininstId == null)
                return Enumerable.Empty<ListFields>();

            // When no actual date is given, today's date is sent after ToUnspecified.
            var result = await _affiliateApi.ListAsync(new ListRequestEx()
            {
                ActualDate = actualDate ?? DateTime.Today.ToUnspecified(),
                fininstId = fininstId.Value
            });

            return result.ValueOrThrow()
                    .OrderBy(v => v.affiliates_id)
                    .ThenBy(v => v.affiliates_type_id);
        }

        public async Task<IEnumerable<ReportsFields>> GetReportsAsync(string orgId)
        {
            // The same unresolved-orgId rule as in GetListAsync applies.
            var fininstId = GetFinInstId(orgId);

            if (fininstId == null)
                return Enumerable.Empty<ReportsFields>();

            var result = await _affiliateApi.ReportsAsync(new ReportsRequestEx()
            {
                fininstId = fininstId.Value
            });

            return result.ValueOrThrow();
        }

        public Task<IEnumerable<TypesFields>> GetTypesAsync()
        {
            var result = _affiliateApi.TypesAsync();

            return result.ValueOrThrow();
        }

        /// <summary>
        /// Builds member rows for every group that the requested companies belong to, using the
        /// emitent provider's mapping of memberships and group data.
        /// </summary>
        public async Task<IEnumerable<UniversalCompanyGroupsMembersFieldsEx>> GetCompanyGroupsMappedAsync(TypedId[] codes, DateTime? date,
            CompanyGroupsResultTypeAffilates resultTypeId)
        {
            var (inns, inclusionsData, groupIds, data) = await PrepareDataForGroupsAndAffiliated(codes, date, resultTypeId);

            var result = _emitentComProvider.MapToGroupMembers(inclusionsData, data, groupIds);

            var excelData = result
                .UpdateRequestedCodesDistinct(_companiesCache, codes);

            // INNs of members whose rows carry no fininstid, either null or 0.
            var innsWithDataNotInDB = excelData
                .Where(v => v.member_fininstid is null or 0)
                .Select(v => v.member_inn).ToHashSet();

            // Empty placeholder rows are dropped when their requested code is one of those INNs. A
            // row with no requested code whose member is such an INN gets the member INN as its
            // requested code and loses any error.
            return excelData.Where(v => !v.IsEmpty || !innsWithDataNotInDB.Contains(v.RequestedCode))
                            .Select(v =>
                            {
                                if (!v.RequestedCode.Is() && innsWithDataNotInDB.Contains(v.member_inn))
                                {
                                    v.RequestedCode = v.member_inn;
                                    v.RequestedType = TypedIdExt.TYPE_INN;
                                    v.RequestedCodeError = null;
                                }

                                return v;
                            });
        }

        /// <summary>
        /// Returns every member of every group that the requested companies belong to. Each row is
        /// tagged with a requested code from the same group.
        /// </summary>
        public async Task<IEnumerable<UniversalCompanyGroupsMembersFieldsEx>> GetAffiliatedCompaniesAsync(TypedId[] codes, DateTime? date,
            CompanyGroupsResultTypeAffilates resultTypeId)
        {
            var (inns, inclusionsData, groupIds, data) = await PrepareDataForGroupsAndAffiliated(
                                                                    codes,
                                                                    date,
                                                                    resultTypeId);

            // Maps each group_id to the set of its member INNs. The code below uses it to find
            // which requested INN shares a row's group.
            var innsByGroup = data.ToLookup(key => key.group_id, value => value.member_inn);
            var innsHashSetByGroup = innsByGroup.ToDistinctDictionary(key => key.Key,
                                        value => innsByGroup[value.Key].ToHashSet());

            // Maps each requested INN back to the code it came from.
            var requestedCodesByInn = inns.ToDistinctDictionary(key => key.Item2, value => value.Item1);

            // Group short names come from the membership data. Each member row gets the first name
            // listed for its group.
            var groupNames = inclusionsData.ToLookup(g => g.group_id, g => g.group_short_name);

            // The INNs that were actually requested, used to pick the common INN within a group.
            var innsHashSet = inns.Select(i => i.Item2).ToHashSet();

            var innsWithDataNotInDB = data
                                        .Where(v => v.member_fininstid is null or 0)
                                        .Select(v => v.member_inn).ToHashSet();

            var result = data
                                .ForEach(m => m.group_short_name = groupNames[m.group_id].FirstOrDefault())
                                .MapTo<UniversalCompanyGroupsMembersFieldsEx>(_mapper);

            var excelData = result
                            .UpdateRequestedCodesDistinct(_companiesCache, codes);

            return excelData.Where(v => !v.IsEmpty || !innsWithDataNotInDB.Contains(v.RequestedCode))
                            .ForEach(r =>
                            {
                                // For example, code X resolves to INN A, and group 7 holds A, B
                                // and C. The rows for B and C find A as the common INN and, if
                                // they have no requested code yet, receive X. Rows without a
                                // group, or whose group holds no requested INN, are left
                                // unchanged.
                                if (r.group_id is null)
                                    return;

                                var commonInn = innsHashSetByGroup[r.group_id]
                                                    ?.FirstOrDefault(i => innsHashSet.Contains(i));

                                if (commonInn is null)
                                    return;

                                var requestedCode = requestedCodesByInn.GetValueOrDefault(commonInn);

                                if (r.RequestedCode == null)
                                {
                                    r.RequestedCode = requestedCode.Id;
                                    r.RequestedType = requestedCode.Type;
                                }

                                // The not-expected-result error is cleared for any row tied to a
                                // requested INN through its group, whether or not its code was
                                // just set.
                                if (r.RequestedCodeError != null && r.RequestedCodeError.Contains(RequestedCodeExtensions.RETURNS_NOT_EXPECTED_DESC))
                                    r.RequestedCodeError = null;
                            }
                            );
        }

        public async Task<IEnumerable<CompanyGroupRelationsFieldsFlat>>
                GetCompanyGroupRelationsAsync(DateTime? actualDate,
                                            CompanyGroupsResultTypeAffilates? resultTypeId)
        {
            // Fetches group relations for the date and result type and flattens them through the
            // mapper.
            var data = await _affiliateApi.CompanyGroupRelationsAsync(actualDate, resultTypeId).ValueOrThrow();

            return data.MapTo<CompanyGroupRelationsFieldsFlat>(_mapper);
        }

        /// <summary>
        /// Shared first stage of the mapped and affiliated methods. It resolves codes, pairs each
        /// requested code with its INN, fetches the requested companies' memberships, then fetches
        /// the full member list of every distinct group found.
        /// </summary>
        private async
            Task<(IEnumerable<(TypedId, string)> inns, IEnumerable<UniversalCompanyGroupsMembersFields> inclusionsData, IEnumerable<int> groupIds,
                IEnumerable<UniversalCompanyGroupsMembersFields> data)>

                PrepareDataForGroupsAndAffiliated(IEnumerable<TypedId> codes, DateTime? date,
                                                  CompanyGroupsResultTypeAffilates resultTypeId)
        {
            var (foundCompanies, notFoundCodes) = _companiesCache.FindItems(codes);

            // Cached companies without an INN are dropped, and unknown codes are paired with their
            // own Id as the INN.
            var inns = foundCompanies.Select(v => (v.Key, v.Value.inn)).NoNulls(v => v.inn)
                .Union(notFoundCodes.Keys.Select(v => (v, v.Id)));

            var inclusionsData = await _affiliateApi.CompanyGroupMembersAsync(
                inns.Select(v => v.Item2).Distinct(),
                actualDate: date,
                resultTypeId: resultTypeId)
                .ValueOrThrow();

            // Memberships without a group id are skipped and ids are deduplicated, so each group
            // is fetched once.
            var groupIds = inclusionsData.NoNulls(v => v.group_id).Select(v => v.group_id!.Value).Distinct().ToArray();

            var data = await GetCompanyGroupsAsync(groupIds, date, resultTypeId);

            return (inns, inclusionsData, groupIds, data);
        }

        /// <summary>
        /// Returns the cached fininstid, or null when the orgId is not in the cache. A cached
        /// fininstid of 0 comes back as 0, not null.
        /// </summary>
        private int? GetFinInstId(string? orgId) => _companiesCache.TryFindItem(orgId, out var emitent) ? (int?)emitent.fininstid : null;
    }
}
