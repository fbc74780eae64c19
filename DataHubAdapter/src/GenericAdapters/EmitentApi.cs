/*
 * Wraps the emitent endpoints of the data hub client as typed async methods. Each one sends a
 * relative path, the inherited DefaultToken and usually a request object through the Client taken
 * from BaseAdapter. Most methods call Client.Get or Client.Post directly. Report,
 * scoring-reference, group and multiplier methods instead pass the client method as a delegate,
 * with the same path, token and request, to the base AddToCache or AddAllToCache helpers. The
 * scoring and trade statistics queries split id or code lists into batches, build one request per
 * batch, run them through AllPagesFetcher and fold the outcome with QueryResult.ValueOrFail.
 */
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Requests.V2.Emitent;
using Efir.DataHub.Models.Models.Emitent;
using System;
using RennoTra.Models;
using System.Linq;

namespace DataHubAdapter.GenericAdapters
{
	public class EmitentApi : BaseAdapter, IEmitentApi
	{
		/// <summary>
		/// Chunk size that only GetScoringAsync and GetScoringExtAsync hand to PrepareBatch;
		/// GetMultipliersTradeStatisticsAsync uses Prepare100Batch instead and does not read this
		/// value.
		/// </summary>
		private const int BatchSize = 20;

		/// <summary>
		/// Overrides the base Controller property with "Emitent"; none of the relative paths passed
		/// below includes that segment.
		/// </summary>
		internal override string Controller { get; } = "Emitent";

		/// <summary>
		/// All dependencies go straight to BaseAdapter; this class adds no fields of its own.
		/// </summary>
		public EmitentApi(IDataHubAdapter client, IMemoryCache cache, ICancellationSource cancellation) : base(client, cache, cancellation)
		{
		}

		public Task<IQueryResult<IEnumerable<EmitentClassificationFields>>> GetClassificationAsync(EmitentClassificationRequest request)
			=> Client.Post<IEnumerable<EmitentClassificationFields>>("Classification", DefaultToken, request);

		public Task<IQueryResult<IEnumerable<CompaniesFields>>> GetCompaniesAsync(CompaniesRequest request)
			=> Client.Post<IEnumerable<CompaniesFields>>("Companies", DefaultToken, request);

		public Task<IQueryResult<IEnumerable<EmitentsFields>>> GetEmitentListAsync(EmitentsRequest request)
			=> Client.Post<IEnumerable<EmitentsFields>>("List", DefaultToken, request);

		public Task<IQueryResult<IEnumerable<EmitentsExtFields>>> GetEmitentListExtAsync(EmitentsExtRequest request)
			=> Client.Post<IEnumerable<EmitentsExtFields>>("ListExt", DefaultToken, request);

		/// <summary>
		/// The path is just the id as text, so fininstid 42 becomes a GET on "42".
		/// </summary>
		public Task<IQueryResult<EmitentsFields>> GetEmitentAsync(long fininstid)
			=> Client.Get<EmitentsFields>(fininstid.ToString(), DefaultToken);

		public Task<IQueryResult<IEnumerable<EmitentShortInfoFieldsEx>>> FindEmitentsAsync(IEnumerable<string> codes)
		{
			// Short-circuits without any client call: when HasNothing reports no codes, an already
			// completed task carrying an empty sequence is returned.
			if (codes.HasNothing())
				return Task.FromResult(QueryResult.FromResult(Enumerable.Empty<EmitentShortInfoFieldsEx>()));

			var request = new FindRequest
			{
				Codes = codes
			};
			// The same "Find" segment is used with POST here for a code list and with GET below
			// for a single id.
			return Client.Post<IEnumerable<EmitentShortInfoFieldsEx>>("Find", DefaultToken, request);
		}

		public Task<IQueryResult<EmitentShortInfoFields>> FindEmitentAsync(long fininstid)
		{
			// Interpolates the id into the path, so fininstid 42 becomes a GET on "Find/42".
			return Client.Get<EmitentShortInfoFields>($"Find/{fininstid}", DefaultToken);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<MsfoReportFieldsEx>>> GetMsfoReportAsync(MsfoReportRequestEx request)
		{
			// The id is taken from the request into the path, so FininstId 123 yields
			// "123/MSFOReport". The request and Client.Post are then given to AddToCache rather
			// than being sent here.
			return AddToCache<MsfoReportRequestEx, MsfoReportFieldsEx>($"{request.FininstId}/MSFOReport", DefaultToken, request, Client.Post<IEnumerable<MsfoReportFieldsEx>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<MsfoReportListFieldsEx>>> GetMsfoReportListAsync(MsfoReportListRequest request)
		{
			// Uses Client.Get, so the delegate given to AddToCache is the GET variant even though
			// a request object is also passed.
			return AddToCache<MsfoReportListRequest, MsfoReportListFieldsEx>($"{request.FininstId}/MSFOReportList", DefaultToken, request, Client.Get<IEnumerable<MsfoReportListFieldsEx>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<RsbuReportFieldsEx>>> GetRsbuReportAsync(RsbuReportRequestEx request)
		{
			return AddToCache<RsbuReportRequestEx, RsbuReportFieldsEx>($"{request.FininstId}/RSBUReport", DefaultToken, request, Client.Post<IEnumerable<RsbuReportFieldsEx>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<RsbuReportListFieldsEx>>> GetRsbuReportListAsync(RsbuReportListRequest request)
		{
			return AddToCache<RsbuReportListRequest, RsbuReportListFieldsEx>($"{request.FininstId}/RSBUReportList", DefaultToken, request, Client.Get<IEnumerable<RsbuReportListFieldsEx>>);
		}

		public async Task<IQueryResult<IEnumerable<ScoringFields>>> GetScoringAsync(ScoringRequest request)
		{
			// FininstIds take priority: when HasAny finds ids, Codes is ignored and only ids are
			// batched. Otherwise Codes is batched. Each batch becomes its own POST to "Scoring",
			// and ValueOrFail turns the awaited fetch result into one result.
			return QueryResult.ValueOrFail<ScoringFields>(await AllPagesFetcher.FetchAsync(
				request.FininstIds.HasAny()
					? request.FininstIds.PrepareBatch(BatchSize, ids => MakeRequest(ids))
					: request.Codes.PrepareBatch(BatchSize, codes => MakeRequest(codes: codes)),
				req => Client.Post<IEnumerable<ScoringFields>>("Scoring", DefaultToken, req)));

			// Builds one batch request: only one of ids or codes is set, the other stays null. All
			// filter fields are copied unchanged from the caller's request, so every batch queries
			// with the same date, model, sector and source.
			ScoringRequest MakeRequest(IEnumerable<long> ids = null, IEnumerable<string> codes = null)
			{
				return new ScoringRequest
				{
					Codes = codes,
					FininstIds = ids,
					ActualOnDate = request.ActualOnDate,
					Model = request.Model,
					NonExpiredOnly = request.NonExpiredOnly,
					Sector = request.Sector,
					Source = request.Source
				};

			}
		}

		public async Task<IQueryResult<IEnumerable<ScoringExtFields>>> GetScoringExtAsync(ScoringExtRequest request)
		{
			// Same batching as GetScoringAsync, with FininstIds preferred over Codes, but each
			// batch is posted to "ScoringExt".
			return QueryResult.ValueOrFail<ScoringExtFields>(await AllPagesFetcher.FetchAsync(
				request.FininstIds.HasAny()
					? request.FininstIds.PrepareBatch(BatchSize, ids => MakeRequest(ids))
					: request.Codes.PrepareBatch(BatchSize, codes => MakeRequest(codes: codes)),
				req => Client.Post<IEnumerable<ScoringExtFields>>("ScoringExt", DefaultToken, req)));

			// Unlike the plain scoring request, no Model is copied, so every batch carries only
			// codes or ids plus the shared date, expiry, sector and source filters.
			ScoringExtRequest MakeRequest(IEnumerable<long> ids = null, IEnumerable<string> codes = null)
			{
				return new ScoringExtRequest
				{
					Codes = codes,
					FininstIds = ids,
					ActualOnDate = request.ActualOnDate,
					NonExpiredOnly = request.NonExpiredOnly,
					Sector = request.Sector,
					Source = request.Source
				};

			}
		}

		/// <summary>
		/// The element type is chosen by the caller within the ScoringExtFieldsFields constraint;
		/// the GET sends no request body.
		/// </summary>
		public Task<IQueryResult<IEnumerable<T>>> ScoringExtFieldsAsync<T>() where T : ScoringExtFieldsFields
		{
			return Client.Get<IEnumerable<T>>("ScoringExtFields", DefaultToken);
		}

		[Cacheable]
		public Task<IQueryResult<PitCoefficientResponse>> PitCoefficientAsync(PitCoefficientRequest request)
		{
			// Goes through AddToCache with a fixed path and a single response object rather than a
			// sequence.
			return AddToCache<PitCoefficientRequest, PitCoefficientResponse>("PitCoefficient", DefaultToken, request, Client.Post<PitCoefficientResponse>);
		}

		public Task<IQueryResult<IEnumerable<KmvEmitentDatesFields>>> KmvEmitentDatesAsync(KmvEmitentDatesRequest request)
		{
			return Client.Post<IEnumerable<KmvEmitentDatesFields>>("KMVEmitentDates", DefaultToken, request);
		}

		/// <summary>
		/// Returns the raw id array from a GET on "KMVEmitents" with no request object.
		/// </summary>
		public Task<IQueryResult<long[]>> KmvEmitentsAsync()
		{
			return Client.Get<long[]>("KMVEmitents", DefaultToken);
		}

		public Task<IQueryResult<IEnumerable<KmvPdFields>>> KmvPdAsync(KmvPdRequest request)
		{
			return Client.Post<IEnumerable<KmvPdFields>>("KMVPD", DefaultToken, request);
		}

		public Task<IQueryResult<IEnumerable<TResponse>>> GetPDMultipliersAsync<TResponse>() where TResponse : PDMultipliersFields
		{
			// Passes null as the request and object as its type argument, so the POST to
			// "PDMultipliers" is made through AddAllToCache with no body data from the caller.
			return AddAllToCache<object, IEnumerable<TResponse>>("PDMultipliers", DefaultToken, null, Client.Post<IEnumerable<TResponse>>);
		}

		public Task<IQueryResult<IEnumerable<ScoringHistoryFields>>> GetScoringHistoryAsync(ScoringHistoryRequest request)
		{
			return Client.Post<IEnumerable<ScoringHistoryFields>>("ScoringHistory", DefaultToken, request);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<ScoringCoeffWeightsFields>>> GetScoringCoeffWeightsAsync(ScoringCoeffWeightsRequest request)
		{
			return AddToCache<ScoringCoeffWeightsRequest, ScoringCoeffWeightsFields>("ScoringCoeffWeights", DefaultToken, request, Client.Post<IEnumerable<ScoringCoeffWeightsFields>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<ScoringStatsFields>>> GetScoringStatsAsync(ScoringStatsRequest request)
		{
			return AddToCache<ScoringStatsRequest, ScoringStatsFields>("ScoringStats", DefaultToken, request, Client.Post<IEnumerable<ScoringStatsFields>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<ScoringScaleFields>>> GetScoringScaleAsync(ScoringScaleRequest request)
		{
			return AddToCache<ScoringScaleRequest, ScoringScaleFields>("ScoringScale", DefaultToken, request, Client.Post<IEnumerable<ScoringScaleFields>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<ScoringExtStatsFields>>> GetScoringStatsExtAsync(ScoringExtStatsRequest request)
		{
			return AddToCache<ScoringExtStatsRequest, ScoringExtStatsFields>("ScoringExtStats", DefaultToken, request, Client.Post<IEnumerable<ScoringExtStatsFields>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<ScoringSectorWeightsFields>>> GetScoringSectorWeightsAsync(ScoringSectorWeightsRequest request)
		{
			return AddToCache<ScoringSectorWeightsRequest, ScoringSectorWeightsFields>("ScoringSectorWeights", DefaultToken, request, Client.Post<IEnumerable<ScoringSectorWeightsFields>>);
		}

		[Cacheable]
		public Task<IQueryResult<ScoringSlopesResponse>> GetScoringSlopesAsync(ScoringSlopesRequest request)
		{
			return AddToCache<ScoringSlopesRequest, ScoringSlopesResponse>("ScoringSlopes", DefaultToken, request, Client.Post<ScoringSlopesResponse>);
		}

		[Cacheable]
		public Task<IQueryResult<ScoringTransformantsResponse>> GetScoringTransformantsAsync(ScoringTransformantsRequest request)
		{
			return AddToCache<ScoringTransformantsRequest, ScoringTransformantsResponse>("ScoringTransformants", DefaultToken, request, Client.Post<ScoringTransformantsResponse>);
		}

		public Task<IQueryResult<IEnumerable<ScoringExtHistoryFields>>> GetScoringExtHistoryAsync(ScoringExtHistoryRequest request)
		{
			// Unlike the methods above, these next calls use AddToCache without the [Cacheable]
			// attribute.
			return AddToCache<ScoringExtHistoryRequest, ScoringExtHistoryFields>("ScoringExtHistory", DefaultToken, request, Client.Post<IEnumerable<ScoringExtHistoryFields>>);
		}

		public Task<IQueryResult<IEnumerable<UniversalCompanyGroupsMembersFields>>> GetCompanyGroupMembersAsync(CompanyGroupMembersRequest request)
		{
			return AddToCache<CompanyGroupMembersRequest, UniversalCompanyGroupsMembersFields>("CompanyGroupsMembers", DefaultToken, request, Client.Post<IEnumerable<UniversalCompanyGroupsMembersFields>>);
		}

		public Task<IQueryResult<IEnumerable<UniversalCompanyGroupsMembersFields>>> GetCompanyGroupsByInclusionsAsync(CompanyGroupsByInclusionsRequest request)
		{
			return AddToCache<CompanyGroupsByInclusionsRequest, UniversalCompanyGroupsMembersFields>("CompanyGroupsByInclusions", DefaultToken, request, Client.Post<IEnumerable<UniversalCompanyGroupsMembersFields>>);
		}

		public Task<IQueryResult<IEnumerable<ProfileFields>>> GetProfileAsync(ProfileRequest request)
		{
			return AddToCache<ProfileRequest, ProfileFields>("Profile", DefaultToken, request, Client.Post<IEnumerable<ProfileFields>>);
		}

		public Task<IQueryResult<IEnumerable<BankruptListFields>>> GetBankruptListAsync(BankruptListRequest request)
		{
			return Client.Post<IEnumerable<BankruptListFields>>("BankruptList", DefaultToken, request);
		}

		public Task<IQueryResult<IEnumerable<MultipliersListFields>>> MultipliersListAsync()
		{
			// This AddAllToCache overload takes only the path, token and GET delegate; no request
			// type or request object is involved.
			return AddAllToCache<IEnumerable<MultipliersListFields>>("MultipliersList", DefaultToken, Client.Get<IEnumerable<MultipliersListFields>>);
		}

		public Task<IQueryResult<IEnumerable<MultipliersFieldsEx>>> GetMultipliersAsync(MultipliersRequest request)
		{
			return AddToCache<MultipliersRequest, MultipliersFieldsEx>("Multipliers", DefaultToken, request, Client.Post<IEnumerable<MultipliersFieldsEx>>);
		}

		public Task<IQueryResult<IEnumerable<MultipliersTradeStatisticsFieldsEx>>> GetMultipliersTradeStatisticsAsync(
			IEnumerable<long> fininstIds, DateTime? startDate, DateTime? endDate)
		{
			// Ids are cut with Prepare100Batch, and each batch request sets pageSize to null.
			// Every batch then runs through FetchAllPages, which posts page requests to
			// "MultipliersTradeStatistics". The fetch task is passed to ValueOrFail without
			// awaiting, unlike the scoring methods.
			return QueryResult.ValueOrFail<MultipliersTradeStatisticsFieldsEx>(AllPagesFetcher.FetchAsync(
				fininstIds.Prepare100Batch(batch => new MultipliersTradeStatisticsRequest
				{
					FininstIds = batch,
					StartDate = startDate,
					EndDate = endDate,
					pageSize = null
				}),
				request => AllPagesFetcher.FetchAllPages(request,
					page => Client.Post<IEnumerable<MultipliersTradeStatisticsFieldsEx>>("MultipliersTradeStatistics", DefaultToken, page))));
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<MsfoBankReportFieldsEx>>> MsfoBankReportAsync(MsfoReportRequestEx request)
		{
			// Uses the same request type as GetMsfoReportAsync but a different path suffix, so
			// FininstId 123 yields "123/MSFOBankReport".
			return AddToCache<MsfoReportRequestEx, MsfoBankReportFieldsEx>($"{request.FininstId}/MSFOBankReport", DefaultToken, request, Client.Post<IEnumerable<MsfoBankReportFieldsEx>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<MsfoBankReportListFieldsEx>>> MsfoBankReportListAsync(MsfoReportListRequest request)
		{
			return AddToCache<MsfoReportListRequest, MsfoBankReportListFieldsEx>($"{request.FininstId}/MSFOBankReportList", DefaultToken, request, Client.Get<IEnumerable<MsfoBankReportListFieldsEx>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<MsfoExtendedReportFieldsEx>>> MsfoExtendedReportAsync(MsfoReportRequestEx request)
		{
			return AddToCache<MsfoReportRequestEx, MsfoExtendedReportFieldsEx>($"{request.FininstId}/MSFOExtendedReport", DefaultToken, request, Client.Post<IEnumerable<MsfoExtendedReportFieldsEx>>);
		}

		[Cacheable]
		public Task<IQueryResult<IEnumerable<MsfoExtendedReportListFieldsEx>>> MsfoExtendedReportListAsync(long fininstId)
		{
			// The id reaches the server only through the path, for example 123 gives
			// "123/MSFOExtendedReportList". The request argument is default, null for the
			// MsfoReportRequestEx type argument.
			return AddToCache<MsfoReportRequestEx, MsfoExtendedReportListFieldsEx>($"{fininstId}/MSFOExtendedReportList", DefaultToken, default, Client.Get<IEnumerable<MsfoExtendedReportListFieldsEx>>);
		}
	}
}
