/*
 * Wraps an emitent API client, turning company identifiers into requests for emitent lists,
 * scoring, scoring history, bankruptcy, company groups and multipliers, and unwrapping each
 * response with ValueOrThrow or a similar helper. Methods that take TypedId values first resolve
 * them through the companies cache with FindItems, then pass two lambdas to MakeDoubleQueryAsync:
 * one receives fininstid lists and the other code lists, and each clones a shared base request
 * with With before setting its identifier field. Several of these split the lists into batches of
 * 20 or 100 and fetch every page per batch. Results are then mapped and have requested codes,
 * names or ordering restored from the same cache lookup. The only state is the readonly injected
 * dependencies, so calls do not depend on one another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Models;
using RennoTra.Caches;
using RennoTra.Log;
using Efir.DataHub.Models.Requests.V2.Emitent;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Requests.V2;
using RennoTra.SystemEx;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models;
using BridaZo.SparkReader.Models;

namespace RennoTra.Providers;

public partial class EmitentComProvider : IEmitentComProvider
{
    /// <summary>
    /// Batch size for the identifier lists sent by the scoring history, extended scoring history
    /// and bankrupt list queries; profile and multiplier requests use 100 instead.
    /// </summary>
    private const int MAX_SCORING_IDS = 20;
    private readonly IEmitentApi _emitentApi;
    private readonly IEfirMapper _mapper;
    private readonly ICompaniesCache _companiesCache;
    private readonly IAddInLogger _logger;
    /// <summary>
    /// Used by GetMultipliersListAsync only, to read the multiplier field descriptions.
    /// </summary>
    private readonly IUniversalFieldsProvider _universalFieldsProvider;

    /// <summary>
    /// Stores the dependencies as given, without null checks.
    /// </summary>
    public EmitentComProvider(IEmitentApi emitentApi, IEfirMapper mapper, ICompaniesCache companiesCache, IAddInLogger logger, IUniversalFieldsProvider universalFieldsProvider)
    {
        _emitentApi = emitentApi;
        _mapper = mapper;
        _companiesCache = companiesCache;
        _logger = logger;
        _universalFieldsProvider = universalFieldsProvider;
    }

    /// <inheritdoc />
    public Task<IEnumerable<EmitentsFields>> GetEmitentListAsync(long[] fininstids, string filter, bool innAsString)
    {
        // Input for which HasNothing holds is rejected with an exception here, unlike
        // GetScoringByIdsAsync, which answers an empty list.
        if (fininstids.HasNothing())
            throw new ArgumentException("Не указаны id эмитентов", nameof(fininstids));

        // The count of int.MaxValue leaves no smaller limit on the request, so the ids and the
        // filter alone decide what comes back.
        var request = new EmitentsRequest
        {
            ids = fininstids,
            filter = filter,
            inn_as_string = innAsString,
            count = int.MaxValue
        };

        return _emitentApi
            .GetEmitentListAsync(request)
            .ValueOrThrow();
    }

    /// <inheritdoc />
    public Task<IEnumerable<EmitentsExtFields>> GetEmitentListExtAsync(string filter, bool innAsString)
    {
        // No ids are sent here, so the filter and the count alone select the records.
        var request = new EmitentsExtRequest
        {
            filter = filter,
            inn_as_string = innAsString,
            count = int.MaxValue
        };

        return _emitentApi
            .GetEmitentListExtAsync(request)
            .ValueOrThrow();
    }

    /// <inheritdoc />
    public async Task<IEnumerable<EmitentsFields>> GetEmitentByCodeAsync(TypedId code)
    {
        // When the cache cannot resolve the code, no API call is made and an empty sequence is
        // returned.
        if (!_companiesCache.TryFindItem(code, out var findResult))
            return Enumerable.Empty<EmitentsFields>();

        // The cached entry is expected to carry a fininstid; its value is the id sent to the
        // single-emitent endpoint.
        var result = await _emitentApi
            .GetEmitentAsync(findResult.Item2.fininstid!.Value)
            .ValueOrThrow();

        // A single emitent is wrapped in a one-element array so callers get the same sequence
        // shape as from the list methods; a null response becomes an empty sequence.
        return result != null ? new[] { result } : Enumerable.Empty<EmitentsFields>();
    }

    /// <inheritdoc />
    public Task<IEnumerable<EmitentShortInfoFieldsEx>> FindEmitentsAsync(TypedId[] typedIds)
    {
        if (typedIds == null)
            throw new ArgumentNullException(nameof(typedIds));
        // Answered entirely from the cache and mapped synchronously; the already completed task
        // only fits the async interface.
        return Task.FromResult(_companiesCache.CheckIdentifiers(typedIds).MapTo<EmitentShortInfoFieldsEx>(_mapper));
    }

    /// <inheritdoc />
    public Task<List<ScoringIFields>> GetScoringByCodesAsync(string[] codes, DateTime date,
        ScoringSource? source = null, ScoringModel model = default, bool nonExpiredOnly = true)
        => GetScoringAsync(new ScoringRequest
        {
            Codes = codes,
            ActualOnDate = date,
            Source = source,
            Model = model,
            NonExpiredOnly = nonExpiredOnly
        });

    /// <inheritdoc />
    public async Task<IEnumerable<ScoringExtForecast>> GetScoringExtForecastAsync(TypedId[] codesAndTypes,
        DateTime date, ScoringSource source, bool nonExpiredOnly = true)
    {
        // Only the first record of the extended scoring result is used, so when several companies
        // are requested, the forecasts of the others are dropped; an empty result gives an empty
        // sequence.
        var data = (await GetScoringExtAsync(codesAndTypes, date, source, nonExpiredOnly)).FirstOrDefault();

        return data?.Forecasts ?? Enumerable.Empty<ScoringExtForecast>();
    }

    /// <inheritdoc />
    public async Task<IEnumerable<ScoringExtTransformed>> GetScoringExtTransformedAsync(TypedId[] codesAndTypes,
        DateTime date, ScoringSource source, bool nonExpiredOnly = true)
    {
        var data = (await GetScoringExtAsync(codesAndTypes, date, source, nonExpiredOnly)).FirstOrDefault();

        return data?.Transformed ?? Enumerable.Empty<ScoringExtTransformed>();
    }

    /// <inheritdoc />
    public async Task<List<ScoringIFields>> GetScoringByIdsAsync(long[] fininstids, DateTime date,
        ScoringSource? source = null, ScoringModel model = default, bool nonExpiredOnly = true)
    {
        // An empty id list returns at once without a request. GetScoringByCodesAsync has no such
        // guard and always goes through GetScoringAsync.
        if (fininstids.HasNothing())
            return new List<ScoringIFields>();

        return await GetScoringAsync(new ScoringRequest
        {
            FininstIds = fininstids,
            ActualOnDate = date,
            Source = source,
            Model = model,
            NonExpiredOnly = nonExpiredOnly
        });
    }

    /// <inheritdoc />
    public async Task<List<ScoringExtFieldsEx>> GetScoringExtAsync(TypedId[] companyIds, DateTime date,
        ScoringSource? source = null, bool nonExpiredOnly = true)
    {
        var request = new ScoringExtRequest
        {
            ActualOnDate = date,
            Source = source,
            NonExpiredOnly = nonExpiredOnly
        };

        // The same lookup drives both query branches below and is passed again to
        // UpdateRequestedCodes, so the codes in the result can be matched back to what the caller
        // asked for.
        var findResult = _companiesCache.FindItems(companyIds);

        return ((await findResult
                .MakeDoubleQueryAsync<ScoringExtFields, EmitentsCacheFieldsEx>(
                    ids =>
                        _emitentApi.GetScoringExtAsync(
                            request.With(clone =>
                            {
                                // Each branch clones the base request and clears the other
                                // identifier field, so one request never carries both fininstids
                                // and codes.
                                clone.FininstIds = ids;
                                clone.Codes = null;
                            })),
                    codes =>
                        _emitentApi.GetScoringExtAsync(
                            request.With(clone =>
                            {
                                clone.FininstIds = null;
                                clone.Codes = codes;
                            })))
                .ValueOrThrow())
                .MapTo<ScoringExtFieldsEx>(_mapper)
                .UpdateRequestedCodes(_companiesCache, companyIds, findResult, false, item => item.code))
            .ToList();
    }

    private async Task<List<ScoringIFields>> GetScoringAsync(ScoringRequest request)
    {
        // Codes take precedence: the fininstids are used, typed as "fininstid", only when
        // converting Codes yields null. A request from GetScoringByIdsAsync, which sets only
        // FininstIds, therefore takes the second path.
        var codesOrIds = request.Codes.ToTypedIds() ?? request.FininstIds.ToTypedIds("fininstid");

        // Both branches clone the request and keep exactly one identifier field, as in
        // GetScoringExtAsync.
        return ((await _companiesCache.FindItems(codesOrIds)
                .MakeDoubleQueryAsync<ScoringFields, EmitentsCacheFieldsEx>(
                    batch => _emitentApi.GetScoringAsync(request.With(clone =>
                    {
                        clone.FininstIds = batch;
                        clone.Codes = null;
                    })),
                    batch => _emitentApi.GetScoringAsync(request.With(clone =>
                    {
                        clone.FininstIds = null;
                        clone.Codes = batch;
                    })))
                .ValueOrThrow())
                .MapTo<ScoringIFields>(_mapper)
                .ForEach(v => v.code = v.fininstId.ToString()))
            .ToList();
    }

    /// <inheritdoc />
    public async Task<double> PitCoefficientAsync(DateTime? date)
    {
        var result = await _emitentApi.PitCoefficientAsync(new PitCoefficientRequest { CalcDate = date });

        // Unlike most methods here, this one does not throw: ValueOrNull gets the logger, and a
        // null response or a null coefficient makes the method return 0.
        var response = result.ValueOrNull(_logger);

        return Convert.ToDouble(response?.pit_coefficient ?? 0);
    }

    /// <inheritdoc />
    public Task<IEnumerable<EmitentClassificationFields>> GetClassificationAsync(DateTime dateFrom, DateTime? dateTo, string filter)
        => _emitentApi.GetClassificationAsync(new EmitentClassificationRequest { DateFrom = dateFrom, DateTo = dateTo, Filter = filter }).ValueOrThrow();

    /// <inheritdoc />
    public Task<IEnumerable<CompaniesFields>> GetCompaniesAsync(string filter = null)
        => _emitentApi.GetCompaniesAsync(new CompaniesRequest { Filter = filter }).ValueOrThrow();

    /// <inheritdoc />
    public async Task<IEnumerable<UniversalCompanyGroupsMembersFields>> GetCompanyGroupsMembersAsync(int[] groupIds)
        => groupIds.HasAny()
            ? await _emitentApi.GetCompanyGroupMembersAsync(new CompanyGroupMembersRequest { GroupIds = groupIds }).ValueOrThrow()
            : Enumerable.Empty<UniversalCompanyGroupsMembersFields>();

    /// <inheritdoc />
    public Task<IEnumerable<KmvEmitentDatesFields>> KmvEmitentDatesAsync(long[] fininstIds, DateTime? dateFrom, DateTime? dateTo)
        => _emitentApi.KmvEmitentDatesAsync(new KmvEmitentDatesRequest { FininstIds = fininstIds, DateFrom = dateFrom, DateTo = dateTo }).ValueOrThrow();

    /// <inheritdoc />
    public Task<IEnumerable<KmvPdFields>> KmvPdAsync(long[] fininstIds, DateTime? date)
        => _emitentApi.KmvPdAsync(new KmvPdRequest { FininstIds = fininstIds, Date = date }).ValueOrThrow();

    /// <inheritdoc />
    public long[] KmvEmitents()
    {
        // Runs the async call on the thread pool and blocks on Result, so this member can be
        // called synchronously; an exception from the call surfaces wrapped in an
        // AggregateException.
        var result = Task.Run(async () => await _emitentApi.KmvEmitentsAsync()).Result;

        // A null response gives null rather than an empty array.
        return result?.Value;
    }

    /// <inheritdoc />
    public Task<IEnumerable<PDMultipliersFields>> GetPDMultipliersAsync() => _emitentApi.GetPDMultipliersAsync<PDMultipliersFields>().ValueOrThrow();

    /// <inheritdoc />
    public async Task<IEnumerable<ScoringHistoryFields>> GetScoringHistoryAsync(TypedId[] codesAndTypes,
        DateTime? actualOnDate = null, ScoringSource source = default, ScoringModel model = default)
    {
        var findResult = _companiesCache.FindItems(codesAndTypes);

        // Without a date, today is used, converted with ToUnspecified.
        var request = new ScoringHistoryRequest
        {
            ActualOnDate = actualOnDate ?? DateTime.Today.ToUnspecified(),
            Model = model,
            Source = source
        };

        // Each branch splits its identifiers into batches of MAX_SCORING_IDS and fetches every
        // page of each batch. Here With only sets FininstIds or Codes on the clone, since the base
        // request sets neither.
        var result = await findResult
            .MakeDoubleQueryAsync<ScoringHistoryFields, EmitentsCacheFieldsEx>(
                ids => AllPagesFetcher.FetchAsync(
                        ids.PrepareBatch(MAX_SCORING_IDS),
                        batch => _emitentApi.GetScoringHistoryAsync(request.With(clone => clone.FininstIds = batch)))
                    .ValueOrFail(),
                codes => AllPagesFetcher.FetchAsync(
                        codes.PrepareBatch(MAX_SCORING_IDS),
                        batch => _emitentApi.GetScoringHistoryAsync(request.With(clone => clone.Codes = batch)))
                    .ValueOrFail())
            .ValueOrThrow();

        // The requested ids in their original order, used below to sort the records.
        var codesOrder = codesAndTypes.GetIds().ToList();

        return result.ForEach(v =>
            {
                // When the API leaves code empty, it is filled from the cache entry whose
                // fininstid matches the record, taking that entry's requested id.
                v.code ??= findResult.Item1.FirstOrDefault(f => f.Value.fininstid == v.fininstId).Key.Id;
            })
            .OrderBy(v => codesOrder.IndexOf(v.code))
            .ThenBy(v => v.last_reported_date);
    }

    /// <inheritdoc />
    public Task<IEnumerable<ScoringCoeffWeightsFields>> GetScoringCoeffWeightsAsync(ScoringSource source, ScoringModel model = default)
        => _emitentApi.GetScoringCoeffWeightsAsync(new ScoringCoeffWeightsRequest { Model = model, Source = source }).ValueOrThrow();

    /// <inheritdoc />
    public Task<IEnumerable<ScoringScaleFields>> GetScoringScaleAsync(ScoringScaleType scaleType)
    {
        // The enum member's name is sent as a string; Enum.GetName returns null for a value that
        // has no named member.
        var scale = Enum.GetName(typeof(ScoringScaleType), scaleType);
        return _emitentApi.GetScoringScaleAsync(new ScoringScaleRequest { ScaleType = scale }).ValueOrThrow();
    }

    /// <inheritdoc />
    public Task<IEnumerable<ScoringSectorWeightsFields>> GetScoringSectorWeightsAsync(ScoringSource source, ScoringModel model = default)
    => _emitentApi.GetScoringSectorWeightsAsync(new ScoringSectorWeightsRequest { Model = model, Source = source }).ValueOrThrow();

    /// <inheritdoc />
    public async Task<double> GetScoringSlopesAsync(ScoringSource source, ScoringModel model = default)
    {
        var result = await _emitentApi.GetScoringSlopesAsync(new ScoringSlopesRequest { Model = model, Source = source }).ValueOrThrow();
        return Convert.ToDouble(result.slope);
    }

    /// <inheritdoc />
    public async Task<IEnumerable<ScoringTransformant>> GetScoringTransformantsAsync(string coefNameEng, DateTime? actualDate = null,
        ScoringSource source = default)
    {
        var request = new ScoringTransformantsRequest
        {
            CoefNameEng = coefNameEng,
            ActualDate = actualDate ?? DateTime.Today.ToUnspecified(),
            Source = source
        };
        // Only the transformant collection of the response is returned; the rest of the response
        // is not used.
        var result = await _emitentApi.GetScoringTransformantsAsync(request).ValueOrThrow();
        return result.transformants;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<ScoringExtHistoryRecord>> GetScoringExtHistoryAsync(TypedId[] companyCodes,
        DateTime? actualOnDate = null, ScoringSource source = default, bool isFiltered = false)
    {
        var findResult = _companiesCache.FindItems(companyCodes);

        var request = new ScoringExtHistoryRequest
        {
            ActualOnDate = actualOnDate ?? DateTime.Today.ToUnspecified(),
            IsFiltered = isFiltered,
            Source = source
        };

        // Built before the query so that records arriving without a code can be matched back, by
        // fininstid, to the id the caller requested.
        var codesMap = findResult.Item1.ToPrimaryIdDictionary();

        var result = await findResult
            .MakeDoubleQueryAsync<ScoringExtHistoryFields, EmitentsCacheFieldsEx>(
                ids => AllPagesFetcher.FetchAsync(
                        ids.PrepareBatch(MAX_SCORING_IDS),
                        batch => _emitentApi.GetScoringExtHistoryAsync(request.With(clone => clone.FininstIds = batch)))
                    .ValueOrFail(),
                codes => AllPagesFetcher.FetchAsync(
                        codes.PrepareBatch(MAX_SCORING_IDS),
                        batch => _emitentApi.GetScoringExtHistoryAsync(request.With(clone => clone.Codes = batch)))
                    .ValueOrFail())
            .ValueOrThrow();

        return result.Select(v =>
        {
            // The nested values are mapped into a flat record, and then the identity and date
            // fields are copied from the outer record, overwriting whatever the mapping put there.
            var mappedRecord = _mapper.Map<ScoringExtHistoryRecord>(v.values);

            // Only an empty code is replaced; a code supplied by the API is kept.
            mappedRecord.code ??= codesMap.GetValueOrDefault(v.fininstId).Item1.Id;
            mappedRecord.fininstId = v.fininstId;
            mappedRecord.inn = v.inn;
            mappedRecord.ogrn = v.ogrn;
            mappedRecord.sector = v.sector;
            mappedRecord.source = v.source;
            mappedRecord.last_reported_date = v.last_reported_date;
            mappedRecord.update_date = v.update_date;
            mappedRecord.is_filtered = v.is_filtered;

            return mappedRecord;
        });
    }

    /// <inheritdoc />
    public Task<IEnumerable<ScoringStatsFields>> GetScoringStatsAsync(string sector, ScoringSource source = default, DateTime? actualOnDate = null)
    => _emitentApi.GetScoringStatsAsync(new ScoringStatsRequest
    {
        ActualOnDate = actualOnDate ?? DateTime.Today.ToUnspecified(),
        Sector = sector,
        Source = source
    }).ValueOrThrow();

    /// <inheritdoc />
    public Task<IEnumerable<ScoringExtStatsFields>> GetScoringExtStatsAsync(int horizon, string sector, ScoringSource source = default, DateTime? actualOnDate = null) =>
        _emitentApi.GetScoringStatsExtAsync(new ScoringExtStatsRequest
        {
            Horizon = horizon,
            ActualOnDate = actualOnDate ?? DateTime.Today.ToUnspecified(),
            Sector = sector,
            Source = source
        }).ValueOrThrow();

    /// <inheritdoc />
    public async Task<IEnumerable<CompanyGroupsByInclusionsFieldsEx>> GetCompanyGroupsByInclusionsAsync(TypedId[] companyCodes, DateTime? actualOnDate = null, bool getLatestOnly = true)
    {
        var findResult = _companiesCache.FindItems(companyCodes);
        // Builds the member list sent to the API. Found companies with an INN contribute each INN
        // once, found companies without an INN contribute their requested id, and unresolved ids
        // are sent as they are. For A and B sharing INN 77, C without an INN and D not found, the
        // list is 77, C, D.
        var memberInns =
            findResult.Item1.NoNulls(v => v.Value.inn)
                .ToDistinctDictionary(v => v.Value.inn, v => v.Key)
                .Select(v => v.Key).NoNulls()
                .Concat(findResult.Item1.Where(v => v.Value.inn.IsNone()).Select(v => v.Key.Id))
                .Concat(findResult.Item2.Keys.Select(v => v.Id));

        var data = await _emitentApi.GetCompanyGroupsByInclusionsAsync(new CompanyGroupsByInclusionsRequest
        {
            ActualOnDate = actualOnDate ?? DateTime.Today.ToUnspecified(),
            MemberInns = memberInns,
            GetLatestOnly = getLatestOnly
        }).ValueOrThrow();

        // Distinct non-null group ids. An empty array makes GetCompanyGroupsMembersAsync return an
        // empty sequence without calling the API.
        var groupIds = data.NoNulls(v => v.group_id).Select(v => v.group_id!.Value).Distinct()
            .ToArray();

        var members = await GetCompanyGroupsMembersAsync(groupIds);

        // Only a null member list skips the mapping; an empty one still maps the inclusion data,
        // and those rows then get no head company or filled-in short name.
        return members == null ? Enumerable.Empty<CompanyGroupsByInclusionsFieldsEx>() : MapToGroupMembers(data, members, groupIds)
            .UpdateRequestedCodes(_companiesCache, companyCodes, findResult);
    }

    /// <inheritdoc />
    public IEnumerable<CompanyGroupsByInclusionsFieldsEx> MapToGroupMembers<T>(IEnumerable<T> data,
        IEnumerable<UniversalCompanyGroupsMembersFields> members, IEnumerable<int> groupIds)
        where T : CompanyGroupsMembersFields
    {
        // Maps each group to its head company, typed as a fininstid. Distinct removes repeated
        // (group, head) pairs, but two different heads for one group would make ToDictionary
        // throw.
        var groupsMap = members.Where(v => v.member_ishead == true && v.member_fininstid != null)
            .Select(v => (v.group_id, v.member_fininstid)).Distinct()
            .ToDictionary(v => v.group_id, v => new TypedId(v.member_fininstid!.ToString(), "fininstid"));
        // The head companies are resolved in one cache lookup, and each row below then reads its
        // head from this lookup.
        var companies = _companiesCache.FindItems(groupsMap.Select(v => v.Value));

        companies.HasNoValidCodes(_logger);

        return data.Select(g =>
        {
            CompanyGroupsByInclusionsFieldsEx fields = _mapper.Map<CompanyGroupsByInclusionsFieldsEx>(g);

            // IsEmpty is copied only when the source row implements IRequestedCode; otherwise it
            // keeps the value the mapper set.
            if (g is IRequestedCode result)
            {
                fields.IsEmpty = result.IsEmpty;
            }

            // A missing short name is taken from the member with the same group and INN; a name
            // already set by the mapping is kept.
            fields.member_short_name ??= members.FirstOrDefault(m =>
                    m.group_id == g.group_id && m.member_inn == fields.member_inn)
                ?.member_short_name;

            // The head fields are set only when the group has a head in groupsMap and that head
            // was found in the cache; otherwise they are left as mapped.
            if (AddHeadByInn(fields.group_id, out var head))
            {
                fields.head_fininstid = head.fininstid;
                fields.head_inn = head.inn;
            }

            return fields;

            bool AddHeadByInn(int? groupId, out EmitentsCacheFieldsEx company)
            {
                company = null;
                if (!groupId.HasValue || !groupsMap.TryGetValue(groupId.Value, out var typedId))
                    return false;
                return companies.Item1.TryGetValue(typedId, out company);
            }
        });

    }

    /// <inheritdoc />
    public Task<IEnumerable<ScoringExtFieldsFields>> GetScoringExtFieldsAsync()
        => _emitentApi.ScoringExtFieldsAsync<ScoringExtFieldsFields>().ValueOrThrow();

    /// <inheritdoc />
    public Task<IEnumerable<ProfileFields>> GetProfileAsync(TypedId[] codes)
    => AllPagesFetcher.FetchAsync(
            _companiesCache.GetPrimaryIds(codes).PrepareBatch(100, batch => new ProfileRequest
            {
                FininstIds = batch
            }), request => _emitentApi.GetProfileAsync(request))
        .ValueOrThrow(nameof(GetProfileAsync));

    /// <inheritdoc />
    public async Task<IEnumerable<BankruptListFields>> GetBankruptListAsync(TypedId[] companyCodes, DateTime? actualOnDate = null)
    {
        // Unlike GetScoringExtAsync, the base request has no identifier set, so each branch only
        // sets FininstIds or CompanyCodes on its clone.
        var findResult = _companiesCache.FindItems(companyCodes);
        var request = new BankruptListRequest
        {
            ActualOnDate = actualOnDate
        };

        var result = await findResult.MakeDoubleQueryAsync<BankruptListFields, EmitentsCacheFieldsEx>(
            ids => AllPagesFetcher.FetchAsync(
                    ids.PrepareBatch(MAX_SCORING_IDS),
                    batch => _emitentApi.GetBankruptListAsync(request.With(clone => clone.FininstIds = batch)))
                .ValueOrFail(),
            codes => AllPagesFetcher.FetchAsync(
                    codes.PrepareBatch(MAX_SCORING_IDS),
                    batch => _emitentApi.GetBankruptListAsync(request.With(clone => clone.CompanyCodes = batch)))
                .ValueOrFail())
            .ValueOrThrow();

        // The result is ordered by fininstid, not by the order of the request.
        return result.OrderBy(v => v.fininstid);
    }

    /// <inheritdoc />
    public async Task<IEnumerable<MultipliersColumns>> GetMultipliersListAsync()
    {
        var fields = await _universalFieldsProvider.GetFieldsAsync<MultipliersFieldsEx>();

        // Every field description must be convertible to MultipliersColumns or Cast throws; the
        // list is ordered by group code, then by code.
        return fields.Cast<MultipliersColumns>().OrderBy(v => v.GroupCode).ThenBy(v => v.Code);
    }

    /// <inheritdoc />
    public async Task<IEnumerable<MultipliersFieldsEx>> GetMultipliersByCompaniesAsync(TypedId[] companyCodes, DateTime? startDate, DateTime? endDate, bool onlyUniqueValues, bool keepDuplicates = false)
    {
        // The period is checked before the lower bound is applied, so a period rejected by
        // EnsureValidPeriod throws before the date is changed.
        SettingsValidator.EnsureValidPeriod((startDate, endDate));

        var minStartDate = new DateTime(2017, 1, 1);
        // Earlier start dates are raised to 1 January 2017 with a warning; for example 1 June 2015
        // becomes 1 January 2017. A null start date compares false and stays null.
        if (startDate < minStartDate)
        {
            startDate = minStartDate;
            _logger.Warn("Для запроса мультипликаторов установлена минимальная допустимая дата - 01.01.2017");
        }

        var findResult = _companiesCache.FindItems(companyCodes);

        // Only companies found in the cache are queried, 100 fininstids per request, with all
        // pages fetched.
        var result = await AllPagesFetcher.FetchAsync(
                findResult.Item1.GetPrimaryIds()
                    .PrepareBatch(100, batch => new MultipliersRequest
                    {
                        FininstIds = batch,
                        StartDate = startDate,
                        EndDate = endDate,
                        OnlyUniqueValues = onlyUniqueValues
                    }),
                request => _emitentApi.GetMultipliersAsync(request))
            .ValueOrThrow(nameof(GetMultipliersByCompaniesAsync));

        // keepDuplicates chooses between UpdateRequestedCodes and UpdateRequestedCodesDistinct
        // when matching rows back to the requested codes. The Russian and NRD names of the company
        // are then copied from the cache onto each row.
        return (keepDuplicates ? result.UpdateRequestedCodes(_companiesCache, companyCodes, findResult) : result.UpdateRequestedCodesDistinct(_companiesCache, companyCodes, findResult))
            .ForEach(v => UpdateCompNames(findResult.Item1, v));
    }

    /// <inheritdoc />
    public async Task<IEnumerable<MultipliersTradeStatisticsFieldsEx>> GetMultipliersTradeStatisticsAsync(
        TypedId[] companyCodes, DateTime? startDate, DateTime? endDate)
    {
        SettingsValidator.EnsureValidPeriod((startDate, endDate));

        var findResult = _companiesCache.FindItems(companyCodes);

        // All found primary ids go in a single call, with no batching or paging.
        var result = await _emitentApi.GetMultipliersTradeStatisticsAsync(findResult.Item1.GetPrimaryIds(), startDate,
            endDate)
            .ValueOrThrow();

        return result.UpdateRequestedCodesDistinct(_companiesCache, companyCodes, findResult)
            .ForEach(v => UpdateCompNames(findResult.Item1, v));
    }

    /// <summary>
    /// Copies the four Russian and NRD name fields from the cached company onto a result row; rows
    /// whose typed id is not in the lookup are left unchanged.
    /// </summary>
    private static void UpdateCompNames<T>(IDictionary<TypedId, EmitentsCacheFieldsEx> found, T item)
        where T : IMultipliersCompany, IRequestedCode
    {
        if (!found.TryGetValue(item.GetTypedId(), out var fields))
            return;

        item.ShortName_RUS = fields.shortname_rus;
        item.FullName_RUS = fields.fullname_rus;
        item.ShortName_RUS_NRD = fields.shortname_rus_nrd;
        item.FullName_RUS_NRD = fields.fullname_rus_nrd;
    }
}
