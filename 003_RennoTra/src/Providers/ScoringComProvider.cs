/*
 * Fetches scoring, ownership, custom-scoring and non-financial data for companies from remote
 * scoring and custom-report APIs, and reshapes the responses into flat rows tagged with each
 * company's internal FininstId. The ownership, corrected PD and rating-contribution calls first
 * run FindSparkCompanies, which resolves requested codes through the companies cache into sparkid,
 * inn or ogrn codes for the request. It also builds a code-to-FininstId map that GetFininstId
 * later uses to stamp each response row. Those rows then go through UpdateRequestedCodesDistinct
 * and UpdateNonSparked, which clears the negative placeholder ids and rewrites one error text. The
 * custom-scoring calls instead send cached FininstIds as strings, and the non-financial calls look
 * up one primary id and split a single response into row sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Autofac;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using Efir.DataHub.Models.Models.CustomScoring;
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Models.Report;
using Efir.DataHub.Models.Models.Scoring;
using Efir.DataHub.Models.Requests.V2.Scoring;


namespace RennoTra.Providers
{
    public class ScoringComProvider : IScoringComProvider
    {
        private readonly IScoringApi _scoringApi;
        private readonly ICustomReportsApi _customReportsApi;
        private readonly ICompaniesCache _companiesCache;
        private readonly IEfirMapper _mapper;
        /// <summary>
        /// Requested code types for which a user-defined emitent can still be queried:
        /// FindSparkCompanies builds a synthetic cache entry only when the requested type is in
        /// this set.
        /// </summary>
        private static readonly HashSet<string> _sparkIdTypes = new[] {"sparkid", "inn", "ogrn"}.ToHashSetInvariant();
        /// <summary>
        /// Row names for GetNonFinancialFactorsAsync, in the exact order it fills them by index:
        /// the first four are indices that carry a description, and the remaining eight are
        /// normalized factors. Reordering or inserting entries here shifts every rows[k] assignment
        /// there.
        /// </summary>
        private static readonly string[] NonFinancialFactorsFields = {
            nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialIndices.ConsolidatedIndicator)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialIndices.IndexOfDueDiligence)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialIndices.FailureScore)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialIndices.PaymentIndex)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialNormalizedFactors.DefendantEquity)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialNormalizedFactors.PlaintiffDefendant)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialNormalizedFactors.HasContracts)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialNormalizedFactors.ContractsSumLn)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialNormalizedFactors.Age)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialNormalizedFactors.IsStrategic)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialNormalizedFactors.IsSystemic)
            , nameof(Efir.DataHub.Models.Models.Scoring.NonFinancialNormalizedFactors.IsMonopoly)
        };

        public ScoringComProvider(
            IScoringApi scoringApi, ICompaniesCache companiesCache
            , IEfirMapper mapper
            , ICustomReportsApi customReportsApi
            )
        {
            _scoringApi = scoringApi;
            _companiesCache = companiesCache;
            _mapper = mapper;
            _customReportsApi = customReportsApi;
        }

        public Task<IEnumerable<MainOwnerOwner>> GetCompanyOwnersAsync(TypedId[] companyCodes, double cutoffSharepart = 0, double cutoffRating = 0, double cutoffScoring = 0)
        {
            // Same pipeline as GetCompanyOwnersGraphAsync; only the selected response part
            // differs, here the mainowners list.
            return GetMainOwnersDataAsync<MainOwnerOwner>(companyCodes, cutoffSharepart, cutoffRating, cutoffScoring
                , v => v.mainowners
            );
        }

        public Task<IEnumerable<MainOwnerGraph>> GetCompanyOwnersGraphAsync(TypedId[] companyCodes, double cutoffSharepart = 0, double cutoffRating = 0, double cutoffScoring = 0)
        {
            return GetMainOwnersDataAsync<MainOwnerGraph>(companyCodes, cutoffSharepart, cutoffRating, cutoffScoring
                , v => v.maingraph
            );
        }

        /// <summary>
        /// Copies the parent response item's identity fields onto a row and resolves its FininstId
        /// from codesMap. It returns the same instance so it can be used inline inside Select.
        /// </summary>
        private static T UpdateCompanyInfo<T>(T row, ICompanyInfo srcInfo, Dictionary<TypedId, long?> codesMap)
            where T : ICompanyInfo, IRequestedWithId
        {
            row.company_inn = srcInfo.company_inn;
            row.company_ogrn = srcInfo.company_ogrn;
            row.company_sparkid = srcInfo.company_sparkid;
            row.company_shortname = srcInfo.company_shortname;
            row.FininstId = GetFininstId(srcInfo, codesMap);
            return row;
        }

        private async Task<IEnumerable<T>> GetMainOwnersDataAsync<T>(
            TypedId[] companyCodes
            , double cutoffSharepart, double cutoffRating, double cutoffScoring
            , Func<MainOwnerFields, IEnumerable<object>> dataPartSelector
        )
            where T: class, IMainOwner, new()
        {
            // FindSparkCompanies must run first: it decides which codes are sent, and its codesMap
            // and findResult are needed to tag the rows afterwards.
            var (findResult, codesMap, requestItemCodes) = FindSparkCompanies(companyCodes);
            // The double cutoffs are cast to decimal; under C# rules that cast throws
            // OverflowException for NaN, infinity or values outside the decimal range.
            var result = await _scoringApi.GetCompanyMainOwnersAsync(new MainOwnersRequest
                {
                    ids = requestItemCodes
                    , cutoff_sharepart = (decimal)cutoffSharepart
                    , cutoff_rating = (decimal)cutoffRating
                    , cutoff_scoring = (decimal) cutoffScoring
                }
            );
            return result
                .SelectMany(v => {
                    var dataPart = dataPartSelector(v);
                    // A company whose selected part is empty still yields one row holding only its
                    // identity fields, so it does not vanish from the output.
                    if (!dataPart.HasAny())
                    {
                        return new[] { UpdateCompanyInfo(new T(), v, codesMap) };
                    }

                    // Each part element is mapped to T, then stamped with the parent company's
                    // codes and FininstId, so a company with three owners gives three rows.
                    return dataPart
                        .Select(p => UpdateCompanyInfo(_mapper.Map<T>(p), v, codesMap))
                        ;
                    }
                )
                .UpdateRequestedCodesDistinct(_companiesCache, companyCodes, findResult)
                .ForEach(UpdateNonSparked);
        }

        private (
            (IDictionary<TypedId, EmitentsCacheFieldsEx> found, IDictionary<TypedId, FindResult>)
            , Dictionary<TypedId, long?>
            , CompanyCode[]
            ) FindSparkCompanies(TypedId[] companyCodes)
        {
            // findResult.found holds cache hits keyed by the requested code; Item2 holds the
            // FindResult status for codes that were not resolved normally.
            var findResult = _companiesCache.FindItems(companyCodes);
            // Only hits with at least one of sparkid, inn or ogrn can be queried. Each is re-keyed
            // to its preferred spark-type code, so the response, which echoes those codes, can be
            // matched back to a FininstId.
            var codesMap = findResult.found
                .Where(v => v.Value.sparkid.HasValue || v.Value.inn != null || v.Value.ogrn != null)
                .ToDistinctDictionary(v => RequestedCodeToSparkIdCode(v.Key, v.Value), v => v.Value.fininstid, new TypedIdComparer());

            // ToList materializes the matches first, because the loop below removes from and adds
            // to the same dictionaries being filtered.
            var userDefinedEmitents = findResult.Item2.Where(v => v.Value == FindResult.UserDefined && _sparkIdTypes.Contains(v.Key.Type)).ToList();
            userDefinedEmitents.ForEach((v, i) =>
            {
                // от -1, чтобы для Id=null в выходных очиставлялось FininstId и помечалось, как ошибка
                var fininstid = i + 1;
                var v2 = new EmitentsCacheFieldsEx { fininstid = -fininstid };
                // Fills the property named by the requested type; sparkid is parsed to long, so a
                // non-numeric sparkid code throws FormatException here.
                v2.SetPropertyValue(v.Key.Type, v.Key.Type.EqualsInvariant("sparkid") ? long.Parse(v.Key.Id) : v.Key.Id);
                codesMap.Add(v.Key,v2.fininstid);
                // The code is moved from the unresolved statuses into found, so later steps treat
                // it as a hit.
                findResult.Item2.Remove(v);
                findResult.found.Add(v.Key, v2);
            });

            // Found entries with none of the three codes cannot be sent; they are moved back to
            // Item2 with the UserDefinedMulticodes status instead.
            findResult.found.Where(v => !v.Value.sparkid.HasValue && v.Value.inn == null && v.Value.ogrn == null).ToList()
                .ForEach(v =>
                {
                    findResult.Item2.Add(v.Key, FindResult.UserDefinedMulticodes);
                    findResult.found.Remove(v.Key);
                })
                ;

            // The request is built from codesMap keys, not from the original codes, with the type
            // uppercased, for example inn becomes INN.
            var requestItemCodes = codesMap.Keys.Select(v => new CompanyCode{value = v.Id, kind = v.Type?.ToUpper()}).ToArray();
            return (findResult, codesMap, requestItemCodes);
        }

        public async Task<IEnumerable<CompanyPDFieldsEx>> GetCorrectedPDAsync(TypedId[] companyCodes
            , ShareholderSupportType? maybeSupportType = default
            )
        {
            var (findResult, codesMap, requestItemCodes) = FindSparkCompanies(companyCodes);
            // With no support type given, RUSSIA is used; the request sends the enum name
            // lowercased, for example russia.
            var supportType = maybeSupportType ?? ShareholderSupportType.RUSSIA;

            var result = await _scoringApi.GetCorrectedPDAsync(new RatingTypeRequest
            {
                ids = requestItemCodes,
                rating_type = supportType.ToString().ToLower()
            });
            // FininstId is stamped on every row before the requested codes are attached, so the
            // cache step sees resolved ids.
            return result.ForEach(v => v.FininstId = GetFininstId(v, codesMap))
                .UpdateRequestedCodesDistinct(_companiesCache, companyCodes, findResult)
                .ForEach(UpdateNonSparked);
        }

        public async Task<IEnumerable<RatingContributionSection>> GetRatingContributionAsync(TypedId[] companyCodes
            , ShareholderSupportType? maybeSupportType = default
            )
        {
            var (findResult, codesMap, requestItemCodes) = FindSparkCompanies(companyCodes);
            var supportType = maybeSupportType ?? ShareholderSupportType.RUSSIA;
            var result = await _scoringApi.GetRatingContributionAsync(new RatingTypeRequest
            {
                ids = requestItemCodes,
                rating_type = supportType.ToString().ToLower()
            });
            // Unlike the owners pipeline, a company with no subsections produces no rows at all;
            // each subsection becomes one row with the parent's identity fields.
            return result
                .SelectMany(v => v.subsections.Select(s => UpdateCompanyInfo(_mapper.Map<RatingContributionSection>(s), v, codesMap)))
                .UpdateRequestedCodesDistinct(_companiesCache, companyCodes, findResult)
                .ForEach(UpdateNonSparked);
        }

        /// <summary>
        /// Tries sparkid, then inn, then ogrn as keys in codesMap, matching the preference order of
        /// RequestedCodeToSparkIdCode. When none match, the out value stays at its default and null
        /// is returned.
        /// </summary>
        private static long? GetFininstId(ICompanyInfo v, Dictionary<TypedId, long?> codesMap)
        {
            if (
                codesMap.TryGetValue(new TypedId(v.company_sparkid, "sparkid"), out var fininstid)
                || codesMap.TryGetValue(new TypedId(v.company_inn, "inn"), out fininstid)
                || codesMap.TryGetValue(new TypedId(v.company_ogrn, "ogrn"), out fininstid)
            )
            {
                return fininstid;
            }
            return fininstid;
        }

        /// <summary>
        /// Computed once: the description text of the UserDefinedMulticodes status, compared
        /// against each row's error text in UpdateNonSparked.
        /// </summary>
        private static readonly string _userDefinedDescr = FindResult.UserDefinedMulticodes.GetEnumDescription();

        /// <summary>
        /// Post-processing for every output row. Negative ids from synthetic user-defined entries
        /// are cleared to null, and the error for companies lacking all three codes is replaced
        /// with a message saying the company has no SPARKID, INN or OGRN values.
        /// </summary>
        private static void UpdateNonSparked(IRequestedWithId v)
        {
            if (v.FininstId < 0)
            {
                v.FininstId = null;
            }
            if (v.RequestedCodeError == _userDefinedDescr)
            {
                v.RequestedCodeError = "У этой компании нет значений кодов SPARKID, INN, OGRN";
            }
        }

        /// <summary>
        /// Picks the code used in requests: sparkid if present, otherwise inn, otherwise ogrn,
        /// otherwise the requested code as is. For example, an entry with no sparkid and inn X
        /// gives (X, inn).
        /// </summary>
        internal static TypedId RequestedCodeToSparkIdCode(TypedId requestedId, EmitentsCacheFieldsEx v)
        {
            var sparkId = v.sparkid?.ToString() ?? v.inn ?? v.ogrn ?? requestedId.Id;
            var sparkType = v.sparkid != null ? "sparkid" : v.inn.Is() ? "inn" : v.ogrn.Is() ? "ogrn" : requestedId.Type;
            return new TypedId(sparkId, sparkType);
        }

        /// <summary>
        /// Copies each result's fininstid into every item of both grade probability lists; a null
        /// fininstid becomes the type's default value.
        /// </summary>
        internal static IEnumerable<CustomScoringFields> SetGradeProbabilitiesFininstId(IEnumerable<CustomScoringFields> result)
        {
            return result
                .ForEach(r => r.grade_probabilities.ForEach(g => g.fininstId = r.fininstid ?? default))
                .ForEach(r => r.grade_probabilities_ru.ForEach(g => g.fininstId = r.fininstid ?? default))
                ;
        }

        public async Task<IEnumerable<CustomScoringFields>> GetCustomScoringAsync(string calculationId, TypedId[] companyCodes, DateTime? date, ScoringSource source)
        {
            var request = GetScoringRequest(calculationId, companyCodes, date, source);
            // Only the plain custom scoring needs the grade probability fixup; the extended
            // variant below returns the API result unchanged.
            var result = await _customReportsApi.GetCustomScoringAsync(request).ValueOrThrow();
            return SetGradeProbabilitiesFininstId(result);
        }

        public async Task<IEnumerable<CustomScoringExtFields>> GetCustomScoringExtAsync(string calculationId, TypedId[] companyCodes, DateTime? date, ScoringSource source)
        {
            var request = GetScoringRequest(calculationId, companyCodes, date, source);
            return await _customReportsApi.GetCustomScoringExtAsync(request).ValueOrThrow();
        }

        private CustomScoringRequest GetScoringRequest(string calculationId, TypedId[] companyCodes, DateTime? date, ScoringSource source)
        {
            // Custom reports are addressed by FininstId when the cache knows the company, so the
            // cache lookup must happen before the request is built.
            var requestItemCodes = GetCustomCompanyCodes(companyCodes);
            return new CustomScoringRequest
            {
                CalculationId = calculationId,
                ActualOnDate = date,
                Codes = requestItemCodes,
                Source = _mapper.Map<CustomReportSourceType>(source),
            };
        }

        /// <summary>
        /// Output has the same length and order as ids: each code becomes its cached fininstid as
        /// text, or its raw Id when the cache has no entry.
        /// </summary>
        public string[] GetCustomCompanyCodes(TypedId[] ids)
        {
            var (found, _) = _companiesCache.FindItems(ids);
            return ids
                .Select(id => found.TryGetValue(id, out var f) ? f.fininstid.ToString() : id.Id)
                .ToArray();
        }

        public Task<IEnumerable<CustomReportStatusFields>> GetCalculationStatusAsync(string filter)
        {
            return _customReportsApi.GetCustomReportStatusAsync(filter).ValueOrThrow();
        }

        public async Task<CustomScoringCalculateResponse> CalculateCustomScoringAsync(TypedId[] ids, ScoringSource source, bool extended)
        {
            // Uses the same code translation as scoring reads, so a calculation and its later read
            // address companies identically.
            var batch = GetCustomCompanyCodes(ids);
            var request = new CustomScoringCalculateRequest { Codes = batch, Extended = extended, Source = _mapper.Map<CustomReportSourceType>(source) };
            return await _customReportsApi.CalculateCustomScoringAsync(request).ValueOrThrow();
        }

        /// <summary>
        /// Shared by all non-financial methods. A zero primary id skips the API call and returns 0
        /// with an empty response, and every caller checks for that zero.
        /// </summary>
        private async Task<(long fininstId, NonFinancialIndicatorsResponse result)> GetNonFinancialIndicators(TypedId companyTypedId)
        {
            var fininstId = _companiesCache.GetPrimaryIds(new[] { companyTypedId }).FirstOrDefault();

            if (fininstId == default)
            {
                return (0, new NonFinancialIndicatorsResponse());
            }

            var request = new NonFinancialIndicatorsRequest { FininstId = fininstId };
            var result = await _scoringApi.NonFinancialIndicators(request).ValueOrThrow();
            return (fininstId, result);
        }

        public async Task<IEnumerable<NonFinancialIndicatorsList>> GetCompanyListsAsync(TypedId companyTypedId)
        {
            var (fininstId, result) = await GetNonFinancialIndicators(companyTypedId);
            // A missing NonFinancialData yields an empty array instead of null, so the
            // code-attachment step always gets a sequence.
            var listIndicatorsList = result.NonFinancialData
                ?.Lists.Select(l => new NonFinancialIndicatorsList
                {
                    FininstId = fininstId,
                    ListName = l
                })
                ??  new NonFinancialIndicatorsList[0];
            return listIndicatorsList
                .UpdateRequestedCodesDistinct(_companiesCache, new[] { companyTypedId });
        }

        public async Task<IEnumerable<NonFinancialIndicatorsRiskFactor>> GetCompanyRiskFactorsAsync(TypedId companyTypedId)
        {
            var (fininstId, result) = await GetNonFinancialIndicators(companyTypedId);
            var listIndicatorsList = result.NonFinancialData
                ?.RiskFactors.Select(l => new NonFinancialIndicatorsRiskFactor
                {
                    FininstId = fininstId,
                    RiskFactor = l
                })
                ?? new NonFinancialIndicatorsRiskFactor[0];
            return listIndicatorsList
                .UpdateRequestedCodesDistinct(_companiesCache, new[] { companyTypedId });
        }

        public async Task<IEnumerable<NonFinancialIndicatorsCourtCases>> GetCompanyCourtCasesAsync(TypedId companyTypedId)
        {
            var (fininstId, result) = await GetNonFinancialIndicators(companyTypedId);
            // An inner join on Year: a row appears only for years present in both the defendant
            // and plaintiff lists. If defendant has years A and B and plaintiff only B, one row
            // for B results.
            var listCases = result.NonFinancialData
                ?.Defendant.Join(result.NonFinancialData?.Plaintiff, d => d.Year, p => p.Year, (d, p) => new
                    NonFinancialIndicatorsCourtCases
                    {
                        Year = d.Year, Defendant = d.Value, Plaintiff = p.Value, FininstId = fininstId
                    });
            return (listCases ?? new NonFinancialIndicatorsCourtCases[0])
                .UpdateRequestedCodesDistinct(_companiesCache, new[] { companyTypedId });
        }

        public async Task<IEnumerable<GradeStats>> GetGradeStatsAsync(TypedId companyTypedId)
        {
            var (fininstId, result) = await GetNonFinancialIndicators(companyTypedId);
            // No company id means no data, so an empty set goes straight to UpdateRequestedCodes,
            // the non-Distinct variant.
            if (fininstId == default)
            {
                return new GradeStats[0].UpdateRequestedCodes(_companiesCache, new[] { companyTypedId });
            }

            // Rows are built by position: the i-th Likelihood key is paired with the i-th value of
            // Prior, Posterior and each LikelihoodFactors array. All of them must list grades in
            // the same order and have at least as many entries as Likelihood.
            var gradeColumns = result.Likelihood.Keys.ToList();
            var likelihood = result.Likelihood.Values.ToList();
            var prior = result.Prior.Values.ToList();
            var posterior = result.Posterior.Values.ToList();
            var gradeStats = new List<GradeStats>();
            for (var i = 0; i < gradeColumns.Count; i++)
            {
                gradeStats.Add(new GradeStats
                {
                    FininstId = fininstId,
                    Grade = gradeColumns[i],
                    Likelihood = likelihood[i],
                    Prior = prior[i],
                    Posterior = posterior[i],
                    Strategic = result.LikelihoodFactors.Strategic[i],
                    Systemic = result.LikelihoodFactors.Systemic[i],
                    Monopoly = result.LikelihoodFactors.Monopoly[i],
                    HasContracts = result.LikelihoodFactors.HasContracts[i],
                    ContractsSum = result.LikelihoodFactors.ContractsSum[i],
                    Age = result.LikelihoodFactors.Age[i],
                    DefendantEquity = result.LikelihoodFactors.DefendantEquity[i],
                    PlaintiffEquity = result.LikelihoodFactors.PlaintiffEquity[i],
                });
            }

            return gradeStats
                .UpdateRequestedCodesDistinct(_companiesCache, new[] { companyTypedId });
        }

        public async Task<IEnumerable<NonFinancialFactors>> GetNonFinancialFactorsAsync(TypedId companyTypedId)
        {
            var (fininstId, result) = await GetNonFinancialIndicators(companyTypedId);

            // Without a company id the API was not called and the response is empty, so the
            // index-based filling below would have nothing to read.
            if (fininstId == default)
            {
                return new NonFinancialFactors[0].UpdateRequestedCodes(_companiesCache, new[] { companyTypedId });
            }

            // One row per entry of NonFinancialFactorsFields, named by it, so rows[0] through
            // rows[11] follow that array's order.
            var rows = NonFinancialFactorsFields.Select(f => new NonFinancialFactors { Name = f }).ToList();
            rows[0].Description = result.Indices.ConsolidatedIndicator.Description;
            rows[0].Value = result.Indices.ConsolidatedIndicator.Value;
            rows[1].Description = result.Indices.IndexOfDueDiligence.IndexDesc;
            rows[1].Value = result.Indices.IndexOfDueDiligence.Index;
            rows[2].Description = result.Indices.FailureScore.FailureScoreDesc;
            rows[2].Value = result.Indices.FailureScore.FailureScoreValue;
            rows[3].Description = result.Indices.PaymentIndex.PaymentIndexDesc;
            rows[3].Value = result.Indices.PaymentIndex.PaymentIndexValue;
            // Factor rows get no description, only the factor value converted to string.
            rows[4].Value = result.Factors.DefendantEquity.ToString();
            rows[5].Value = result.Factors.PlaintiffDefendant.ToString();
            rows[6].Value = result.Factors.HasContracts.ToString();
            rows[7].Value = result.Factors.ContractsSumLn.ToString();
            rows[8].Value = result.Factors.Age.ToString();
            rows[9].Value = result.Factors.IsStrategic.ToString();
            rows[10].Value = result.Factors.IsSystemic.ToString();
            rows[11].Value = result.Factors.IsMonopoly.ToString();
            // Every row gets the same FininstId before the requested code is attached.
            return rows.AsEnumerable()
                .ForEach(r => r.FininstId = fininstId)
                .UpdateRequestedCodesDistinct(_companiesCache, new[] { companyTypedId });
        }
    }
}
