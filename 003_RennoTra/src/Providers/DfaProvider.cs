/*
 * Serves DFA instrument data from a remote API. Caller-supplied typed identifiers are resolved to
 * primary ids through an instrument or company cache before each API call, and the rows are
 * related back to the requested codes afterwards. Most public methods run in the same order:
 * default and check the date period, resolve identifiers (returning the cache's error result when
 * that fails), call the API, unwrap it with ValueOrThrow, then fill in names from reference lists.
 * Those lists (type groups, types, organizer roles) are fetched again on every call rather than
 * kept between calls. Only the injected dependencies are shared between methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Dfa;

namespace RennoTra.Providers
{
    public class DfaProvider : IDfaProvider
    {
        /// <summary>
        /// Remote source for every query; each response is unwrapped with ValueOrThrow, so an API
        /// failure surfaces as an exception rather than an empty result.
        /// </summary>
        private readonly IDfaApi _dfaApi;
        private readonly IEfirMapper _mapper;
        /// <summary>
        /// Instrument and company caches translate caller identifiers to primary ids and supply the
        /// lookup results that UpdateRequestedCodesDistinct needs to map rows back.
        /// </summary>
        private readonly IDfaInstrumentsCache _dfaInstrumentsCache;
        private readonly ICompaniesCache _companiesCache;

        public DfaProvider(IDfaApi dfaApi, IEfirMapper mapper, IDfaInstrumentsCache dfaInstrumentsCache, ICompaniesCache companiesCache)
        {
            _dfaApi = dfaApi;
            _mapper = mapper;
            _dfaInstrumentsCache = dfaInstrumentsCache;
            _companiesCache = companiesCache;
        }

        public async Task<IEnumerable<DfaTimeTableFieldsEx>> GetCalendarAsync(
            TypedId[] instrumentTypedIds,
            string[] eventTypes = null,
            DateTime? dateFrom = null,
            DateTime? dateTo = null,
            bool isShowDefault = false)
        {
            // A missing dateFrom falls back to 1 January 2022 and a missing dateTo to today, so a
            // call with no dates covers that whole span; the pair is checked before any remote
            // call.
            var dateFromValue = dateFrom ?? new DateTime(2022, 1, 1);
            var dateToValue = dateTo ?? DateTime.Today;

            (dateFromValue, dateToValue).EnsureValidPeriod();

            // A null or empty eventTypes becomes the CashFlowCalendar set; every value must then
            // appear in BondCalendar. For example, passing one unknown value throws
            // ArgumentException whose message lists that value, and nothing is requested from the
            // API.
            eventTypes = eventTypes.HasAny() ? eventTypes : CalendarEvents.CashFlowCalendar;
            if (eventTypes.HasAny())
            {
                var invalidEventTypes = eventTypes.NotIn(CalendarEvents.BondCalendar);
                if (invalidEventTypes.Any())
                    throw new ArgumentException("Аргумент eventTypes содержит некорректные значения: " +
                                                invalidEventTypes.Join(", "),
                        nameof(eventTypes));
            }

            // FindItems resolves the typed ids without failing on unknown ones; only the resolved
            // primary ids go to the API. The original ids and the lookup result are passed on so
            // that the output rows carry the codes the caller used.
            var findResult = _dfaInstrumentsCache.FindItems(instrumentTypedIds);
            var result = (await _dfaApi.CalendarAsync(findResult.GetPrimaryIds().ToArray(), eventTypes, dateFromValue, dateToValue, isShowDefault)
                .ValueOrThrow())
                .UpdateRequestedCodesDistinct(_dfaInstrumentsCache, instrumentTypedIds, findResult);

            return result;
        }

        public async Task<IEnumerable<DfaClassificationFullFields>> GetClassificationAsync()
        {
            // The classification, type groups and types are fetched one after another.
            // ToDictionary throws if the API returns two entries with the same Id.
            var classification = await _dfaApi.ClassificationAsync().ValueOrThrow();

            var typeGroupsRaw = await _dfaApi.TypeGroupsAsync();
            // Keys are cast to long? so they can be looked up directly with the nullable
            // IdTypeGroup of each row.
            var typeGroups = typeGroupsRaw.ValueOrThrow()
                .ToDictionary(key => (long?)key.Id, value => value);

            var typesRaw = await _dfaApi.TypesAsync();
            var types = typesRaw.ValueOrThrow()
                .ToDictionary(key => key.Id, value => value);

            return classification.MapTo<DfaClassificationFullFields>(_mapper).ForEach(row =>
            {
                // A row whose group or type id has no match, or is null, gets null names instead
                // of failing.
                row.TypeGroupShortNameRus = typeGroups.GetValueOrDefault(row.IdTypeGroup)?.ShortNameRus;
                row.TypeShortNameRus = types.GetValueOrDefault(row.IdTypeFintool)?.ShortNameRus;
                row.TypeFullNameRus = types.GetValueOrDefault(row.IdTypeFintool)?.FullNameRus;
            });
        }

        public async Task<IEnumerable<ClassificationColumnDefinition>> GetCommonCategoriesAsync()
        {
            var typeGroupsRaw = await _dfaApi.TypeGroupsAsync();

            // Code is simply the numeric id as text, e.g. Id 7 gives Code "7".
            return typeGroupsRaw.ValueOrThrow().Select(tg => new ClassificationColumnDefinition
            {
                Id = tg.Id,
                Code = tg.Id.ToString(),
                NameRus = tg.ShortNameRus,
            });
        }

        public async Task<IEnumerable<DfaCategoryFields>> GetCategoriesDictionaryAsync()
        {
            var typeGroups = await _dfaApi.TypeGroupsAsync().ValueOrThrow();
            var types = await _dfaApi.TypesAsync().ValueOrThrow();

            // This is an inner join, so types with a null IdTypeGroup or a group that is absent
            // from the list are dropped. The long? cast makes both key selectors the same type.
            // The join is deferred until the caller enumerates the result.
            var results = types.Join(typeGroups, t => t.IdTypeGroup,
                tg => (long?) tg.Id,
                (t, tg ) => new DfaCategoryFields
                {
                    IdType = t.Id,
                    TypeName = t.ShortNameRus,
                    TypeFullName = t.FullNameRus,
                    IdTypeGroup = tg.Id,
                    GroupName = tg.ShortNameRus
                });
            return results;
        }

        public async Task<IEnumerable<ItemCategory>> GetCategoriesAsync(long[] fintoolIds, int[] typeGroupIds)
        {
            // Both requests are started before either is awaited, so they run concurrently.
            var typeGroupsQuery = _dfaApi.TypeGroupsAsync();
            var typesQuery = _dfaApi.TypesAsync();

            var typeGroups = await typeGroupsQuery;
            var types = (await typesQuery).ValueOrThrow()
                .ToDictionary(k => k.Id, v => v.ShortNameRus);
            // fintoolIds are split into batches of 100, and each batch is combined with every
            // filter produced from typeGroupIds. Each filter joins two IN conditions with "and"
            // and becomes one ClassificationAsync call. For example, 250 fintool ids give three
            // batches (100, 100, 50), and each of those is paired with every type-group filter.
            // All responses are then awaited and flattened.
            var parallelClassificationQueries = fintoolIds
                .PrepareBatch(100)
                .Select(ftBatch => typeGroupIds.Prepare100Batch(typeGroupIds =>
                        $"{ftBatch.CreateInFilter("Fintoolid", false)} and {typeGroupIds.CreateInFilter("IdTypeGroup", false)}")
                    .Select(filterTgBatch =>  _dfaApi.ClassificationAsync(filterTgBatch))
                    .SelectAsync())
                .SelectManyAsync();

            // Every request filtered on IdTypeGroup, so returned rows are expected to carry one;
            // it is cast to int. A type name is null when the type id is not in the dictionary.
            var result = (await parallelClassificationQueries).SelectMany(batch => batch.ValueOrThrow().Select(v =>
                    new ItemCategory
                    {
                        CategoryName = types.GetValueOrDefault(v.IdTypeFintool),
                        CategoryTypeId = (int)v.IdTypeGroup!.Value,
                        ItemId = v.Fintoolid
                    }));

            return result;
        }

        public Task<IEnumerable<DfaCommonDataFields>> GetCommonDataAsync(int[] typeIds)
        {
            return _dfaApi.CommonDataAsync(typeIds).ValueOrThrow();
        }

        public Task<IEnumerable<FintoolCodesFields>> GetFintoolClassificationCodesAsync(DateTime? dateFrom,
            DateTime? dateTo)
        {
            // dateTo is defaulted first because dateFrom's default reads it: with both dates
            // omitted, the range is today to today.
            var dateToValue = dateTo ?? DateTime.Today;
            var dateFromValue = dateFrom ?? dateToValue;
            (dateFromValue, dateToValue).EnsureValidPeriod();
            return _dfaApi.FintoolCodesAsync(dateFromValue, dateToValue).ValueOrThrow();
        }

        public async Task<IEnumerable<DfaDefaultEventsFieldsEx>> GetDefaultEventsAsync(
            TypedId[] instrumentTypedIds = null, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // This method's default start is 1 January 2020, not the 2022 default used by the
            // calendar.
            var dateFromValue = dateFrom ?? new DateTime(2020, 1, 1);
            var dateToValue = dateTo ?? DateTime.Today;
            (dateFromValue, dateToValue).EnsureValidPeriod();
            
            // A failed lookup is returned as an error only when identifiers were actually
            // supplied. With null or empty ids, the call goes on with whatever primary ids the
            // lookup result holds.
            if (!_dfaInstrumentsCache.TryFindItems<DfaDefaultEventsFieldsEx>(instrumentTypedIds, out var findResult, out var errorResult)
                && instrumentTypedIds.HasAny())
                return errorResult;
            
            var result = (await _dfaApi.DefaultEventsAsync(
                    findResult.Item1.GetPrimaryIds().ToArray(),
                    dateFromValue,
                    dateToValue)
                .ValueOrThrow());

            // Requested codes are mapped back only when the caller passed identifiers; otherwise
            // the API rows are returned as they are.
            return instrumentTypedIds.HasAny() ? result.UpdateRequestedCodesDistinct(_dfaInstrumentsCache, instrumentTypedIds, findResult) : result;
        }

        public async Task<IEnumerable<RennoTra.Models.DhModelsExtensions.DfaAuctionDataFieldsEx>> GetAuctionDataAsync(DateTime dateFrom,
            DateTime? dateTo = null)
        {
            var dateToValue = dateTo ?? DateTime.Today;
            (dateFrom, dateToValue).EnsureValidPeriod();

            var data = await _dfaApi.AuctionDataAsync(dateFrom, dateToValue).ValueOrThrow();
            // Instruments are looked up from the Fintoolid values in the rows themselves, as
            // FINTOOLID typed ids. Rows without a cache match keep the RegCode and IsinCode the
            // API returned.
            var findResult = _dfaInstrumentsCache.FindItems(data.Select(v => v.Fintoolid).ToTypedIds("FINTOOLID"));
            var fintools = findResult.Item1.ToPrimaryIdDictionary();

            var result = data
                .ForEach(v =>
                {
                    if (fintools.TryGetValue(v.Fintoolid, out var fintool))
                    {
                        v.RegCode = fintool.Item2.RegCode;
                        v.IsinCode = fintool.Item2.IsinCode;
                    }
                })
                .OrderBy(v => v.EndDistDate)
                .ThenBy(v => v.Fintoolid);

            return result;
        }

        public async Task<IEnumerable<DfaFloaterDataFieldsEx>> GetFloaterDataAsync(TypedId[] instrumentTypedIds,
            DateTime? date = null, bool showFuturePeriods = false)
        {
            // Unlike GetDefaultEventsAsync, any failed lookup returns the error result, even when
            // no ids were given.
            if (!_dfaInstrumentsCache.TryFindItems<DfaFloaterDataFieldsEx>(instrumentTypedIds, out var findResult, out var errorResult))
                return errorResult;
            
            var dateValue = date ?? DateTime.Today;
            // Each API row holds a Bases list. Every base becomes its own output row carrying the
            // parent's period and shift settings, so a period with three bases yields three rows
            // with the same Fintoolid and BeginPeriod, and a period with no bases yields none.
            var result = (await _dfaApi.FloaterDataAsync(findResult.GetPrimaryIds().ToArray(), dateValue, showFuturePeriods)
                .ValueOrThrow())
                .SelectMany(v => v.Bases.MapTo<DfaFloaterDataFieldsEx>(_mapper).ForEach(b =>
                {
                    b.Fintoolid = v.Fintoolid;
                    b.BeginPeriod = v.BeginPeriod;
                    b.EndPeriod = v.EndPeriod;
                    b.StartPoint = v.StartPoint;
                    b.ModelType = v.ModelType;
                    b.ShiftFixDate = v.ShiftFixDate;
                    b.ShiftFixDatePeriodType = v.ShiftFixDatePeriodType;
                    b.ShiftPubDate = v.ShiftPubDate;
                    b.ShiftPubDatePeriodType = v.ShiftPubDatePeriodType;
                }))
                .UpdateRequestedCodesDistinct(_dfaInstrumentsCache, instrumentTypedIds, findResult);

            return result;
        }

        public Task<IEnumerable<CheckObjectResultInstrument>> CheckDfaIds(TypedId[] instrumentTypedIds)
        {
            // This is answered from the cache alone with no remote call, and returned as an
            // already completed task.
            var dfaIds = _dfaInstrumentsCache.CheckIdentifiers(instrumentTypedIds);
            return Task.FromResult(dfaIds.MapTo<CheckObjectResultInstrument>(_mapper));
        }
        
        public async Task<IEnumerable<DfaFintoolByCompanyOrganizersFieldsEx>> GetFintoolByRoleAsync
            (TypedId[] companyTypedIds, TypedId[] roleIds = null, DateTime? date = null)
        {
            // Roles are checked before the companies, so an invalid role id throws
            // ArgumentException even when the company ids would also fail to resolve.
            var roleByIds = await EnsureValidRoles(roleIds);

            if (!_companiesCache.TryFindItems<DfaFintoolByCompanyOrganizersFieldsEx>(companyTypedIds, out var findResult, out var errorResult))
                return errorResult;

            // When roleIds is null or empty the role filter is sent as null; otherwise the ids of
            // the validated roles are sent.
            var organizer = (await _dfaApi.OrganizersByCompaniesAsync(
                findResult.GetPrimaryIds().ToArray(),
                roleIds.HasNothing() ? null : roleByIds.Keys.ToArray(),
                date).ValueOrThrow());

            var foundInstruments = _dfaInstrumentsCache
                .FindItems(organizer.Select(r => r.Fintoolid).ToTypedIds())
                .Item1
                .ToPrimaryIdDictionary();

            var result = organizer
                .ForEach(r =>
                {
                    var fintool = foundInstruments.GetValueOrDefault(r.Fintoolid).Item2;
                    r.FintoolShortNameRus = fintool?.ShortNameRus;
                    r.FintoolRegCode = fintool?.RegCode;
                    // A null IdOrgRole is looked up as key 0, which gives a null RoleName unless a
                    // role with Id 0 exists.
                    r.RoleName = roleByIds.GetValueOrDefault(r.IdOrgRole ?? 0)?.ShortNameRus;
                })
                .UpdateRequestedCodesDistinct(_companiesCache, companyTypedIds, findResult);

            return result;
        }

        public async Task<IEnumerable<DfaCompanyByFintoolOrganizersFieldsEx>> GetCompanyByRoleAsync
            (TypedId[] instrumentTypedIds, TypedId[] roleIds = null, DateTime? date = null)
        {
            var roleByIds = await EnsureValidRoles(roleIds);

            if (!_dfaInstrumentsCache.TryFindItems<DfaCompanyByFintoolOrganizersFieldsEx>(instrumentTypedIds, out var findResult, out var errorResult))
                return errorResult;
            
            var result = (await _dfaApi.OrganizersByFintoolsAsync(
                    findResult.GetPrimaryIds().ToArray(),
                    roleIds.HasNothing() ? null : roleByIds.Keys.ToArray(),
                    date).ValueOrThrow())
                .ForEach(r =>
                    r.RoleName = roleByIds.GetValueOrDefault(r.IdOrgRole ?? 0)?.ShortNameRus)
                .UpdateRequestedCodesDistinct(_dfaInstrumentsCache, instrumentTypedIds, findResult);

            return result;
        }

        /// <summary>
        /// Fetches the full role list and wraps it in a cache to resolve typed role ids. With no
        /// roleIds it returns every role keyed by Id. Otherwise any id that cannot be resolved
        /// throws ArgumentException naming the unresolved keys, and only the matched roles are
        /// returned.
        /// </summary>
        private async Task<Dictionary<long, ListOrgRolesFields>> EnsureValidRoles(TypedId[] roleIds)
        {
            var rolesRaw = await _dfaApi.OrgRolesAsync();
            var roles = rolesRaw.ValueOrThrow();
            var rolesCache = SimpleCacheFactory.CreateDfaRolesCache(roles);
            if (roleIds.HasNothing())
                return rolesCache.Values.ToDictionary(key => key.Id);
            var (foundRoles, notFoundRoles) = rolesCache.FindItems(roleIds);
            if (notFoundRoles.Any())
                throw new ArgumentException($"В аргументе roleIds указаны некорректные роли: {string.Join(", ", notFoundRoles.Keys)}");
            return foundRoles.Values.ToDictionary(key => key.Id);
        }

        public async Task<IEnumerable<DfaEmissionDocsFieldsEx>> GetEmissionDocsAsync(TypedId[] instrumentTypedIds)
        {
            // A failed instrument lookup returns the error result without calling the API.
            if (!_dfaInstrumentsCache.TryFindItems<DfaEmissionDocsFieldsEx>(instrumentTypedIds, out var findResult, out var errorResult))
                return errorResult;
            
            var result = (await _dfaApi.EmissionDocsAsync(findResult.GetPrimaryIds().ToArray()).ValueOrThrow())
                .UpdateRequestedCodesDistinct(_dfaInstrumentsCache, instrumentTypedIds, findResult);

            return result;
        }
    }
}
