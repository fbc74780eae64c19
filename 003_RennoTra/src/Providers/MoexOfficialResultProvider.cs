/*
 * Loads official trading results (daily history rows) from the exchange API for requested
 * instruments, boards and dates. Instrument codes are first resolved through the index, futures
 * and fintool caches and the classification service into CodePeriod values, which pair an exchange
 * code with the dates it was valid. Board codes are resolved to a single engine and market, and
 * from these GetHistoryRequests builds and merges the history requests. The rows that come back
 * are filtered by trading session, using a correction that depends on trade date and market. The
 * class also has a blocking validation entry point for calls and a current-snapshot query through
 * the archive API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.SystemEx;
using RennoTra.Caches;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Models.Indicator;
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Requests.V2.Archive;
using Efir.DataHub.Models.Requests.V2.Indicator;
using Efir.DataHub.Models.Requests.V2.Moex;
using RennoTra.Configuration;
using RennoTra.Log;
using Newtonsoft.Json;
using BridaZo.Common;
using HistoryRequest = Efir.DataHub.Models.Requests.V2.Moex.HistoryRequest;
using Microsoft.Extensions.Configuration;

namespace RennoTra.Providers
{
	public partial class MoexOfficialResultProvider : IMoexOfficialResultProvider
	{
		private readonly IMoexProvider _moexProvider;
		private readonly IWorkingDaysProvider _workingDaysProvider;
		private readonly IMoexApi _moexApi;
		private readonly IAddInLogger _logger;
		private readonly IFinToolCache _fintoolCache;
		private readonly IInfoApi _infoApi;
		private readonly IIndexesCache _indexesCache;
		private readonly IFuturesCache _futuresCache;
		private readonly IArchiveApi _archiveApi;
		/// <summary>
		/// Upper bound on the length of each comma-delimited id or code list placed in a
		/// classification filter; longer lists are split into several requests.
		/// </summary>
		private const int FILTER_MAX_CHARACTERS = 10_000;
		/// <summary>
		/// Classification id_code that every classification filter in GetSecIdsAsync is restricted
		/// to.
		/// </summary>
		private const int MB_CLASS_CODE = 82;
		/// <summary>
		/// Boundaries used by CorrectSession: rows before DATE_ZERO_TOTALS are treated as Evening,
		/// and rows from it through DATE_ONE_TOTALS inclusive are treated as All.
		/// </summary>
		public static readonly DateTime DATE_ZERO_TOTALS = new DateTime(2020, 06, 11);
		public static readonly DateTime DATE_ONE_TOTALS = new DateTime(2020, 06, 19);
		/// <summary>
		/// Minimal ICacheItem that carries only a primary id; its description and primary name are
		/// always null.
		/// </summary>
		private class FakeCacheItem : ICacheItem
		{
			public long Id { get; set; }
			public string GetDescription()
			{
				return null;
			}

			public long GetPrimaryId()
			{
				return Id;
			}
			public string GetPrimaryName()
			{
				return null;
			}
		}

		public MoexOfficialResultProvider(IMoexProvider moexProvider, IWorkingDaysProvider workingDaysProvider,
										  IMoexApi moexApi, IAddInLogger logger, IFinToolCache fintoolCache,
										  IInfoApi infoApi, IIndexesCache indexesCache,
										  IFuturesCache futuresCache, IArchiveApi archiveApi)
		{
			_moexProvider = moexProvider;
			_workingDaysProvider = workingDaysProvider;
			_moexApi = moexApi;
			_logger = logger;
			_fintoolCache = fintoolCache;
			_infoApi = infoApi;
			_indexesCache = indexesCache;
			_futuresCache = futuresCache;
			_archiveApi = archiveApi;
		}

		#region Исторические данные

		/// <summary>
		/// dateTo defaults to today and dateFrom to the day before dateTo, so with dateTo = 10th
		/// and no dateFrom the window is 9th..10th.
		/// </summary>
		public async Task<IEnumerable<HistoryBaseFields>> GetMoexTradeHistoryAsync(string engine, string market,
			string[] boards = null, DateTime? dateFrom = null, DateTime? dateTo = null,
			SessionType tradingSession = SessionType.Main)
		{
			return await GetMoexHistoryAsync(engine, market, boards, dateFrom ?? (dateTo ?? DateExtensions.ToUnspecified(DateTime.Today)).AddDays(-1), dateTo ?? DateExtensions.ToUnspecified(DateTime.Today), tradingSession: tradingSession);
		}

		/// <summary>
		/// Only supplied dates are clamped: dateFrom is raised to 1998-01-01 and dateTo is lowered
		/// to the last trading day. A null dateTo later defaults to today without that clamp.
		/// </summary>
		public async Task<IEnumerable<HistoryBaseFields>> GetMoexHistoryAsync(string engine, string market,
			string[] boards = null, DateTime? dateFrom = null, DateTime? dateTo = null,
			IEnumerable<TypedId> codes = null, SessionType tradingSession = SessionType.Main)
		{
			DateTime startDate = new DateTime(1998, 01, 01);
			DateTime endDate = await _moexProvider.GetLastTradingDayAsync();
			if (dateFrom.HasValue && dateFrom.Value < startDate)
				dateFrom = startDate;
			if (dateTo.HasValue && dateTo.Value > endDate)
				dateTo = endDate;
			// Codes are resolved into exchange codes with validity periods; null codes give null
			// periods, so the request is not restricted by instrument.
			IEnumerable<CodePeriod> codePeriods = await GetSecIdsAsync(codes, dateFrom ?? new DateTime(1998, 01, 01), dateTo ?? DateExtensions.ToUnspecified(DateTime.Today));
			HistoryRequest[] requests = _moexApi.HistoryRequest(engine, market, boards, dateFrom ?? new DateTime(1998, 01, 01), dateTo ?? DateExtensions.ToUnspecified(DateTime.Today), codePeriods, codes?.NoNulls()?.ToArray(), tradingSession);
			IEnumerable<HistoryBaseFields> rows;
			// The test configuration switches to the test endpoint, which takes no trading session
			// argument; its rows are materialised into a list.
			if (CurrentAddin.Configuration.IsMoexTest)
				rows = (await _moexApi.HistoryFullTestAsync(requests, existingId => {
				// The callback receives id pairs from the API and adds entries whose second item
				// is negative to the requested codes as new TypedIds, then deduplicates; null
				// codes or null input pass the codes through unchanged.
				if (codes == null || existingId == null)
					return codes;
				IList<TypedId> codes1 = codes.ToList();
				codes1.AddRange(existingId.Where(v => v.Item2.Value < 0).Select(v => new TypedId(v.Item2.Value)));
				return codes1.Distinct();
				}).ValueOrThrow()).ToList();
			else
				rows = await _moexApi.HistoryFullAsync(requests, existingId => {
				if (codes == null || existingId == null)
					return codes;
				IList<TypedId> codes1 = codes.ToList();
				codes1.AddRange(existingId.Where(v => v.Item2.Value < 0).Select(v => new TypedId(v.Item2.Value)));
				return codes1.Distinct();
				}, tradingSession).ValueOrThrow();

			// A null result is returned as null rather than as an empty sequence.
			if (rows == null)
				return null;

			return ParseSessions(rows, tradingSession);
		}
		/// <summary>
		/// Main and All keep only rows whose tradingsession equals the date- and market-corrected
		/// session from CorrectSession; any other SessionType returns the rows unfiltered.
		/// </summary>
		private static IEnumerable<HistoryBaseFields> ParseSessions(IEnumerable<HistoryBaseFields> rows, SessionType session)
		{
			switch (session)
			{
				case SessionType.Main:
					return rows.Where(r => r.tradingsession == (int)CorrectSession(r, TradingSession.Main));
				case SessionType.All:
					return rows.Where(r => r.tradingsession == (int)CorrectSession(r, TradingSession.All));
				default:
					return rows;
			}
		}
		#endregion

		#region Проверка параметров и формирование таблиц

		/// <summary>
		/// A missing dateTo turns the query into a single day at dateFrom.
		/// </summary>
		public async Task<IEnumerable<HistoryBaseFields>> GetMoexOfficialResultByIdsAsync(TypedId[] ids, string[] board_Ids, DateTime dateFrom, DateTime? dateTo = null, TradingSession session = TradingSession.Main)
		{
			BoardsData boardsData = await GetBoardsAsync(board_Ids);
			IEnumerable<CodePeriod> codePeriods = await GetSecIdsAsync(ids, dateFrom, dateTo ?? dateFrom);
			HistoryRequest[] requests = GetHistoryRequests(boardsData, dateFrom, dateTo ?? dateFrom, codePeriods).ToArray();
			IEnumerable<HistoryBaseFields> rows = await _moexApi.HistoryFullAsync(requests, session);
			return rows;
		}
		/// <summary>
		/// Gives the error text when the new-version result reports an error, and otherwise the
		/// data table.
		/// </summary>
		public async Task<object[,]> GetDataAsync(MoexOfficialResultRequest request)
		{
			NewVersionResult result = await GetDataAsync_NewAsync(request);
			return result.IsError ? result.ErrorText : result.Data;
		}

		/// <summary>
		/// Order matters here: codes are resolved first (failing if none match), then boards
		/// (failing on a board error), and only then are engine, market, DateTo and SecId written
		/// back. Any exception after parsing becomes a generic error on the request instead of
		/// propagating.
		/// </summary>
		private async Task<(bool, MoexOfficialResultRequest)> TryCreateRequestAsync(CallInfo call)
		{
			#region Определение ids инструментов
			if (!BaseParamsParser.TryCreateRequest(call, out MoexOfficialResultRequest request, false, false))
				return (false, request);
			TypedId[] ids = request.SecId?.Split(',').ToTypedIds();
			DateTime dateFrom = request.DateFrom;
			DateTime? dateTo = request.DateTo;
			#endregion

			try
			{
				#region Проверка указания площадки и типа рынка
				IEnumerable<CodePeriod> codePeriods = await GetSecIdsAsync(ids, dateFrom, dateTo ?? dateFrom);
				if (codePeriods.HasNothing())
				{
					request.SetGenericError("Ошибка в аргументе SecIds (код инструмента на Мосбирже). Не удалось найти ни одного инструмента по заданным значениям");
					return (false, request);
				}

				string[] boardDescriptions = request.BoardId.Split(",");
				BoardsData boardResult = await GetBoardsAsync(boardDescriptions);
				if (boardResult.Error.Is())
				{
					request.SetGenericError(boardResult.Error);
					return (false, request);
				}
				request.DateTo = request.DateTo ?? request.DateFrom;
				request.Engine = boardResult.Engine;
				request.Market = boardResult.Market;
				var cs = codePeriods.Select(id => id.code);
				// SecId is replaced by the resolved exchange codes, so later stages query those
				// codes and not the user's input.
				request.SecId = cs.Join(",");
				// The history model type for this engine and market is taken from a sample
				// request, and its exact property names become the valid field list.
				var modelType = SupportedMoexMarkets.GetHistoryModelType(GetHistoryRequest(request.Engine, request.Market, request.DateFrom, request.DateTo, boardResult.Boards, cs));
				string[] existingProps = modelType?.GetExactPropertyNames();
				#endregion

				#region Валидация полей

				if (request.Fields != null)
				{
					// Unknown fields only add a warning, not an error. The message uses singular
					// or plural word endings depending on whether exactly one field is missing.
					IEnumerable<string> missedFields = request.Fields.NotIn(existingProps);
					bool singular = missedFields.Count() == 1;

					if (missedFields.Any())
						request.Warnings.Add(BaseParamsParser.GenericMessage("Пол" + (singular ? "е" : "я") +
																			 " '" + string.Join(", ", missedFields) + "' отсутству" +
																			 (singular ? "е" : "ю") + "т в официальных итогах МБ по рынку '" + request.Engine + "'/'" + request.Market + "'"));
				}
				#endregion

				return (true, request);
			}
			catch (Exception ex)
			{
				request.SetGenericError(ex.FullMessage());
				return (false, request);
			}
		}
		/// <summary>
		/// Blocks on the async version; running it on the thread pool keeps its continuations off
		/// the caller's synchronization context.
		/// </summary>
		public bool TryCreateRequest(CallInfo call, out MoexOfficialResultRequest request)
		{
			(bool success, MoexOfficialResultRequest created) = Task.Run(async () => await TryCreateRequestAsync(call)).Result;
			request = created;
			return success;
		}

		/// <summary>
		/// Null history stays null; otherwise rows are kept when their session equals the corrected
		/// session.
		/// </summary>
		public static IEnumerable<HistoryBaseFields> GetBySession(IEnumerable<HistoryBaseFields> history, TradingSession session)
		{
			if (history == null)
				return null;

			return history.Where(row => row.tradingsession == (int)CorrectSession(row, session));
		}
		#endregion

		#region Получение кодов

		/// <summary>
		/// Lookup cascades through the caches: codes go to the index cache first, its misses go to
		/// the futures cache, and those misses go to the fintool cache. Whatever the fintool cache
		/// still misses is logged as not found.
		/// </summary>
		private async Task<IEnumerable<CodePeriod>> GetSecIdsAsync(IEnumerable<TypedId> ids, DateTime dateFrom, DateTime dateTo)
		{
			TypedId[] codes = ids?.Distinct().ToArray();
			if (codes == null)
				return null;

			ILookup<string, CodePeriod> classification;

			(IDictionary<TypedId, IndexesFieldsEx>, IDictionary<TypedId, FindResult>) indexes = _indexesCache.FindItems(codes);
			(IDictionary<TypedId, FuturesFieldsEx>, IDictionary<TypedId, FindResult>) futures = _futuresCache.FindItems(indexes.Item2.Keys);
			(IDictionary<TypedId, SelectFintoolCacheFieldsEx>, IDictionary<TypedId, FindResult>) fintools = _fintoolCache.FindItems(futures.Item2.Keys);

			Dictionary<long?, (TypedId, IndexesFieldsEx)> idsIndexes = indexes.Item1.ToPrimaryIdDictionary();
			Dictionary<long?, (TypedId, FuturesFieldsEx)> idsFutures = futures.Item1.ToPrimaryIdDictionary();
			Dictionary<long?, (TypedId, SelectFintoolCacheFieldsEx)> idsFintools = fintools.Item1.ToPrimaryIdDictionary();

			IEnumerable<string> notFoundCodes = fintools.Item2.Keys.Select(v => v.ToString());
			if (notFoundCodes.Any())
				_logger.Warning("Коды не найдены: " + notFoundCodes.Join(", "), nameof(GetSecIdsAsync));

			// Maps exchange code to fintoolid for the indexes and fintools found, using enickname
			// or moex_code and falling back to isincode. Entries without a fintoolid or a code are
			// dropped.
			var nonFuturesFound = indexes.Item1.Values.Select(v => new { fintoolid = v.fintoolid, moex_code = v.enickname ?? v.isincode })
										 .Concat(fintools.Item1.Values.Select(v => new { fintoolid = v.fintoolid, moex_code = v.moex_code ?? v.isincode }))
										 .NoNulls(v => v.fintoolid).Where(v => v.moex_code != null).ToDistinctDictionary(v => v.moex_code, v => v.fintoolid.Value);

			var periodRequest = new CommonClassificationRequest { dateFrom = dateFrom, dateTo = dateTo };

			// First classification query, by fintoolid, batched so that each filter list stays
			// within FILTER_MAX_CHARACTERS.
			IEnumerable<CommonClassificationFields> commonCodes = await AllPagesFetcher.FetchAsync(nonFuturesFound.Values.PrepareInBatch(idsBatch => idsBatch.ToCommaDelimited(FILTER_MAX_CHARACTERS).Select(batch => periodRequest.With(r => r.filter = $"id_code={MB_CLASS_CODE} and fintoolid in ({batch})")).Select(v => v))
																						 .SelectMany(v => v), v => _infoApi.FintoolClassificationAsync(v))
									 .ValueOrThrow<CommonClassificationFields>();

			ILookup<long, CodePeriod> codesByFintoolids = commonCodes.NoNulls(p => p.fintoolid).ToLookup(v => v.fintoolid.Value, v => new CodePeriod(v.code, Find(v.fintoolid), v.from_date, v.up_to_date));
			// Second classification query, by the raw codes as quoted literals, with each embedded
			// quote doubled, e.g. O'X becomes 'O''X'.
			commonCodes = await AllPagesFetcher.FetchAsync(codes.Select(id => "'" + id.Id?.Replace("'", "''") + "'").PrepareInBatch(idsBatch => idsBatch.ToCommaDelimited(FILTER_MAX_CHARACTERS).Select(batch => periodRequest.With(r => r.filter = $"id_code={MB_CLASS_CODE} and code in ({batch})")).Select(v => v)).SelectMany(v => v), v => _infoApi.FintoolClassificationAsync(v)).ValueOrThrow<CommonClassificationFields>();

			if (nonFuturesFound.HasNothing() && commonCodes.HasNothing() && codes.HasAny())
				_logger.Warning("Ошибка в аргументе SecIds (код инструмента на Мосбирже). Не удалось найти инструменты по заданным кодам", nameof(GetSecIdsAsync));

			classification = commonCodes.ToLookup(v => v.code, v => new CodePeriod(v.code, Find(v.fintoolid), v.from_date, v.up_to_date));

			// Precedence for one code: classification rows matched directly by code; then rows for
			// the fintoolid mapped from that code, kept only where the code matches; then rows for
			// the fintool cache's fintoolid, with no code filter. Failing those it falls back to
			// an undated period for a found index, or else for the fintool's moex_code or the raw
			// id. A code with no mapping gives fintoolid 0.
			IEnumerable<CodePeriod> FindFintools(TypedId typedId) {
				if (classification[typedId.Id].HasAny())
					return classification[typedId.Id];
				long emul_fintoolid = nonFuturesFound.GetValueOrDefault(typedId.Id);
				if (codesByFintoolids[emul_fintoolid].HasAny())
					return codesByFintoolids[emul_fintoolid].Where(cp => cp.code == typedId.Id);
				fintools.Item1.TryGetValue(typedId, out SelectFintoolCacheFieldsEx fintool);
				long fulfilled_fintoolid = fintool?.fintoolid ?? emul_fintoolid;

				if (codesByFintoolids[fulfilled_fintoolid].HasAny())
					return codesByFintoolids[fulfilled_fintoolid];

				IndexesFieldsEx ftIndex = indexes.Item1.GetValueOrDefault(typedId);
				if (ftIndex != null)
					return new[] { new CodePeriod(typedId.Id, (typedId, ftIndex), null, null) };
				return new[] { new CodePeriod(fintool?.moex_code ?? typedId.Id, (typedId, fintool), null, null) };
			}
			(TypedId typedId, ICacheItem cacheItem) Find(long? fintoolId)
			{
				if (idsIndexes.TryGetValue(fintoolId, out (TypedId TypedId, IndexesFieldsEx index) foundIndex))
					return (foundIndex.TypedId, foundIndex.index);
				if (idsFutures.TryGetValue(fintoolId, out (TypedId TypedId, FuturesFieldsEx future) foundFuture))
					return (foundFuture.TypedId, foundFuture.future);
				if (idsFintools.TryGetValue(fintoolId, out (TypedId TypedId, SelectFintoolCacheFieldsEx fintool) foundFintool))
					return (foundFintool.TypedId, foundFintool.fintool);
				return (default, null);
			}
			// Each period is stamped with the TypedId it was found for; duplicates across codes
			// are removed.
			var ff = _fintoolCache.FillIdsTypes(_indexesCache.FillIdsTypes(_futuresCache.FillIdsTypes(codes)))
								  .SelectMany(typedId => FindFintools(typedId).Select(r => r.With(c => c.TypedId = typedId)));
			return ff.Distinct().ToArray();
		}

		/// <summary>
		/// With no periods a single request covers all instruments. Periods without dates share one
		/// request over the full window, and each dated period gets its own request over its
		/// intersection with the window. TypedIds that have more than one dated period are tagged
		/// so they are kept apart when requests are merged.
		/// </summary>
		internal static IEnumerable<HistoryRequest> GetHistoryRequests(BoardsData boardsData, DateTime dateFrom, DateTime? dateTo, IEnumerable<CodePeriod> codePeriods)
		{
			IEnumerable<HistoryRequestEx> BuildRequests()
			{
				if (codePeriods.HasNothing())
				{
					yield return GetHistoryRequest(boardsData.Engine, boardsData.Market, dateFrom, dateTo, boardsData.Boards, null);
					yield break;
				}

				IEnumerable<string> unlimitedCodes = codePeriods.Where(c => c.DateFrom == null && c.DateTo == null).Select(c => c.code);
				if (unlimitedCodes.Any())
					yield return GetHistoryRequest(boardsData.Engine, boardsData.Market, dateFrom, dateTo, boardsData.Boards, unlimitedCodes);

				IEnumerable<CodePeriod> limitedPeriods = codePeriods.Where(c => c.DateFrom != null || c.DateTo != null);
				HashSet<TypedId> splitted = limitedPeriods.GroupBy(v => v.TypedId).Where(v => v.Count() > 1).Select(v => v.Key).ToHashSet();
				foreach (CodePeriod period in limitedPeriods)
				{
					CodePeriod intersection = period.Intersect(dateFrom, dateTo);
					TypedId? splitId = null;
					if (splitted.Contains(intersection.TypedId))
						splitId = intersection.TypedId;
					yield return GetHistoryRequest(boardsData.Engine, boardsData.Market, intersection.DateFrom, intersection.DateTo, boardsData.Boards, new[] { period.code }, splitId);
				}
			}

			// Requests with the same engine, market, boards and dates collapse into one, with
			// their instruments concatenated and a page size of 1000.
			IEnumerable<HistoryRequest> MergeRequests(IEnumerable<HistoryRequestEx> requestsList)
			{
				return requestsList.GroupBy(r => (engine: r.engine, market: r.market, boards: r.boardid?.Join(","), dateFrom: r.dateFrom, dateTo: r.dateTo))
								   .Select(g => new HistoryRequest
								   {
									   dateFrom = g.Key.dateFrom,
									   dateTo = g.Key.dateTo,
									   boardid = g.Key.boards?.Split(','),
									   engine = g.Key.engine,
									   market = g.Key.market,
									   instruments = g.NoNulls(i => i.instruments).SelectMany(r => r.instruments).ToArray(),
									   pageSize = 1000
								   });
			}

			HistoryRequestEx[] requests = BuildRequests().ToArray();
			IEnumerable<HistoryRequest> commonRequests = MergeRequests(requests.Where(v => v.TypedId == null));

			// Tagged requests are placed first-fit into buckets that never hold two requests for
			// the same TypedId, e.g. A1,A2,B1 gives buckets [A1,B1] and [A2]. Each bucket is
			// merged separately, so the periods of one TypedId never share a request even when
			// their dates coincide.
			var inverseGrouped = new List<List<HistoryRequestEx>> { new List<HistoryRequestEx>() };
			requests.NoNulls(r => r.TypedId).ForEach(r =>
			{
				bool added = false;
				for (int i = 0; i < inverseGrouped.Count; i++)
				{
					if (!inverseGrouped[i].Any(v => v.TypedId.Value == r.TypedId.Value))
					{
						inverseGrouped[i].Add(r);
						added = true;
						break;
					}
				}
				if (!added)
					inverseGrouped.Add(new List<HistoryRequestEx> { r });
			});

			return commonRequests.Concat(inverseGrouped.SelectMany(group => MergeRequests(group)));
		}

		/// <summary>
		/// All matched boards must belong to one engine and one market. The returned BoardsData
		/// holds the requested or expanded board ids, not only the ones that matched.
		/// </summary>
		private async Task<BoardsData> GetBoardsAsync(IEnumerable<string> boardCodes)
		{
			IEnumerable<Engine> engines = await _moexProvider.EnginesAsync();
			if (engines == null)
				return BoardsData.FromError("Не удалось получить список торговых площадок Московской Биржи");

			IEnumerable<string> boardIds = GetBoardIds(boardCodes, engines);
			var results = GetBoards(engines).Where(v => boardIds.ContainsInvariant(v.Item3.BoardId)).ToList();
			if (!results.Any())
				return BoardsData.FromError("Не удалось найти указанные площадки");

			IEnumerable<string> engineNames = results.Select(b => b.Item1.Name).Distinct();
			IEnumerable<string> marketNames = results.Select(b => b.Item2.Name).Distinct();

			if (engineNames.Count() > 1 || marketNames.Count() > 1)
				return BoardsData.FromError("Все площадки должны принадлежать одному рынку и подсистеме");

			return new BoardsData(engineNames.First(), marketNames.First(), boardIds);
		}

		/// <summary>
		/// Flattens engines into engine, market and board triples, skipping board groups whose
		/// Boards is null.
		/// </summary>
		private static IEnumerable<(Engine, Market, Board)> GetBoards(IEnumerable<Engine> engines)
		{
			foreach (Engine engine in engines)
				foreach (Market market in engine.Markets)
					foreach (BoardGroup boardGroups in market.BoardGroups)
					{
						if (boardGroups.Boards == null)
							continue;

						foreach (Board board in boardGroups.Boards)
							yield return (engine, market, board);
					}
		}

		/// <summary>
		/// Adds the split-tag TypedId used by GetHistoryRequests; it stays null for requests that
		/// may be merged freely.
		/// </summary>
		private class HistoryRequestEx : HistoryRequest
		{
			public TypedId? TypedId { get; set; }
		}
		/// <summary>
		/// Dates are cut to the day and marked UTC; a null date leaves the request's default. The
		/// page size here is 100, while merged requests use 1000.
		/// </summary>
		private static HistoryRequestEx GetHistoryRequest(string engine, string market, DateTime? dateFrom, DateTime? dateTo, IEnumerable<string> boardId, IEnumerable<string> instruments, TypedId? typedId = null)
		{
			var request = new HistoryRequestEx
			{
				engine = engine,
				market = market,
				boardid = boardId?.ToArray(),
				instruments = instruments?.ToArray(),
				pageSize = 100,
				TypedId = typedId
			};
			if (dateFrom != null)
				request.dateFrom = DateTime.SpecifyKind(dateFrom.Value.Date, DateTimeKind.Utc);
			if (dateTo != null)
				request.dateTo = DateTime.SpecifyKind(dateTo.Value.Date, DateTimeKind.Utc);
			return request;
		}

		/// <summary>
		/// A single value is first treated as a board-group name; if groups with that name exist in
		/// any engine, all of their board ids replace it. Several values, or an unknown name, are
		/// returned unchanged.
		/// </summary>
		private static IEnumerable<string> GetBoardIds(IEnumerable<string> boardIds, IEnumerable<Engine> engines)
		{
			if (boardIds.Count() != 1)
				return boardIds;

			IList<string> foundBoardIds = engines.SelectMany(e => e.Markets.SelectMany(m => m.BoardGroups.Where(g => g.Name == boardIds.First()).SelectMany(g => g.Boards.Select(b => b.BoardId)))).ToList();

			if (!foundBoardIds.Any())
				return boardIds;

			return foundBoardIds;
		}

		/// <summary>
		/// Only Main is corrected. Example: a row dated 2020-06-01 maps to Evening, and one dated
		/// 2020-06-15 maps to All. Later rows map to Main for otc/ndm and stock/index, to Evening
		/// for any non-stock engine, and stay Main for other stock markets.
		/// </summary>
		public static TradingSession CorrectSession(HistoryBaseFields row, TradingSession session)
		{
			if (session == TradingSession.Main)
			{
				if (row.tradedate < DATE_ZERO_TOTALS)
					return TradingSession.Evening;
				if (row.tradedate >= DATE_ZERO_TOTALS && row.tradedate <= DATE_ONE_TOTALS)
					return TradingSession.All;
				if (IsOtcNdm(row) || IsStockIndex(row))
					return TradingSession.Main;
				if (!row.engine.EqualsInvariant("stock"))
				{
					return TradingSession.Evening;
				}
			}
			return session;
		}

		private static bool IsOtcNdm(HistoryBaseFields row)
		{
			return row.engine.EqualsInvariant("otc") && row.market.EqualsInvariant("ndm");
		}

		private static bool IsStockIndex(HistoryBaseFields row)
		{
			return row.engine.EqualsInvariant("stock") && row.market.EqualsInvariant("index");
		}

		/// <summary>
		/// Hash of the upper-cased code widened to long, so codes that differ only in case give the
		/// same id.
		/// </summary>
		internal static long GetFakeId(string code)
		{
			return code.ToUpper().GetHashCode();
		}
		#endregion

		#region NEW GetMoexCurrentSnapshot

		/// <summary>
		/// Codes are resolved through the fintool cache only, and nothing is queried when none are
		/// found. The snapshot is fetched by primary id, ordered by board and mapped back to the
		/// requested codes.
		/// </summary>
		public async Task<IEnumerable<HistoryOfficialFullFieldsEx>> GetMoexCurrentSnapshotAsync(string engine, string market, TypedId[] instrumentCodes, string[] boardIds = null)
		{
			(IDictionary<TypedId, SelectFintoolCacheFieldsEx>, IDictionary<TypedId, FindResult>) findResult = _fintoolCache.FindItems(instrumentCodes);
			long[] primaryIds = findResult.Item1.GetPrimaryIds().ToArray();

			async Task<IEnumerable<HistoryOfficialFullFieldsEx>> GetHistoryMoexCurrentSnapshot(long[] ids, string[] codes)
			{
				if (findResult.Item1.HasNothing())
					return Enumerable.Empty<HistoryOfficialFullFieldsEx>();

				return await _archiveApi.MoexCurrentSnapshotAsync(engine, market, boardIds, ids, codes).ValueOrThrow();
			}

			return (await GetHistoryMoexCurrentSnapshot(primaryIds, null)).OrderBy(v => v.boardid).UpdateRequestedCodesDistinct(_fintoolCache, instrumentCodes, findResult);
		}
		#endregion
	}
}
