/*
 * Wraps the data hub's "Archive" endpoints. Single-request methods post through AddToCache with
 * the endpoint name, DefaultToken, the request, a Client.Post delegate and the method name.
 * Multi-instrument methods split their inputs into batches and use AllPagesFetcher to collect
 * every page of every batch. Each result is checked with Fail and returned unchanged on failure.
 * On success, values from the request are written into the rows, and history rows are
 * de-duplicated and sorted. Two methods throw ArgumentException when neither id list is given;
 * other errors come back inside the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Requests;
using Efir.DataHub.Models.Requests.V2.Archive;
using RennoTra.Models;

namespace DataHubAdapter.GenericAdapters
{
	public class ArchiveApi : BaseAdapter, IArchiveApi
	{
		internal override string Controller => "Archive";

		public ArchiveApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation) : base(adapter, cache, cancellation)
		{
		}


		[Cacheable]
		[CacheRequestAll("fields")]
		public Task<IQueryResult<IEnumerable<BondYieldsFieldsEx>>> BondYieldsAsync(BondYieldsRequest request)
		{
			// Posts to the BondYields endpoint through AddToCache and returns the result without
			// any post-processing.
			return AddToCache("BondYields"
				, DefaultToken
				, request
				, Client.Post<IEnumerable<BondYieldsFieldsEx>>
				, nameof(BondYieldsAsync));
		}

		[Cacheable]
		public async Task<IQueryResult<CurrencyRateResponseEx>> CurrencyRateAsync(CurrencyRateRequest request)
		{
			// A missing currency produces a failed result, and no request is sent.
			if (request.from == null || request.to == null)
				return new QueryResult<CurrencyRateResponseEx>(new Exception("Одна из валют имеет значение null"));

			// When the same currency is on both sides, the answer is built locally with rate 1.0
			// and the request's date, and the service is not called.
			if (request.from.EqualsInvariant(request.to))
				return new QueryResult<CurrencyRateResponseEx>(new CurrencyRateResponseEx { Rate = 1.0M, from = request.from, to = request.to, date = request.date });

			var resultOrFail = await AddToCache("CurrencyRate"
					, DefaultToken
					, request
					, Client.Post<CurrencyRateResponseEx>
					, nameof(CurrencyRateAsync))
				;

			if (resultOrFail.Fail)
				return resultOrFail;

			// The request's from, to and date are written onto a shallow clone, so the object
			// returned by AddToCache is left unchanged.
			var clone = resultOrFail.Value?.CreateShallowClone();

			if (clone != null)
			{
				clone.from = request.from;
				clone.to = request.to;
				clone.date = request.date;
			}

			// A null value gives a null clone, and that null is passed on as the result value.
			return QueryResult.FromResult<CurrencyRateResponseEx>(clone, resultOrFail);
		}


		[Cacheable]
		[CacheRequestAll("fields")]
		[CacheExcludeFromKey(nameof(EndOfDayRequestEx.Code), nameof(EndOfDayRequestEx.Error))]
		public async Task<IQueryResult<IEnumerable<EndOfDayFieldsEx>>> EndOfDayAsync(EndOfDayRequestEx request)
		{
			// A request that already carries an Error skips the service. It returns one IsEmpty
			// row holding the requested code, type, trade site and the error text.
			if (request.Error.Is())
			{
				return QueryResult.FromResult((IEnumerable<EndOfDayFieldsEx>)new[]
				{
					new EndOfDayFieldsEx{RequestedCode = request.Code.Id, RequestedType = request.Code.Type, RequestedCodeError = request.Error, RequestedTradeSite = request.tradeSite, IsEmpty = true}
				}, null);
			}

			var resultOrFail = await AddToCache("EndOfDay"
					, DefaultToken
					, request
					, Client.Post<IEnumerable<EndOfDayFieldsEx>>
					, nameof(EndOfDayAsync))
				;

			if (resultOrFail.Fail)
				return resultOrFail;

			// An empty answer is replaced by a single IsEmpty row, so the caller still gets a row
			// for the requested code. Unlike the error branch, RequestedCodeError is left unset
			// here.
			if (resultOrFail.Value.HasNothing())
			{
				return QueryResult.FromResult((IEnumerable<EndOfDayFieldsEx>)new[]
				{
					new EndOfDayFieldsEx
					{
						RequestedCode	= request.Code.Id
						, RequestedType = request.Code.Type
						, RequestedTradeSite = request.tradeSite
						, IsEmpty = true
					}
				}, resultOrFail);
			}

			// Select is lazy, so the requested code, type and trade site are stamped onto each row
			// only when the result is enumerated.
			return QueryResult.FromResult(resultOrFail.Value.Select(v => v.With(clone =>
			{
				clone.RequestedCode = request.Code.Id;
				clone.RequestedType = request.Code.Type;
				clone.RequestedTradeSite = request.tradeSite;
			})), null);
		}

		[Cacheable]
		[CacheRequestAll("fields")]
		public async Task<IQueryResult<IEnumerable<HistoryFullFieldsEx>>> HistoryAsync(HistoryRequestEx request)
		{
			// FetchRequestAsync receives a delegate that sends any request r it produces to the
			// History endpoint through AddToCache.
			var resultOrFail = await request.FetchRequestAsync(r => AddToCache("History"
						, DefaultToken
						, r
						, Client.Post<IEnumerable<HistoryFullFieldsEx>>
						, nameof(HistoryAsync)));

			if (resultOrFail.Fail)
				return resultOrFail;

			// For example, "TIME=D" gives ("TIME", Descending), and a null or empty sort gives
			// TIME ascending.
			var (sortField, sortDirection) = ParseSort(request.sort);

			// Rows that HistoryFullFieldsComparer treats as equal are dropped before the rows are
			// ordered by the parsed field name.
			return QueryResult.FromResult(resultOrFail.Value
					.Distinct(new HistoryFullFieldsComparer<HistoryFullFieldsEx>())
					.AsQueryable()
					.OrderBy(sortField, sortDirection)
					.ForEach(v =>
					{
						// Rows returned with fintoolId 0 take the request's FintoolId. If that is
						// null, they stay 0.
						if (v.fintoolId == 0)
							v.fintoolId = request.FintoolId ?? 0;

						v.RequestedCode = request.Code.Id;
						v.RequestedType = request.Code.Type;
					})
				, resultOrFail);
		}

		[Cacheable]
		[CacheRequestAll("fields")]
		public async Task<IQueryResult<IEnumerable<HistoryOfficialFullFieldsV2>>> HistoryOfficialAsync(HistoryRequestEx request)
		{
			var resultOrFail = await request.FetchRequestAsync(r => AddToCache("HistoryOfficial"
						, DefaultToken
						, r
						, Client.Post<IEnumerable<HistoryOfficialFullFieldsV2>>
						, nameof(HistoryOfficialAsync)));

			if (resultOrFail.Fail)
				return resultOrFail;

			var (sortField, sortDirection) = ParseSort(request.sort);

			// Unlike HistoryAsync, rows are only de-duplicated and sorted; the requested code and
			// fintool id are not written into them.
			return new QueryResult<IEnumerable<HistoryOfficialFullFieldsV2>>
			(resultOrFail.Value
				.Distinct(new HistoryOfficialFullFieldsV2Comparer<HistoryOfficialFullFieldsV2>())
				.AsQueryable()
				.OrderBy(sortField, sortDirection)
				);
		}

		/// <summary>
		/// Property names left out of the default field list of MultiHistoryAsync. They matter only
		/// when the caller passes no fields.
		/// </summary>
		private static readonly HashSet<string> _badFieldsMultiHistory = new[]
		{ "IFRS_LEVEL"
			, "ID_TRADE_SITE"
			, "ASK_YIELD_CHANGE"
			, "BID_YIELD_CHANGE"
			, "ASK_PRICE_CHANGE"
			, "BID_PRICE_CHANGE"
			, "ID_ISS"
			, "SECURITY_TYPE"
			, "ZSPREAD"
			, "FULL_PRICE_PCT"
			, "TOTAL_RETURN"
			, "MAT_DATE_DT"
			, "FACEVALUE_CURRENCY"
		}.ToHashSetInvariant();

		public async Task<IQueryResult<IEnumerable<MultiHistoryGroupEx>>> MultiHistoryAsync(string[] instruments, string step, GroupingType grouping, ListSortDirection timeSortDirection, string[] fields, FilterByTime filterByTime, DateTime dateFrom, DateTime dateTo)
		{
			// The default applies only to null; an empty array is sent as it is.
			fields ??= typeof(MultiHistoryFields).GetProperties().Select(p => p.Name).Where(u => !_badFieldsMultiHistory.Contains(u)).ToArray();

			// One request is built per batch from Prepare100Batch. The sort string is the first
			// letter of the enum name, so Ascending sends "A" and Descending sends "D". Each
			// request is paged by FetchAllPagesUntilEmptyAsync, whose checkEmpty is true when any
			// group in the page has history rows.
			var result = await
				AllPagesFetcher.FetchAsync
				(
					instruments
						.Prepare100Batch(batch => new MultiHistoryRequest
						{
							instruments = batch
							, step = step
							, grouping = (int)grouping
							, sort = timeSortDirection.ToString().Substring(0, 1)
							, fields = fields
							, filterByTime = (int)filterByTime
							, dateFrom = dateFrom
							, dateTo = dateTo
						})
					, (MultiHistoryRequest request) =>
							AllPagesFetcher.FetchAllPagesUntilEmptyAsync<MultiHistoryRequest, MultiHistoryGroupEx>
							(
								request
									, page => Client.Post<IEnumerable<MultiHistoryGroupEx>>("MultiHistory", DefaultToken, page)
								, checkEmpty: g => g.Value.Any(r => r.History.HasAny())
							)
				)
				.ValueOrFail()
			;

			if (result.Fail)
				return result;

			// Groups from different batches or pages with the same IdIss, Id, Name, SecCode and
			// IdTradeSite are merged into one. Their histories are concatenated and reordered by
			// "time" in the requested direction.
			return result != null
				? QueryResult.FromResult(result.Value.GroupBy(mh => (mh.IdIss, mh.Id, mh.Name, mh.SecCode, mh.IdTradeSite), (key, histories) =>
					new MultiHistoryGroupEx
					{
						Id = key.Id
						, IdIss = key.IdIss
						, Name = key.Name
						, SecCode = key.SecCode
						, IdTradeSite = key.IdTradeSite
						, History = histories.SelectMany(h => h.History).AsQueryable().OrderBy("time", timeSortDirection).ToArray()
					}
				), null)
				: null;
		}

		/// <summary>
		/// The sort string is split on '='. The first part is the field and the last part the
		/// direction. A direction starting with "D" in any case means descending; anything else
		/// means ascending.
		/// </summary>
		private static (string field, ListSortDirection direction) ParseSort(string sort)
		{
			var sorts = sort.IsNone() ? new[] { "TIME", "A" } : sort.Split('=');

			var direction = sorts.Last().StartsWith("D", StringComparison.InvariantCultureIgnoreCase) ? ListSortDirection.Descending : ListSortDirection.Ascending;

			return (sorts.First(), direction);
		}

		[Cacheable]
		public async Task<IQueryResult<IEnumerable<CurrencyRateHistoryFieldsEx>>> CurrencyRateHistoryAsync(CurrencyRateHistoryRequest request)
		{
			var resultOrFail = await AddToCache("CurrencyRateHistory"
				, DefaultToken
				, request
				, Client.Post<IEnumerable<CurrencyRateHistoryFieldsEx>>
				, nameof(CurrencyRateHistoryAsync));

			if (resultOrFail.Fail)
				return resultOrFail;

			// Every row is copied before CurFrom and CurTo are set from the request's base and
			// quoted currencies, so the rows received from AddToCache stay unchanged.
			return QueryResult.FromResult(resultOrFail.Value.Select(v =>
			{
				// Перепишем это значение
				var clone = v.CreateShallowClone();
				clone.CurFrom = request.BaseCurrency;
				clone.CurTo = request.QuotedCurrency;
				return clone;
			}), resultOrFail);
		}

		public async Task<IQueryResult<IEnumerable<HistoryOfficialFullFieldsEx>>> MoexCurrentSnapshotAsync(string engine, string market, string[] boardIds = null, long[] fintoolIds = null, string[] instrumentCodes = null)
		{
			// Missing ids are thrown as an exception rather than returned as a failed result.
			if (fintoolIds.HasNothing() && instrumentCodes.HasNothing())
				throw new ArgumentException("Не указан аргумент fintoolIds или instrumentCodes");

			// When fintoolIds is given, instrumentCodes is ignored. Either list is sent in batches
			// of 100, with pages of 1000 rows and every property of HistoryOfficialFullFields as
			// fields. Paging uses FetchAllPages, not the until-empty variant.
			var resultOrFail = await
				AllPagesFetcher.FetchAsync
				(
					fintoolIds.HasAny()
						? fintoolIds.PrepareBatch(100, ids => new MoexCurrentSnapshotRequest
						{
							FintoolIds = ids
							, BoardIds = boardIds
							, Engine = engine
							, Market = market
							, Fields = typeof(HistoryOfficialFullFields).GetPropertyNames()
							, pageSize = 1000
						})
						: instrumentCodes.PrepareBatch(100, batch => new MoexCurrentSnapshotRequest
						{
							Instruments = batch
							, BoardIds = boardIds
							, Engine = engine
							, Market = market
							, Fields = typeof(HistoryOfficialFullFields).GetPropertyNames()
							, pageSize = 1000
						})
					, r => AllPagesFetcher.FetchAllPages<MoexCurrentSnapshotRequest, HistoryOfficialFullFieldsEx>
					(
						r
						, p => Client.Post<IEnumerable<HistoryOfficialFullFieldsEx>>("MoexCurrentSnapshot", DefaultToken, p)
					)
				)
				.ValueOrFail();

			return resultOrFail;
		}

		public async Task<IQueryResult<IEnumerable<EndOfDayOnExchangeFieldsEx>>> EndOfDayOnExchangesAsync(long[] idIss = null, string[] otherIds = null, int[] tradeSites = null, string[] boardIds = null, DateTime? dateFrom = null, DateTime? dateTo = null, string[] fields = null, bool official = false)
		{
			// At least one of the two id lists must be non-empty.
			if (otherIds.HasNothing() && idIss.HasNothing())
				throw new ArgumentException("Не заданы значения idIss или otherIds");

			// With no fields given, all property names of EndOfDayOnExchangeFields are requested.
			// Otherwise, names that are not properties are dropped, matching ignores case, and the
			// caller's spelling is kept. fintoolId and id are appended when absent, so a request
			// for one valid field sends three.
			IEnumerable<string> fixFields()
			{
				var propertyNames = typeof(EndOfDayOnExchangeFields).GetPropertyNames();

				if (fields.HasNothing())
					return propertyNames;

				var fieldNames = fields.Intersect(propertyNames, StringComparer.InvariantCultureIgnoreCase).ToList();

				if (!fieldNames.ContainsInvariant("fintoolId"))
					fieldNames.Add("fintoolId");

				if (!fieldNames.ContainsInvariant("id"))
					fieldNames.Add("id");

				return fieldNames;
			}

			var requestFields = fixFields();

			// Builds a request for either codes or issuer ids. UseDefaultTradeSite is true exactly
			// when no trade sites are given.
			EndOfDayOnExchangesRequest FixRequests(IEnumerable<string> ids, IEnumerable<long> idiss)
			{
				return new EndOfDayOnExchangesRequest
				{
					BoardIds = boardIds,
					Codes = ids,
					IssIds = idiss,
					DateFrom = dateFrom,
					DateTo = dateTo,
					Fields = requestFields,
					Official = official,
					TradeSites = tradeSites,
					UseDefaultTradeSite = tradeSites.HasNothing(),
					pageSize = 1000
				};
			}

			// Codes in otherIds are fetched first, in batches of 20, and a failure here stops the
			// method before any idIss request.
			var resultFintools = await AllPagesFetcher.FetchAsync
				(
					otherIds.PrepareBatch(20, batch => FixRequests(batch, null))
					, request => AllPagesFetcher.FetchAllPagesUntilEmptyAsync(request, page => Client.Post<IEnumerable<EndOfDayOnExchangeFieldsEx>>("EndOfDayOnExchanges", DefaultToken, page))
				)
				.ValueOrFail();

			if (resultFintools.Fail)
				return resultFintools;

			var resultRest = await AllPagesFetcher.FetchAsync
				(
					idIss.PrepareBatch(20, batch => FixRequests(null, batch))
					, request => AllPagesFetcher.FetchAllPagesUntilEmptyAsync(request, page => Client.Post<IEnumerable<EndOfDayOnExchangeFieldsEx>>("EndOfDayOnExchanges", DefaultToken, page))
				)
				.ValueOrFail();

			// The second failure is rebuilt from its exception, so the returned result carries
			// only that exception.
			if (resultRest.Fail)
				return QueryResult.FromException<IEnumerable<EndOfDayOnExchangeFieldsEx>>(resultRest.Exception);

			// Rows for codes come first, followed by rows for issuer ids; no de-duplication is
			// done between the two sets.
			return QueryResult.FromResult(resultFintools.Value.Concat(resultRest.Value), null);
		}
	}
}
