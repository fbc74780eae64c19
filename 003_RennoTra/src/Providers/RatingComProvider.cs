/*
 * Builds rating history requests and aggregated ratings for instruments and companies on top of
 * IRatingApi, turning the caller's codes into primary ids through the instrument and company
 * caches. Each aggregation method first checks the depth, the scale ratio code and the rating
 * list, then sends the distinct primary ids to the API, maps the rows with the mapper and ties
 * them back to the requested codes through UpdateRequestedCodes.
 * GetRatingAggByRoleForSecurityAsync, ExtendRatingAggByRoleForSecurityAsync and ApplyFinalAgg can
 * be chained, as each one's output type is the next one's input. Reference data (ratings, scales,
 * aggregation lists, scale ratios) is fetched again on every call; the class keeps no state
 * besides the injected services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.Ratings;

namespace RennoTra.Providers
{
    /// <summary>
    /// Рейтинги компаний и инструментов: история, агрегация по агентствам и ролям, справочники
    /// списков рейтингов и соотношений шкал
    /// </summary>
    public class RatingComProvider : IRatingComProvider
    {
        /// <summary>
        /// Коды ролей организаций для агрегации рейтингов инструмента
        /// </summary>
        private static readonly string[] _roleCodes = { "I", "G", "O", "B" };

        /// <summary>
        /// Lookup is case-insensitive and has a key for each code of _roleCodes, so every accepted
        /// role code has a Russian and an English name.
        /// </summary>
        private static readonly Dictionary<string, (string Rus, string Eng)> _roleNames = new Dictionary<string, (string, string)>(StringComparer.InvariantCultureIgnoreCase)
        {
            ["I"] = ("эмитент", "issuer"),
            ["G"] = ("гарант", "guarantor"),
            ["O"] = ("оферент", "offeror"),
            ["B"] = ("заемщик", "borrower"),
        };

        /// <summary>
        /// Идентификатор стандартного списка рейтингов для агрегации
        /// </summary>
        private const long StandardRatingListId = 1;

        /// <summary>
        /// Начало истории рейтинговых действий для поиска последнего действия до даты
        /// </summary>
        private static readonly DateTime _historyStart = new DateTime(1990, 1, 1);

        /// <summary>
        /// Services set once in the constructor and only read afterwards.
        /// </summary>
        private readonly IRatingApi _ratingApi;
        private readonly IRatingsProvider _ratingsProvider;
        private readonly IFinToolCache _finToolCache;
        private readonly ICompaniesCache _companiesCache;
        private readonly IAddInLogger _log;
        private readonly IEfirMapper _mapper;

        public RatingComProvider(IRatingApi ratingApi, IRatingsProvider ratingsProvider, IFinToolCache finToolCache, ICompaniesCache companiesCache,
            IAddInLogger log, IEfirMapper mapper)
        {
            _ratingApi = ratingApi;
            _ratingsProvider = ratingsProvider;
            _finToolCache = finToolCache;
            _companiesCache = companiesCache;
            _log = log;
            _mapper = mapper;
        }

        #region History

        /// <summary>
        /// The int sort is cast to RatingsHistorySortOrder and cast back to int in the request, so
        /// any number passes through unchanged; no role filter is applied here, and ValueOrThrow
        /// turns a failed query into an exception.
        /// </summary>
        public async Task<IEnumerable<RatingsHistoryFields>> RatingsHistoryAsync(DateTime dateFrom, DateTime? dateTo, int sort,
            RatingObjType ratingObjType, bool including_gov_org, string[] ratingFilter = null, TypedId[] fintoolCodes = null, TypedId[] companyCodes = null)
        {
            var request = CreateRatingsHistoryRequest(ratingObjType, dateFrom, dateTo, including_gov_org, ratingFilter, fintoolCodes, null, companyCodes, (RatingsHistorySortOrder)sort);
            return await GetRatingsHistory(request).ValueOrThrow();
        }

        /// <summary>
        /// Collects every page of the history into one result; the query result is returned
        /// unwrapped so callers choose between ValueOrThrow and their own error handling.
        /// </summary>
        public Task<IQueryResult<IEnumerable<RatingsHistoryFields>>> GetRatingsHistory(RatingsHistoryRequest request) =>
            request.FetchAllPages(page => _ratingApi.RatingsHistoryAsync(page));

        /// <summary>
        /// Instruments and companies are looked up in the caches; the filter keeps the actions of
        /// either, of the given ratings (id or code name) and of the given organization roles.
        /// </summary>
        public RatingsHistoryRequest CreateRatingsHistoryRequest(RatingObjType ratingObjType, DateTime dateFrom, DateTime? dateTo, bool including_gov_org,
            string[] ratingFilter, TypedId[] fintoolCodes = null, string[] roleFilter = null, TypedId[] companyCodes = null,
            RatingsHistorySortOrder sort = RatingsHistorySortOrder.DefaultByActionType)
        {
            // The period is checked before any cache lookup, so a bad period fails without
            // touching the caches.
            SettingsValidator.EnsureValidPeriod((dateFrom, dateTo));

            // When codes are given but none resolve to primary ids, the "in (0)" condition is used
            // instead of dropping the condition, which would widen the request to every instrument
            // or company.
            var objects = new[]
                {
                    fintoolCodes.HasAny() ? _finToolCache.GetPrimaryIds(fintoolCodes).CreateInFilter("fintoolid") ?? "fintoolid in (0)" : null,
                    companyCodes.HasAny() ? _companiesCache.GetPrimaryIds(companyCodes).CreateInFilter("fininstid") ?? "fininstid in (0)" : null,
                }
                .NoNulls()
                .ToArray();

            // Object conditions are OR-ed inside parentheses and the rest is AND-ed, e.g.
            // instruments A, companies B, ratings R and roles C give "(A or B) and (R) and C";
            // absent parts are skipped entirely.
            var filter = new[]
                {
                    objects.Any() ? "(" + objects.Join(" or ") + ")" : null,
                    RatingsProvider.FilterForRatings(ratingFilter) is string ratings ? "(" + ratings + ")" : null,
                    roleFilter.CreateInFilter("id_org_role"),
                }
                .NoNulls()
                .Join(" and ");

            // A missing end date becomes today, and an empty filter string is sent as null so the
            // API applies no filter.
            return new RatingsHistoryRequest
            {
                dateFrom = dateFrom,
                dateTo = dateTo ?? DateTime.Today,
                including_gov_org = including_gov_org,
                sort = (int)sort,
                filter = filter.Is() ? filter : null
            };
        }

        /// <summary>
        /// For each instrument or company and rating, the last action dated before beforeDate.
        /// Actions already present in existingRatings are not repeated.
        /// </summary>
        public async Task<IEnumerable<RatingsHistoryFields>> GetLastRatingActions(TypedId[] instrCodes, TypedId[] orgCodes, string[] ratingCodes,
            DateTime? beforeDate,
            IEnumerable<RatingsHistoryFields> existingRatings)
        {
            // No date, or a date at or before the start of history, returns nothing without a
            // request.
            if (beforeDate == null || beforeDate <= _historyStart)
                return Enumerable.Empty<RatingsHistoryFields>();

            // The end is the day before beforeDate, so actions on beforeDate itself are excluded;
            // all object types and government organizations are included.
            var request = CreateRatingsHistoryRequest(RatingObjType.All, _historyStart, beforeDate.Value.AddDays(-1), true, ratingCodes,
                instrCodes, null, orgCodes, RatingsHistorySortOrder.DT_Desc);
            var history = await GetRatingsHistory(request).ValueOrThrow();

            // Keys include the action date, so an existing row only hides the exact same action,
            // not older actions of the same rating.
            var existing = (existingRatings ?? Enumerable.Empty<RatingsHistoryFields>())
                .Select(v => (v.fintoolid, v.fininstid, v.code_name, v.dt))
                .ToHashSet();

            // Sorting again locally makes First in each group the latest action whatever order the
            // API returned. If that latest action is already in existingRatings, the pair yields
            // nothing; it does not fall back to an older action. E.g. instrument 5 with rating X
            // on March and January, March already present: nothing is returned for that pair.
            return history
                .OrderByDescending(v => v.dt)
                .GroupBy(v => (v.fintoolid, v.fininstid, v.code_name))
                .Select(g => g.First())
                .Where(v => !existing.Contains((v.fintoolid, v.fininstid, v.code_name, v.dt)))
                .ToList();
        }

        #endregion

        #region Aggregation

        /// <summary>
        /// The rating is matched by either its id or its rating_id; an unknown id throws
        /// InvalidRatingCodesException.
        /// </summary>
        public async Task<int> GetRatingLevelAsync(int ratingId, string ratingValue, DateTime? date = null)
        {
            var rating = (await _ratingApi.ListRatingsAsync().ValueOrThrow()).FirstOrDefault(r => r.id == ratingId || r.rating_id == ratingId)
                         ?? throw new InvalidRatingCodesException();
            // The scale value must belong to the rating's scale and match the text by description
            // or by Russian full name; rating_level is read through its string form so any numeric
            // representation parses.
            var scaleValue = (await _ratingApi.ListScaleValuesAsync(date).ValueOrThrow())
                .FirstOrDefault(v => v.scale_id == rating.scale_id && (v.description.EqualsInvariant(ratingValue) || v.fullname_rus.EqualsInvariant(ratingValue)));
            // A value that is not on the rating's scale has level 0.
            return int.TryParse(Convert.ToString(scaleValue?.rating_level), out var level) ? level : 0;
        }

        public async Task<IEnumerable<RatingAggRoleForSecurityResult>> GetRatingAggByRoleForSecurityAsync(TypedId[] securityTypedIds, DateTime? date = null, string[] ratingCodes = null, AgencyCode? priorityAgencyCode = null, UsingTypePriority usingType = UsingTypePriority.All,
            AggTypeMany aggMethod = AggTypeMany.Maximum, string[] roleCodes = null, int scaleRatioId = 3, int? depthRelevance = null, GuarantorFilter guarantorFilter = GuarantorFilter.All,
            bool getInstrRating = false, FreezingType? freezingType = null, bool useExpectedRatings = false, bool atLeastTwoRA = false, string ratingList = "1")
        {
            // Depth, role codes, scale ratio and rating list are all validated before any
            // instrument lookup or data request.
            depthRelevance.EnsureDepthInMonths();
            // Role codes outside I, G, O, B are rejected; no role codes at all is allowed and
            // simply skips the by-role query.
            if (roleCodes.HasAny() && roleCodes.NotIn(_roleCodes).Any())
                throw new InvalidRoleCodesException();
            await EnsureScaleCodeAsync(scaleRatioId);
            var (listName, codes) = await GetRatingListAndCodesAsync(ratingList, ratingCodes, RatingObjType.All);

            // Item1 of the find result holds the found instruments; ids are deduplicated so two
            // codes of one instrument send one id, and the same find result is reused at the end
            // to map rows back to codes.
            var findResult = _finToolCache.FindItems(securityTypedIds);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            var priorityAgency = priorityAgencyCode?.ToString();

            // The by-role query runs only when some instrument resolved and roles were given;
            // otherwise it contributes no rows.
            var byRoles = ids.Any() && roleCodes.HasAny()
                ? (await _ratingApi.CustomAggSecurityByRoleAsync(ids, date, roleCodes, aggMethod, codes, priorityAgency, usingType,
                        depthRelevance, guarantorFilter, scaleRatioId, atLeastTwoRA, freezingType, listName).ValueOrThrow())
                    .MapTo<RatingAggRoleForSecurityResult>(_mapper)
                : Enumerable.Empty<RatingAggRoleForSecurityResult>();

            // The instrument's own aggregated rating is the row of role -1.
            var ofInstruments = ids.Any() && getInstrRating
                ? (await _ratingApi.CustomAggSecurityAsync(ids, date, aggMethod, codes, priorityAgency, usingType,
                        depthRelevance, scaleRatioId, useExpectedRatings, atLeastTwoRA, freezingType, listName).ValueOrThrow())
                    .MapTo<RatingAggSecurityByRoleFields>(_mapper)
                    .MapTo<RatingAggRoleForSecurityResult>(_mapper)
                    .ForEach(v => v.RoleId = -1)
                : Enumerable.Empty<RatingAggRoleForSecurityResult>();

            // Instrument rows come before role rows; with no roles and no instrument rating the
            // result is empty but still passes through UpdateRequestedCodes.
            return ofInstruments.Concat(byRoles).UpdateRequestedCodes(_finToolCache, securityTypedIds, findResult);
        }

        /// <summary>
        /// Adds the role name, the names of the instrument or company and the rating names; rows
        /// keep the order of the requested instruments, the instrument's own rating first.
        /// </summary>
        public async Task<IEnumerable<RatingAggRoleForSecurityResultEx>> ExtendRatingAggByRoleForSecurityAsync(IEnumerable<RatingAggRoleForSecurityResult> result, TypedId[] instrumentTypedIds, TypedId[] ratingTypedIds, bool engRoles = false)
        {
            // Instruments and companies are looked up once in batch by their ids, and the
            // dictionaries use untyped ids so the row's id can be found by TypedId built from the
            // number alone.
            var rows = result.MapTo<RatingAggRoleForSecurityResultEx>(_mapper).ToList();
            var fintools = _finToolCache.FindItems(rows.Where(v => v.IsFintool && v.FinToolID > 0).Select(v => v.FinToolID.ToString()).Distinct().ToTypedIds("FINTOOLID")).Item1.Untyped();
            var companies = _companiesCache.FindItems(rows.Where(v => !v.IsFintool && v.FinInstID > 0).Select(v => v.FinInstID.ToString()).Distinct().ToTypedIds("FININSTID")).Item1.Untyped();
            // hasAggType is false so ratings outside aggregation still get names; code names are
            // matched case-insensitively.
            var ratings = (await GetRatingsAsync(RatingObjType.All, false)).ToDistinctDictionary(v => v.code_name, v => v, StringComparer.InvariantCultureIgnoreCase);

            rows.ForEach(row =>
            {
                // The cast lets the two cache item types share one conditional; an id not in the
                // cache leaves both names null.
                ICacheItem item = row.IsFintool
                    ? (ICacheItem)fintools.GetValueOrDefault(new TypedId(row.FinToolID.ToString()))
                    : companies.GetValueOrDefault(new TypedId(row.FinInstID.ToString()));
                row.ShortName = item?.GetPrimaryName();
                row.FullName = item?.GetDescription();

                // Company rows with an unknown or empty role code keep whatever Role they already
                // had.
                if (row.IsFintool)
                    row.Role = engRoles ? "instrument" : "инструмент";
                else if (row.RoleCode.Is() && _roleNames.TryGetValue(row.RoleCode, out var name))
                    row.Role = engRoles ? name.Eng : name.Rus;

                if (row.RatingCode.Is() && ratings.TryGetValue(row.RatingCode, out var rating))
                {
                    row.RatingOfficialName = rating.code_name;
                    row.RatingFullName = rating.ScaleShortName_Rus;
                }
            });

            // IndexOf returns -1 for a value not in the list, so rows with unrequested codes,
            // ratings or roles sort before the listed ones; roles follow I, G, O, B. E.g.
            // requested A then B: all rows of A, instrument row first, then issuer before
            // guarantor.
            var codesOrder = (instrumentTypedIds ?? new TypedId[0]).Select(v => v.Id).ToList();
            var ratingsOrder = (ratingTypedIds ?? new TypedId[0]).Select(v => v.Id).ToList();
            return rows
                .OrderBy(v => codesOrder.IndexOf(v.RequestedCode))
                .ThenBy(v => v.IsFintool ? 0 : 1)
                .ThenBy(v => Array.IndexOf(_roleCodes, v.RoleCode))
                .ThenBy(v => ratingsOrder.IndexOf(v.RatingCode))
                .ToList();
        }

        /// <summary>
        /// Leaves one row per requested instrument. With finalAgg the best level in the direction
        /// of aggType (minimum for Min) is taken between the instrument and the roles; without it
        /// the instrument's own rating wins when its level is above zero.
        /// </summary>
        public IEnumerable<RatingAggRoleForSecurityResultEx> ApplyFinalAgg(IEnumerable<RatingAggRoleForSecurityResultEx> result, bool finalAgg, AggTypeMany aggType, TypedId[] requestedIds)
        {
            // Materialized once because each requested id scans the rows again.
            var rows = result.ToList();

            // Only AggTypeMany.Min picks the lowest level; every other value picks the highest.
            // Candidates passed in always have a level.
            RatingAggRoleForSecurityResultEx Best(IEnumerable<RatingAggRoleForSecurityResultEx> candidates) =>
                aggType == AggTypeMany.Min
                    ? candidates.OrderBy(v => v.AggLvl).FirstOrDefault()
                    : candidates.OrderByDescending(v => v.AggLvl).FirstOrDefault();

            // Each distinct requested id gives at most one row; an id with no rows at all gives
            // none.
            return (requestedIds ?? new TypedId[0]).Select(v => v.Id).Distinct().SelectMany(id =>
            {
                var group = rows.Where(v => v.RequestedCode.EqualsInvariant(id)).ToList();
                var rated = group.Where(v => v.AggLvl.HasValue).ToList();
                // Without any rated row the first row is kept as is, so the instrument still
                // appears with an empty rating.
                if (!rated.Any())
                    return group.Take(1);

                var instrument = rated.FirstOrDefault(v => v.IsFintool);
                // Without finalAgg: instrument level 5 wins outright; instrument level 0 gives way
                // to the best role row, or stays if there is none. With finalAgg and Max:
                // instrument 5 and guarantor 7 give the guarantor row.
                var best = !finalAgg && instrument?.AggLvl > 0
                    ? instrument
                    : Best(finalAgg ? rated : rated.Where(v => !v.IsFintool)) ?? instrument;
                return new[] { best };
            }).ToList();
        }

        public async Task<IEnumerable<CompanyAggRatings>> GetCompanyAggRatingsByAgencyAsync(TypedId[] companyIds,
            DateTime? date = null, string[] ratingCodes = null,
            MinMaxAggregationMethod aggDir = MinMaxAggregationMethod.Minimum, AgencyCode? priorityAgency = null, UsingTypePriority usingType = UsingTypePriority.All,
            int? depthInMonths = null, bool atLeastTwoRA = false, int? scaleCode = null, FreezingType? freezingType = null, bool getCompanyAggRating = true, string ratingList = "1")
        {
            // A scale code is checked only when given; when absent, 2 is sent to the API without
            // checking it against the scale ratios.
            depthInMonths.EnsureDepthInMonths();
            if (scaleCode.HasValue)
                await EnsureScaleCodeAsync(scaleCode.Value);
            var (listName, codes) = await GetRatingListAndCodesAsync(ratingList, ratingCodes, RatingObjType.Companies);

            // Companies are resolved through the company cache, and the found items are reused by
            // FillCompany for names.
            var findResult = _companiesCache.FindItems(companyIds);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            // With no resolved company no request is made, but the empty result still goes through
            // UpdateRequestedCodes with the find result.
            if (!ids.Any())
                return Enumerable.Empty<CompanyAggRatings>().UpdateRequestedCodes(_companiesCache, companyIds, findResult);

            var byAgencies = (await _ratingApi.CustomAggCompanyByAgencyAsync(ids, date, aggDir, codes, listName, false, scaleCode ?? 2, freezingType).ValueOrThrow())
                .MapTo<CompanyAggRatings>(_mapper);

            // The aggregated rating of each company is an extra row marked CompanyAggRating.
            var aggregated = getCompanyAggRating
                ? (await _ratingApi.CustomAggCompanyAsync(ids, date, IsMinimum(aggDir) ? AggTypeMany.Min : AggTypeMany.Max, codes, priorityAgency, usingType,
                        depthInMonths, atLeastTwoRA, scaleCode ?? 2, freezingType, listName).ValueOrThrow())
                    .Select(v => new CompanyAggRatings
                    {
                        CompanyAggRating = true,
                        FininstId = long.TryParse(Convert.ToString(v.FininstId), out var id) ? id : (long?)null,
                        Value = v.RatingValue,
                        AggLvl = v.AggregatedRatingLevel,
                        RatingCode = v.RatingCode,
                        ScaleAgg = Convert.ToString(v.RatingScaleId),
                        Date = v.RatingDate
                    })
                : Enumerable.Empty<CompanyAggRatings>();

            // Rows by agency come first, then the aggregated rows; names are filled after the
            // requested codes are set.
            return byAgencies.Concat(aggregated)
                .UpdateRequestedCodes(_companiesCache, companyIds, findResult)
                .ForEach(FillCompany);

            // Matches the row's company id against the primary ids of the found cache items; rows
            // without a match keep empty names.
            void FillCompany(CompanyAggRatings row)
            {
                if (row.FininstId == null
                    || !findResult.Item1.Values.Any(v => v.GetPrimaryId() == row.FininstId))
                    return;
                var company = findResult.Item1.Values.First(v => v.GetPrimaryId() == row.FininstId);
                row.CompanyName = company.GetPrimaryName();
                row.CompanyFullName = company.GetDescription();
            }
        }

        /// <summary>
        /// Uses the defaults for priority agency, using type, depth and the two-agency rule, and
        /// always adds the aggregated company row.
        /// </summary>
        public Task<IEnumerable<CompanyAggRatings>> GetCompanyAggRatingsByAgencyForComAsync(TypedId[] companyTypedIds, DateTime? date, string[] ratingCodes,
            MinMaxAggregationMethod aggType, int? scaleCode, FreezingType? freezingType, string ratingList) =>
            GetCompanyAggRatingsByAgencyAsync(companyTypedIds, date, ratingCodes, aggType, scaleCode: scaleCode, freezingType: freezingType, ratingList: ratingList);

        /// <summary>
        /// The scale code defaults to 3 here and is always checked against the scale ratios.
        /// </summary>
        public async Task<IEnumerable<RatingAggSecurityResult>> GetSecurityAggRatingsByAgencyAsync(TypedId[] instrumentCodes, DateTime? date = null, string[] ratingCodes = null,
            MinMaxAggregationMethod minMax = MinMaxAggregationMethod.Minimum, bool useExpectedRatings = false, int scaleCode = 3,
            FreezingType? freezingType = null, string ratingList = "1")
        {
            await EnsureScaleCodeAsync(scaleCode);
            var (listName, codes) = await GetRatingListAndCodesAsync(ratingList, ratingCodes, RatingObjType.Instruments);

            var findResult = _finToolCache.FindItems(instrumentCodes);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            var rows = ids.Any()
                ? (await _ratingApi.CustomAggSecurityByAgencyAsync(ids, date, codes?.ToArray(), minMax, listName, useExpectedRatings, scaleCode, freezingType).ValueOrThrow())
                    .MapTo<RatingAggSecurityResult>(_mapper)
                : Enumerable.Empty<RatingAggSecurityResult>();

            // Rating code fields are filled after the requested codes, passing this provider so
            // the instrument rating catalogue can be read.
            return await rows.UpdateRequestedCodes(_finToolCache, instrumentCodes, findResult)
                .FillRatingCodeFieldAsync(RatingObjType.Instruments, this);
        }

        /// <summary>
        /// Unlike the by-agency company method, the depth here is a plain int and the scale code is
        /// always checked.
        /// </summary>
        public async Task<IEnumerable<RatingAggCompanyResult>> GetRatingAggCompanyAsync(TypedId[] companyTypedIds, DateTime? date = null, string[] ratingCodes = null, AgencyCode? priorityRA = null,
            UsingTypePriority usingType = UsingTypePriority.All, AggTypeMany aggType = AggTypeMany.Maximum, int scaleCode = 3, int depthInMonths = 0, FreezingType? freezingType = null, bool atLeastTwoRA = false, string ratingList = "1", bool saveDuplicates = false)
        {
            depthInMonths.EnsureDepthInMonths();
            await EnsureScaleCodeAsync(scaleCode);
            var (listName, codes) = await GetRatingListAndCodesAsync(ratingList, ratingCodes, RatingObjType.Companies);

            var findResult = _companiesCache.FindItems(companyTypedIds);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            var rows = ids.Any()
                ? (await _ratingApi.CustomAggCompanyAsync(ids, date, aggType, codes, priorityRA, usingType, depthInMonths, atLeastTwoRA, scaleCode, freezingType, listName).ValueOrThrow())
                    .MapTo<RatingAggCompanyResult>(_mapper)
                : Enumerable.Empty<RatingAggCompanyResult>();

            // A company requested by several codes is repeated only when duplicates are kept.
            return saveDuplicates
                ? rows.UpdateRequestedCodes(_companiesCache, companyTypedIds, findResult)
                : rows.UpdateRequestedCodesDistinct(_companiesCache, companyTypedIds, findResult);
        }

        /// <summary>
        /// The priority agency is sent as its string name, or null when absent.
        /// </summary>
        public async Task<IEnumerable<RatingAggSecurityResult>> GetRatingAggSecurityAsync(TypedId[] securityTypedIds, DateTime? date = null, string[] ratingCodes = null,
            AgencyCode? priorityRA = null, UsingTypePriority usingType = UsingTypePriority.All, AggTypeMany aggType = AggTypeMany.Maximum, int scaleCode = 3, int depthInMonths = 0,
            FreezingType? freezingType = null, bool useExpectedRatings = false, bool atLeastTwoRA = false, string ratingList = "1")
        {
            depthInMonths.EnsureDepthInMonths();
            await EnsureScaleCodeAsync(scaleCode);
            var (listName, codes) = await GetRatingListAndCodesAsync(ratingList, ratingCodes, RatingObjType.Instruments);

            var findResult = _finToolCache.FindItems(securityTypedIds);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            var rows = ids.Any()
                ? (await _ratingApi.CustomAggSecurityAsync(ids, date, aggType, codes, priorityRA?.ToString(), usingType, depthInMonths, scaleCode,
                        useExpectedRatings, atLeastTwoRA, freezingType, listName).ValueOrThrow())
                    .MapTo<RatingAggSecurityResult>(_mapper)
                : Enumerable.Empty<RatingAggSecurityResult>();

            return rows.UpdateRequestedCodes(_finToolCache, securityTypedIds, findResult);
        }

        #endregion

        #region Ratings

        public Task<IEnumerable<CompanyRatingsFields>> GetCompanyRatingsAsync(TypedId companyId, DateTime date, string[] ratings) =>
            _ratingsProvider.GetCompanyRatingsAsync(companyId, date, ratings);

        /// <summary>
        /// Company ids go to the API as given, without a cache lookup, and rows are then tied back
        /// to those codes.
        /// </summary>
        public async Task<IEnumerable<CompanyRatingsTableFieldsEx>> GetCompanyRatingsTableAsync(TypedId[] companyIds, DateTime date, string filter, string companyName = null) =>
            (await _ratingApi.GetRatingsCompanyTableAsync(companyIds, date, filter, companyName).ValueOrThrow())
                .MapTo<CompanyRatingsTableFieldsEx>(_mapper)
                .UpdateRequestedCodes(_companiesCache, companyIds);

        /// <summary>
        /// Role strings are converted to company flags, with the logger passed to the converter.
        /// </summary>
        public Task<IEnumerable<RatingValue>> GetSecurityRatingsAsync(TypedId instrumentTypedId, DateTime date, string[] bondRatings, string[] companyRatings, string[] roles) =>
            _ratingsProvider.GetSecurityRatingsAsync(instrumentTypedId, date, bondRatings, companyRatings, CompanyFlagsConverter.GetFromStringArray(roles, _log));

        /// <summary>
        /// Ratings given by code name, catalogue id or rating id; without codes every rating of the
        /// object type. When none of the codes is valid, every rating is returned if
        /// returnIfNotFound is set, otherwise InvalidRatingCodesException is thrown.
        /// </summary>
        public async Task<IEnumerable<ListRatingsFieldsEx>> GetValidRatingsAsync(IEnumerable<string> ratings, RatingObjType ratingObjType, bool hasAggType = true, bool returnIfNotFound = true)
        {
            // Blank entries are dropped; with no codes left, or none given, the whole catalogue is
            // returned.
            var all = (await GetRatingsAsync(ratingObjType, hasAggType)).ToList();
            var codes = ratings?.Where(r => r.Is()).ToHashSetInvariant();
            if (!codes.HasAny())
                return all;

            // A code matches the code name, the catalogue id or the rating id written as text, so
            // "12" can pick a rating by either number.
            var valid = all.Where(r => codes.Contains(r.code_name) || codes.Contains(r.id.ToString()) || codes.Contains(r.rating_id.ToString())).ToList();
            if (valid.Any())
                return valid;

            return returnIfNotFound ? all : throw new InvalidRatingCodesException();
        }

        /// <summary>
        /// Null when no codes are given, so no rating filter is sent.
        /// </summary>
        public async Task<IEnumerable<ListRatingsFieldsEx>> ValidateRatingCodes(string[] ratingCodes, RatingObjType ratingObjType) =>
            ratingCodes.HasAny() ? await GetValidRatingsAsync(ratingCodes, ratingObjType, true, false) : null;

        /// <summary>
        /// The catalogue of ratings of the object type with their scale names; with hasAggType
        /// only ratings whose scale takes part in aggregation (RU or BIG3).
        /// </summary>
        public async Task<IEnumerable<ListRatingsFieldsEx>> GetRatingsAsync(RatingObjType ratingObjType, bool hasAggType = true)
        {
            // Scales are keyed by id to attach scale names; the aggregation type filter runs after
            // mapping, since the mapped rows carry the scale data.
            var scales = await _ratingApi.ListScalesAsync().ValueOrThrow();
            var isOfType = ObjTypeFilter(ratingObjType);
            return (await _ratingApi.ListRatingsAsync().ValueOrThrow())
                .Where(isOfType)
                .MapTo<ListRatingsFieldsEx>(_mapper)
                .WithScaleNames(scales.ToDictionary(s => s.id))
                .Where(r => !hasAggType || r.aggregation_type.Is())
                .ToList();
        }

        #endregion

        #region Aggregation dictionaries

        /// <summary>
        /// Lists whose ratings are of the object type on the date.
        /// </summary>
        public async Task<IEnumerable<AggregationList>> GetAggregationListsAsync(RatingObjType ratingObjType = RatingObjType.All, DateTime? date = null)
        {
            // For all or unset object types every list is returned without reading the lists'
            // contents.
            var lists = await _ratingApi.AggregationListsAsync().ValueOrThrow();
            if (IsAllObjects(ratingObjType))
                return lists;

            var ratingIds = await GetRatingIdsAsync(ratingObjType);
            var result = new List<AggregationList>();
            // One composition request per list, awaited in turn; a list is kept when at least one
            // of its ratings is of the object type.
            foreach (var list in lists)
            {
                var composition = await _ratingApi.AggregationListAsync(list.id, date).ValueOrThrow();
                if (composition.Any(v => ratingIds.Contains(Convert.ToInt64(v.id_rating))))
                    result.Add(list);
            }
            return result;
        }

        public async Task<IEnumerable<AggregationListFieldsReduced>> GetAggregationListsCompositionAsync(RatingObjType ratingObjType = RatingObjType.All, DateTime? date = null)
        {
            var lists = await _ratingApi.AggregationListsAsync().ValueOrThrow();
            // A null id set means no filtering by object type.
            var ratingIds = IsAllObjects(ratingObjType) ? null : await GetRatingIdsAsync(ratingObjType);
            var result = new List<AggregationListFieldsReduced>();
            foreach (var list in lists)
            {
                // Each composition row is labelled with its list's id and name so rows of
                // different lists stay apart after merging.
                var composition = (await _ratingApi.AggregationListAsync(list.id, date).ValueOrThrow())
                    .Where(v => ratingIds == null || ratingIds.Contains(Convert.ToInt64(v.id_rating)))
                    .MapTo<AggregationListFieldsReduced>(_mapper)
                    .ForEach(v =>
                    {
                        v.id_list = list.id;
                        v.list_name = list.list_name;
                    });
                result.AddRange(composition);
            }
            return result;
        }

        public Task<IEnumerable<AggregationListFields>> GetAggregationListAsync(long id, DateTime? date = null) =>
            _ratingApi.AggregationListAsync(id, date).ValueOrThrow();

        public Task<IEnumerable<AggregationScaleMappingFields>> GetScaleRatiosAsync() =>
            _ratingApi.AggregationScaleRatiosAsync().ValueOrThrow();

        /// <summary>
        /// All scale ratios on the date, one after another.
        /// </summary>
        public async Task<IEnumerable<AggregationScaleRatioFieldsEx>> GetScaleRatiosMapAsync(DateTime? date = null)
        {
            var result = new List<AggregationScaleRatioFieldsEx>();
            // Ratios are read one after another, each by its id converted to int.
            foreach (var ratio in await GetScaleRatiosAsync())
                result.AddRange(await GetScaleRatioAsync(Convert.ToInt32(ratio.id), date));
            return result;
        }

        /// <summary>
        /// The lines of one scale ratio, numbered from 1 and marked with the ratio id.
        /// </summary>
        public async Task<IEnumerable<AggregationScaleRatioFieldsEx>> GetScaleRatioAsync(int id, DateTime? date) =>
            (await _ratingApi.AggregationScaleRatioAsync(id, date).ValueOrThrow())
                .SimpleMapTo<AggregationScaleRatioFieldsEx>()
                .ForEach((v, i) =>
                {
                    // Numbering restarts at 1 for each ratio, so in the combined map the pair of
                    // ratio id and line number identifies a line.
                    v.line_number = i + 1;
                    v.ratio_list = id;
                })
                .ToList();

        public Task<IEnumerable<ScaleFields>> GetScalesAsync() =>
            _ratingApi.ListScalesAsync().ValueOrThrow();

        public Task<IEnumerable<ScaleValueFields>> GetScaleValuesAsync(DateTime? date = null) =>
            _ratingApi.ListScaleValuesAsync(date).ValueOrThrow();

        #endregion

        #region Validation

        private async Task EnsureScaleCodeAsync(int scaleCode)
        {
            // The code is checked against the scale ratio ids, not the scale ids; the int code is
            // compared to the long ids after widening.
            var valid = (await GetScaleRatiosAsync()).Select(v => Convert.ToInt64(v.id)).ToHashSet();
            if (!valid.Contains(scaleCode))
                throw new InvalidScaleCodeException();
        }

        /// <summary>
        /// The rating list is given by id or name. Rating codes are used only with the standard list;
        /// any other list defines the ratings itself.
        /// </summary>
        private async Task<(string ListName, IEnumerable<string> Codes)> GetRatingListAndCodesAsync(string ratingList, string[] ratingCodes, RatingObjType ratingObjType)
        {
            // No list given leaves list null, so rating codes are checked and the list name sent
            // is null.
            AggregationList list = null;
            if (ratingList.Is())
            {
                var lists = await _ratingApi.AggregationListsAsync().ValueOrThrow();
                // A numeric string is taken as a list id, anything else as a list name; e.g. "5"
                // looks up id 5, "RU" looks up the name.
                list = long.TryParse(ratingList, out var listId)
                    ? lists.FirstOrDefault(v => v.id == listId)
                    : lists.FirstOrDefault(v => v.list_name.EqualsInvariant(ratingList));
                if (list == null)
                    throw new InvalidAggListIdException();
            }

            // A non-standard list defines its own ratings, so the given rating codes are ignored
            // and not even checked.
            if (list != null && list.id != StandardRatingListId)
                return (list.list_name, null);

            // Codes are checked with returnIfNotFound off, so codes none of which are valid throw;
            // no codes gives null and no rating filter.
            var valid = await ValidateRatingCodes(ratingCodes, ratingObjType);
            return (list?.list_name, valid?.Select(v => v.code_name).ToList());
        }

        /// <summary>
        /// Collects catalogue ids, not rating_id values, since aggregation lists are compared
        /// against them.
        /// </summary>
        private async Task<HashSet<long>> GetRatingIdsAsync(RatingObjType ratingObjType) =>
            (await _ratingApi.ListRatingsAsync().ValueOrThrow())
                .Where(ObjTypeFilter(ratingObjType))
                .Select(v => v.id)
                .ToHashSet();

        /// <summary>
        /// Both enum spellings of the minimum count as minimum.
        /// </summary>
        private static bool IsMinimum(MinMaxAggregationMethod method) => method == MinMaxAggregationMethod.Min || method == MinMaxAggregationMethod.Minimum;

        private static bool IsAllObjects(RatingObjType ratingObjType) => ratingObjType == RatingObjType.All || ratingObjType == RatingObjType.Unset;

        /// <summary>
        /// Instrument types (instruments, securities) take instrument ratings, all and unset take
        /// every rating, the others (companies, issuers) take company ratings.
        /// </summary>
        private static Func<ListRatingsFields, bool> ObjTypeFilter(RatingObjType ratingObjType)
        {
            // The choice is made from the text of the enum member's name, so a new member
            // containing "Instrument" or starting with "Securit" is treated as instrument type and
            // any other name as company type.
            if (IsAllObjects(ratingObjType))
                return _ => true;
            var name = ratingObjType.ToString();
            return name.IndexOf("Instrument", StringComparison.OrdinalIgnoreCase) >= 0 || name.StartsWith("Securit", StringComparison.OrdinalIgnoreCase)
                ? (Func<ListRatingsFields, bool>)(r => r.IsForInstrument())
                : r => r.IsForCompany();
        }

        #endregion
    }
}
