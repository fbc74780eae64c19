/*
 * Resolves requested company and instrument identifiers through the companies and fintool caches,
 * then queries the solvency API for counterparties, licences, aggregated ratings, rating scales
 * and aggregation lists. Each result is mapped back onto the codes the caller sent. Most
 * first-generation methods hand MakeDoubleQueryAsync two request builders: one fills cache ids
 * (FininstIds, FintoolIds, or batches converted with ToCounterparty) and one fills raw Codes. The
 * V2 methods first check the scale code and the rating list id against lists held in static
 * fields. Those fields are loaded on first use and shared by every instance. If the cache lookup
 * fails, a V2 method returns the cache's fallback rows without calling the API.
 */
using Autofac;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Models.Solvency;
using ScaleFields = Efir.DataHub.Models.Models.Solvency.ScaleFields;
using ScaleValueFields = Efir.DataHub.Models.Models.Solvency.ScaleValueFields;
using Efir.DataHub.Models.Requests.V2.Rating;
using Efir.DataHub.Models.Requests.V2.Solvency;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
	public class SolvencyProvider : ISolvencyProvider
	{
		private readonly ISolvencyApi _solvencyApi;
		private readonly IRatingComProvider _ratingComProvider;
		private readonly ICompaniesCache _companiesCache;
		private readonly IFinToolCache _fintoolCache;
		private readonly IEfirMapper _mapper;
		/// <summary>
		/// Static, so all SolvencyProvider instances share it; ValidateScaleCodeAsync fills it on
		/// first use and nothing in this class resets it.
		/// </summary>
		private static HashSet<int> _validScaleCodes;
		/// <summary>
		/// Maps aggregation list id to list_name; it is static, filled lazily by
		/// GetRatingListNameAsync and shared across instances like _validScaleCodes.
		/// </summary>
		private static Dictionary<long, string> _validRatingLists;

		public SolvencyProvider(ISolvencyApi solvencyApi, IRatingComProvider ratingComProvider, ICompaniesCache companiesCache, IFinToolCache fintoolCache, IEfirMapper mapper)
		{
			_solvencyApi = solvencyApi;
			_ratingComProvider = ratingComProvider;
			_companiesCache = companiesCache;
			_fintoolCache = fintoolCache;
			_mapper = mapper;
		}

		public async Task<IEnumerable<CounterpartyFieldsEx>> GetCounterpartyAsync(IEnumerable<TypedId> companyCodes, string filter = null)
		{
			// FindCounterparty has already removed unsupported typed codes from the lookup and
			// added placeholder entries for supported codes the cache did not find.
			var (findResult, unsupported, untyped) = FindCounterparty(companyCodes);
			var request = new CounterpartyRequest
			{
				Filter = filter,
			};
			// Both builders set Ids on the shared request template through With; they differ only
			// in how the batch becomes counterparty ids.
			var ratings = await findResult.MakeDoubleQueryAsync(
				batch => _solvencyApi.CounterpartyAsync(request.With(clone => clone.Ids = batch.ToCounterparty())),
				batch => _solvencyApi.CounterpartyAsync(request.With(clone => clone.Ids = batch.ToCounterparty())))
				.ValueOrThrow();
			// Drops from the lookup-status map every key that now also has an entry in the found
			// map, including the placeholders FindCounterparty added, before findResult reaches
			// UpdateRequestedCodes; GetLicensesAsync does not do this step.
			findResult.Item2.Keys.Where(findResult.Item1.ContainsKey).ForEach(v => findResult.Item2.Remove(v));
			// Sorting before GroupBy makes First pick, per source_id, the row with the smallest
			// licinfo_type, then the smallest licinfo_no: rows (source 7, type 2, no 5) and (7, 1,
			// 9) leave only the type 1 row.
			return ratings
				.OrderBy(v => v.licinfo_type)
				.ThenBy(v => v.licinfo_no)
				.GroupBy(org => org.source_id)
				.Select(g => g.First())
				.UpdateRequestedCodes(_companiesCache, companyCodes, findResult)
				.Select(v => v.UpdateUntyped(untyped, unsupported, _companiesCache.CacheType));
		}

		public async Task<IEnumerable<LicenseFieldsEx>> GetLicensesAsync(IEnumerable<TypedId> companyCodes, DateTime? date = null, string filter = null)
		{
			var (findResult, unsupported, untyped) = FindCounterparty(companyCodes);
			var request = new LicensesRequest
			{
				Date = date,
				Filter = filter,
			};
			// The first builder retypes the batch as FININSTID ids before ToCounterparty, while
			// the second converts the batch as it stands.
			var licenses = await findResult.MakeDoubleQueryAsync(
				batch => _solvencyApi.LicensesAsync(request.With(clone => clone.Ids = batch.ToTypedIds("FININSTID").ToCounterparty())),
				batch => _solvencyApi.LicensesAsync(request.With(clone => clone.Ids = batch.ToCounterparty())))
				.ValueOrThrow();
			// One licence survives per (source_id, license_number) pair: the one with the lowest
			// license_type, and among equal types the earliest from_date.
			return licenses
				.OrderBy(license => license.license_type)
				.ThenBy(license => license.from_date)
				.GroupBy(org => (org.source_id, org.license_number))
				.Select(g => g.First())
				.UpdateRequestedCodes(_companiesCache, companyCodes, findResult)
				.Select(v => v.UpdateUntyped(untyped, unsupported, _companiesCache.CacheType));
		}

		/// <summary>
		/// Returns the cache lookup (found items, per-code status), the typed codes the data hub
		/// cannot query, and the ids of codes sent without a type.
		/// </summary>
		private ((IDictionary<TypedId, EmitentsCacheFieldsEx>, IDictionary<TypedId, FindResult>), HashSet<TypedId>, HashSet<string>) FindCounterparty(IEnumerable<TypedId> companyCodes)
		{
			var findResult = _companiesCache.FindItems(companyCodes);

			// Names of the cache's id fields; a code counts as unsupported only if its type is one
			// of these.
			var idFields = _companiesCache.IdFields.Select(v => v.Name).ToHashSetInvariant();
			// Codes whose type is set, not supported by the data hub, and a known cache id field
			// are collected here and removed from the status map so no request carries them.
			var unsupported = findResult.Item2.Keys
				.Where(v => v.Type.Is() && !v.IsDHSupported() && idFields.Contains(v.Type)).ToHashSet();
			if (unsupported.Any())
			{
				unsupported.ForEach(v => findResult.Item2.Remove(v));
			}

			// Codes with no type are gathered as bare id strings and later passed to UpdateUntyped
			// on every returned row.
			var untyped = findResult.Item2.Keys.Where(v => v.Type.IsNone()).GetIds().ToHashSetInvariant();

			// Numeric id fields decide whether a missing code's id is stored as a long or as the
			// raw string.
			var numerics = _companiesCache.IdFields.Where(v => v.IsNumeric).Select(v => v.Name).ToHashSetInvariant();
			// Each supported code the cache did not find gets a placeholder item so it still takes
			// part in the query; the index i counts only these codes, so they receive fininstid
			// -1, -2 and so on in order.
			findResult.Item2.Where(v => v.Value == FindResult.NotFound && v.Key.IsDHSupported()).ForEach((v, i) =>
			{
				var item = new EmitentsCacheFieldsEx { fininstid = -(i + 1) };
				// Writes the id into the property named by the code's type; for a numeric type
				// long.Parse throws FormatException if the id is not an integer.
				item.SetPropertyValue(v.Key.Type, numerics.Contains(v.Key.Type) ? (object)long.Parse(v.Key.Id) : v.Key.Id);
				findResult.Item1.Add(v.Key, item);
			});
			return (findResult, unsupported, untyped);
		}

		/// <summary>
		/// UseFreezing is true only when freezingType is given; otherwise FreezingType is sent as
		/// the enum's default value. The default scaleCode here is 2, unlike the V2 methods.
		/// </summary>
		public async Task<IEnumerable<RatingAggCompanyFieldsEx>> GetRatingAggCompanyAsync(IEnumerable<TypedId> codes, bool useReinsurerRatings, DateTime? date, int scaleCode = 2, FreezingType? freezingType = null)
		{
			var findResult = _companiesCache.FindItems(codes);
			return (await findResult.MakeDoubleQueryAsync(
				batch => _solvencyApi.RatingAggCompanyAsync(new RatingAggCompanyRequest
				{
					FininstIds = batch,
					Date = date,
					ScaleCode = scaleCode,
					UseReinsurerRatings = useReinsurerRatings,
					UseFreezing = freezingType.HasValue,
					FreezingType = freezingType.GetValueOrDefault(),
				}),
				batch => _solvencyApi.RatingAggCompanyAsync(new RatingAggCompanyRequest
				{
					Codes = batch,
					Date = date,
					ScaleCode = scaleCode,
					UseReinsurerRatings = useReinsurerRatings,
					UseFreezing = freezingType.HasValue,
					FreezingType = freezingType.GetValueOrDefault(),
				}))
				.ValueOrThrow()).MapTo<RatingAggCompanyFieldsEx>(_mapper).UpdateRequestedCodes(_companiesCache, codes, findResult);
		}

		/// <summary>
		/// Same as the company variant but resolved through the fintool cache, with
		/// useExpectedRatings passed to both request shapes.
		/// </summary>
		public async Task<IEnumerable<RatingAggSecurityFieldsEx>> GetRatingAggSecurityAsync(IEnumerable<TypedId> codes, bool useReinsurerRatings, DateTime? date, int scaleCode = 2, FreezingType? freezingType = null, bool useExpectedRatings = false)
		{
			var findResult = _fintoolCache.FindItems(codes);
			return (await findResult.MakeDoubleQueryAsync(
				batch => _solvencyApi.RatingAggSecurityAsync(new RatingAggSecurityRequest
				{
					FintoolIds = batch,
					Date = date,
					ScaleCode = scaleCode,
					UseReinsurerRatings = useReinsurerRatings,
					UseFreezing = freezingType.HasValue,
					FreezingType = freezingType.GetValueOrDefault(),
					UseExpectedRatings = useExpectedRatings,
				}),
				batch => _solvencyApi.RatingAggSecurityAsync(new RatingAggSecurityRequest
				{
					Codes = batch,
					Date = date,
					ScaleCode = scaleCode,
					UseReinsurerRatings = useReinsurerRatings,
					UseFreezing = freezingType.HasValue,
					FreezingType = freezingType.GetValueOrDefault(),
					UseExpectedRatings = useExpectedRatings,
				}))
				.ValueOrThrow()).MapTo<RatingAggSecurityFieldsEx>(_mapper).UpdateRequestedCodes(_fintoolCache, codes, findResult);
		}

		/// <summary>
		/// Unlike the two methods above, the rows are not passed through MapTo before
		/// UpdateRequestedCodes.
		/// </summary>
		public async Task<IEnumerable<RatingAggSecurityByRoleFieldsEx>> GetRatingAggSecurityByRoleAsync(IEnumerable<TypedId> codes, bool useReinsurerRatings, DateTime? date, int scaleCode = 2, FreezingType? freezingType = null)
		{
			var findResult = _fintoolCache.FindItems(codes);
			return (await findResult.MakeDoubleQueryAsync(
				batch => _solvencyApi.RatingAggSecurityByRoleAsync(new RatingAggSecurityByRoleRequest
				{
					FintoolIds = batch,
					Date = date,
					ScaleCode = scaleCode,
					UseReinsurerRatings = useReinsurerRatings,
					UseFreezing = freezingType.HasValue,
					FreezingType = freezingType.GetValueOrDefault()
				}),
				batch => _solvencyApi.RatingAggSecurityByRoleAsync(new RatingAggSecurityByRoleRequest
				{
					Codes = batch,
					Date = date,
					ScaleCode = scaleCode,
					UseReinsurerRatings = useReinsurerRatings,
					UseFreezing = freezingType.HasValue,
					FreezingType = freezingType.GetValueOrDefault()
				}))
				.ValueOrThrow()).UpdateRequestedCodes(_fintoolCache, codes, findResult);
		}

		/// <summary>
		/// A null date becomes today's date passed through ToUnspecified, so the API always
		/// receives a date.
		/// </summary>
		public Task<IEnumerable<ScaleFields>> GetRatingScalesAsync(DateTime? date, string filter)
			=> _solvencyApi.RatingScalesAsync(new Efir.DataHub.Models.Requests.V2.Solvency.ListScalesRequest { Date = date ?? DateTime.Today.ToUnspecified(), Filter = filter })
				.ValueOrThrow();

		public Task<IEnumerable<ScaleValueFields>> GetRatingScaleValuesAsync(DateTime? date, string filter)
			=> _solvencyApi.RatingScaleValuesAsync(new ListScaleValuesRequest { Date = date ?? DateTime.Today.ToUnspecified(), Filter = filter })
				.ValueOrThrow();

		/// <summary>
		/// Rating codes are validated before the cache lookup; a null validation result leaves
		/// RatingCodes null. Only cache ids are sent (a single batch builder), and rows pass
		/// through two MapTo steps before codes and rating-code fields are filled.
		/// </summary>
		public async Task<IEnumerable<RatingCompanyByAgenciesParallelFields>> GetCompanyAggRatingsByAgencyAsync(IEnumerable<TypedId> companyTypedIds, DateTime? date, string[] ratingCodes, MinMaxAggregationMethod aggDir)
		{
			var companyRatingCodes = await _ratingComProvider.ValidateRatingCodes(ratingCodes, RatingObjType.Company);
			var findResult = _companiesCache.FindItems(companyTypedIds);
			return await (await findResult.MakeBatchQueryAsync(batch => new CompanyRatingByAgenciesRequest
			{
				FininstIds = batch,
				Date = date,
				RatingCodes = companyRatingCodes?.Select(r => r.code_name),
				AggType = aggDir.ToString(),
			},
			ratings => _solvencyApi.RatingAggCompanyByAgencyAsync(ratings)))
				.ValueOrThrow()
				.MapTo<RatingCompanyByAgenciesFieldsEx>(_mapper)
				.MapTo<RatingCompanyByAgenciesParallelFields>(_mapper)
				.UpdateRequestedCodes(_companiesCache, companyTypedIds, findResult)
				.FillRatingCodeFieldAsync(RatingObjType.Company, _ratingComProvider);
		}

		public async Task<IEnumerable<RatingSecurityByAgenciesParallelFields>> GetSecurityAggRatingsByAgencyAsync(IEnumerable<TypedId> securityTypedIds, DateTime? date, string[] ratingCodes, MinMaxAggregationMethod aggDir, bool useExpectedRatings = false)
		{
			var securityRatingCodes = await _ratingComProvider.ValidateRatingCodes(ratingCodes, RatingObjType.Security);
			var findResult = _fintoolCache.FindItems(securityTypedIds);
			return await (await findResult.MakeBatchQueryAsync(batch => new SecurityRatingByAgenciesRequest
			{
				FintoolIds = batch,
				Date = date,
				RatingCodes = ratingCodes.HasAny() ? securityRatingCodes.Select(r => r.code_name).ToArray() : null,
				AggType = aggDir.ToString(),
				UseExpectedRatings = useExpectedRatings,
			},
			ratings => _solvencyApi.RatingAggSecurityByAgencyAsync(ratings)))
				.ValueOrThrow()
				.MapTo<RatingSecurityByAgenciesParallelFields>(_mapper)
				.UpdateRequestedCodes(_fintoolCache, securityTypedIds, findResult)
				.FillRatingCodeFieldAsync(RatingObjType.Security, _ratingComProvider);
		}

		/// <summary>
		/// The scale code is checked before anything else, so an invalid value throws before the
		/// cache or API is touched. The default scaleCode is 1 here, against 2 in
		/// GetRatingAggCompanyAsync.
		/// </summary>
		public async Task<IEnumerable<RatingAggCompanyFieldsEx>> GetRatingAggCompanyV2Async(IEnumerable<TypedId> companyTypedIds, DateTime? date, int? ratingListId = null, int scaleCode = 1, bool atLeastTwoRA = false, FreezingType? freezingType = null)
		{
			await ValidateScaleCodeAsync(scaleCode);
			// When the lookup fails, the rows the cache built are returned as the whole result and
			// no API call is made.
			if (!_companiesCache.TryFindItems<RatingAggCompanyFieldsEx>(companyTypedIds, out var findResult, out var distinctResult))
			{
				return distinctResult;
			}

			// Only primary ids of found items are sent in one call; the list name is null when
			// ratingListId is null.
			return (await _solvencyApi.RatingAggCompanyV2Async(
				findResult.Item1.GetPrimaryIds(),
				date,
				await GetRatingListNameAsync(ratingListId),
				scaleCode,
				atLeastTwoRA,
				freezingType
			)
			.ValueOrThrow())
			.UpdateRequestedCodesDistinct(_companiesCache, companyTypedIds, findResult);
		}

		/// <summary>
		/// Follows GetRatingAggCompanyV2Async, but uses the fintool cache and forwards
		/// useExpectedRatings.
		/// </summary>
		public async Task<IEnumerable<RatingAggSecurityFieldsEx>> GetRatingAggSecurityV2Async(IEnumerable<TypedId> instrumentTypedIds, DateTime? date, int? ratingListId = null, int scaleCode = 1, bool atLeastTwoRA = false, FreezingType? freezingType = null, bool useExpectedRatings = false)
		{
			await ValidateScaleCodeAsync(scaleCode);
			if (!_fintoolCache.TryFindItems<RatingAggSecurityFieldsEx>(instrumentTypedIds, out var findResult, out var distinctResult))
			{
				return distinctResult;
			}

			return (await _solvencyApi.RatingAggSecurityV2Async(
				findResult.Item1.GetPrimaryIds(),
				date,
				await GetRatingListNameAsync(ratingListId),
				scaleCode,
				atLeastTwoRA,
				freezingType,
				useExpectedRatings)
			.ValueOrThrow())
			.UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, findResult);
		}

		/// <summary>
		/// Follows the other V2 aggregate methods for instruments by role, with no expected-ratings
		/// flag.
		/// </summary>
		public async Task<IEnumerable<RatingAggSecurityByRoleFieldsEx>> GetRatingAggSecurityByRoleV2Async(IEnumerable<TypedId> instrumentTypedIds, DateTime? date, int? ratingListId = null, int scaleCode = 1, bool atLeastTwoRA = false, FreezingType? freezingType = null)
		{
			await ValidateScaleCodeAsync(scaleCode);
			if (!_fintoolCache.TryFindItems<RatingAggSecurityByRoleFieldsEx>(instrumentTypedIds, out var findResult, out var distinctResult))
			{
				return distinctResult;
			}

			return (await _solvencyApi.RatingAggSecurityByRoleV2Async(
				findResult.Item1.GetPrimaryIds(),
				date,
				await GetRatingListNameAsync(ratingListId),
				scaleCode,
				atLeastTwoRA,
				freezingType
			)
			.ValueOrThrow())
			.UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, findResult);
		}

		/// <summary>
		/// AggType is sent as the upper-cased enum name. The rating list is resolved only when
		/// companyRatingCodes is null: if rating codes are given, ratingListId is neither checked
		/// nor sent.
		/// </summary>
		public async Task<IEnumerable<RatingCompanyByAgenciesParallelFields>> GetCompanyAggRatingsByAgencyV2Async(IEnumerable<TypedId> companyTypedIds, DateTime? date, MinMaxAggregationMethod aggType, string[] ratingCodes, int? ratingListId = null, int scaleCode = 1, FreezingType? freezingType = null)
		{
			await ValidateScaleCodeAsync(scaleCode);
			var companyRatingCodes = await _ratingComProvider.ValidateRatingCodes(ratingCodes, RatingObjType.Company);
			if (!_companiesCache.TryFindItems<RatingCompanyByAgenciesParallelFields>(companyTypedIds, out var findResult, out var failedResult))
			{
				return failedResult;
			}
			return await (await _solvencyApi.RatingAggCompanyByAgencyV2Async(
						findResult.Item1.GetPrimaryIds(),
						date,
						aggType.ToString().ToUpper(),
						companyRatingCodes?.Select(r => r.code_name),
						companyRatingCodes == null ? await GetRatingListNameAsync(ratingListId) : null,
						scaleCode,
						freezingType)
						.ValueOrThrow())
						.MapTo<RatingCompanyByAgenciesParallelFields>(_mapper)
						.UpdateRequestedCodes(_companiesCache, companyTypedIds, findResult)
						.FillRatingCodeFieldAsync(RatingObjType.Company, _ratingComProvider);
		}

		/// <summary>
		/// Mirrors GetCompanyAggRatingsByAgencyV2Async for instruments: if validated rating codes
		/// exist the list id is ignored, and useExpectedRatings is forwarded.
		/// </summary>
		public async Task<IEnumerable<RatingSecurityByAgenciesParallelFields>> GetSecurityAggRatingsByAgencyV2Async(IEnumerable<TypedId> securityTypedIds, DateTime? date, MinMaxAggregationMethod aggType, string[] ratingCodes, int? ratingListId = null, bool useExpectedRatings = false, int scaleCode = 1, FreezingType? freezingType = null)
		{
			await ValidateScaleCodeAsync(scaleCode);
			var securityRatingCodes = await _ratingComProvider.ValidateRatingCodes(ratingCodes, RatingObjType.Security);
			if (!_fintoolCache.TryFindItems<RatingSecurityByAgenciesParallelFields>(securityTypedIds, out var findResult, out var failedResult))
			{
				return failedResult;
			}
			return await (await _solvencyApi.RatingAggSecurityByAgencyV2Async(
						findResult.Item1.GetPrimaryIds(),
						date,
						aggType.ToString().ToUpper(),
						securityRatingCodes?.Select(r => r.code_name),
						securityRatingCodes == null ? await GetRatingListNameAsync(ratingListId) : null,
						useExpectedRatings,
						scaleCode,
						freezingType)
						.ValueOrThrow())
						.MapTo<RatingSecurityByAgenciesParallelFields>(_mapper)
						.UpdateRequestedCodes(_fintoolCache, securityTypedIds, findResult)
						.FillRatingCodeFieldAsync(RatingObjType.Security, _ratingComProvider);
		}

		/// <summary>
		/// Also feeds GetRatingListNameAsync when it first loads _validRatingLists.
		/// </summary>
		public Task<IEnumerable<AggregationList>> GetAggregationListsAsync()
			=> _solvencyApi.AggregationListsAsync().ValueOrThrow();

		/// <summary>
		/// Check RatingComApi.GetScaleRatios .
		/// </summary>
		private async Task ValidateScaleCodeAsync(int scaleCode)
		{
			// The first call loads the ids of all scale ratios; later calls reuse that set for the
			// process lifetime.
			if (_validScaleCodes is null)
			{
				_validScaleCodes = (await _ratingComProvider.GetScaleRatiosAsync()).Select(v => v.id).ToHashSet();
			}

			// With loaded ids {1, 2}, scaleCode 3 throws an ArgumentException naming scaleCode;
			// the callers default to 1 or 2.
			if (!_validScaleCodes.Contains(scaleCode))
			{
				throw new ArgumentException($"Указан некорректный идентификатор соотношения шкал ({scaleCode}). Допустимые значения см. RatingComApi.GetScaleRatios", nameof(scaleCode));
			}
		}

		/// <summary>
		/// Check SolvencyComApi.GetAggregationLists .
		/// </summary>
		private async Task<string> GetRatingListNameAsync(int? ratingListId)
		{
			// No list id means no list filter; nothing is loaded in that case.
			if (ratingListId == null)
			{
				return null;
			}

			if (_validRatingLists is null)
			{
				// Loaded once from the aggregation lists; ToDictionary throws if two lists share
				// an id.
				_validRatingLists = (await GetAggregationListsAsync()).ToDictionary(v => v.id, v => v.list_name);
			}

			// An id missing from the loaded lists throws an ArgumentException naming ratingListId;
			// the int id is widened to match the long keys.
			if (!_validRatingLists.TryGetValue(ratingListId.Value, out var listName))
			{
				throw new ArgumentException($"Указан некорректный идентификатор списка рейтингов ({ratingListId}). Допустимые значения см. SolvencyComApi.GetAggregationLists", nameof(ratingListId));
			}

			return listName;
		}
	}
}
