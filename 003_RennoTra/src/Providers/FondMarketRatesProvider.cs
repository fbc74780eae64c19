/*
 * Retrieves NCC market risk rows from the MOEX API and trims them to either the latest N records
 * or a risk range ending at a given date. Instrument codes are first resolved to fintool ids
 * through the fintool cache. Results are either mapped back to the caller's codes or turned into
 * spreadsheet table rows. TryCreateRequest has to succeed before GetFondMarketRates is called,
 * because it validates the fields, requires Quantity or Range, and fills FintoolId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Common.TableExtensions;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using DataHubAdapter;
using DataHubAdapter.Extensions;
using static System.StringExtensions;
using static System.SystemExtensions;
using static Common.BaseParamsParser;

namespace RennoTra.Providers
{
	/// <summary>
	/// Parameters of one spreadsheet call. TryCreateRequest overwrites FintoolId with the id the
	/// cache resolves for Id.
	/// </summary>
	public class FondMarketRatesRequest : ExcelInvokeParams
	{
		public string Id { get; set; }
		public DateTime Date { get; set; }
		public int Quantity { get; set; }
		public RiskRange Range { get; set; }
		public int Idko { get; set; }
		public string[] Fields { get; set; }
		public ShowHeader ShowHeader { get; set; }
		/// <summary>
		/// Number of days before Date where the requested history starts: with 90, the window runs
		/// from Date minus 90 days up to Date.
		/// </summary>
		public int Depth { get; set; }
		public long FintoolId { get; set; }
	}
	public class FondMarketRatesProvider : IFondMarketRatesProvider
	{
		/// <summary>
		/// Default look-back window, in days, for GetFondMarketRatesAsync.
		/// </summary>
		public const int DefaultDepth = 90;
		private const int MAX_DEPTH = 365;

		private readonly IAddInLogger _log;
		private readonly IMoexApi _moexApi;
		private readonly IFinToolCache _finToolCache;
		private readonly IEfirMapper _mapper;
		public FondMarketRatesProvider(IMoexApi moexApi, IAddInLogger log, IFinToolCache finToolCache, IEfirMapper mapper)
		{
			_moexApi = moexApi;
			_log = log;
			_finToolCache = finToolCache;
			_mapper = mapper;
		}

		/// <summary>
		/// Sends one request per fintool id found in the cache lookup and flattens all returned
		/// rows into one sequence; ValueOrThrow makes any failed call fail the whole task. A
		/// positive quantity selects by count, otherwise by range, and UpdateRequestedCodes then
		/// relates the rows back to the caller's codes using the lookup result.
		/// </summary>
		public async Task<IEnumerable<NccMarketRiskFieldsEx>> GetFondMarketRatesAsync(TypedId[] instrumentTypedIds,
			DateTime date, int quantity = 0, RiskRange range = RiskRange.TwoYears, int depth = DefaultDepth)
		{
			var findResult = _finToolCache.FindItems(instrumentTypedIds);
			var instrumentFintoolIds = findResult.Item1
				.Untyped()
				.Select(t => t.Value.fintoolid.Value);

			var resultValues = await instrumentFintoolIds
				.Select(id => new NccMarketRiskRequest
				{
					FintoolId = id,
					EndDate = date,
					StartDate = date.AddDays(-depth),
					pageSize = 1000
				})
				.SelectManyAsync(_moexApi, (api, nccMarketRiskRequest) => api.NccMarketRiskAsync(nccMarketRiskRequest).ValueOrThrow());

			return (quantity > 0
					? resultValues.GetMarketRiskByQuantity(date, quantity)
					: resultValues.GetMarketRiskByRange(date, range))
				.UpdateRequestedCodes(_finToolCache, instrumentTypedIds, findResult);
		}

		/// <summary>
		/// Expects a request prepared by TryCreateRequest, since only FintoolId is sent to the API;
		/// Id is used only to label the rows.
		/// </summary>
		public async Task<ITableDefinition> GetFondMarketRates(FondMarketRatesRequest request)
		{
			var bondRates = await _moexApi.NccMarketRiskAsync(new NccMarketRiskRequest
			{
				FintoolId = request.FintoolId,
				EndDate = request.Date,
				StartDate = request.Date.AddDays(-request.Depth),
				pageNum = 1,
				pageSize = 1000
			});
			// On a failed call the failure is logged under this method's name, and a table with a
			// single null row, kept because WithNulls is set, is returned instead of an exception.
			if (bondRates.Unsuccessful(_log, "GetFondMarketRates"))
				return new TableDefinition<FondMarketRatesTable>(new List<FondMarketRatesTable> { null })
				{
					WithNulls = true,
					HeaderBeforeFormula = true,
					Fields = request.Fields,
					ShowHeader = request.ShowHeader
				};
			return new TableDefinition<FondMarketRatesTable>(
				(request.Quantity > 0
					? bondRates.Value.GetMarketRiskByQuantity(request.Date, request.Quantity)
					: bondRates.Value.GetMarketRiskByRange(request.Date, request.Range))
				.Select(row =>
				{
					// Every mapped row gets Code set to the caller's Id, whatever the API row
					// carried.
					var result = _mapper.Map<FondMarketRatesTable>(row);
					result.Code = request.Id;
					return result;
				}))
			{
				WithNulls = true,
				HeaderBeforeFormula = true,
				Fields = request.Fields,
				ShowHeader = request.ShowHeader
			};
		}

		/// <summary>
		/// Reads portfolio records from a spreadsheet array, each with a code or fintool id and a
		/// quantity, and returns at most one risk row per record.
		/// </summary>
		public async Task<IEnumerable<NccMarketRiskFieldsEx>> GetNccMarketRiskAsync(DateTime date, object array)
		{
			var requests = PortfolioRecord.FromArray(array)
				.ToList();

			var invalidRequests = requests.Where(v => v.Quantity < 1).Select(v => v.Code ?? v.Fintoolid.ToString());
			// A zero or negative quantity aborts the whole call; a record with no code is listed
			// by its fintool id.
			if (invalidRequests.Any()) throw new ArgumentException($"Для следующих кодов указано некорректное количество: {invalidRequests.Join(", ")}", nameof(array));
			var requestCodes = requests.Select(v => new TypedId(v.Code)).ToArray();
			var findResult = _finToolCache.FindItems(requestCodes);
			var cachedFintools = findResult.Item1.Untyped();
			// A code found in the cache overrides the record's own Fintoolid; unfound codes keep
			// whatever fintool id the array supplied.
			requests.ForEach(v => { if (cachedFintools.TryGetValue(new TypedId(v.Code), out var fintool)) v.Fintoolid = fintool.fintoolid.Value; });
			// One request with a fixed 90-day window and no fintool filter, so rows for all
			// instruments come back and are matched locally by fintool id.
			var rates = await _moexApi.NccMarketRiskAsync(new NccMarketRiskRequest {EndDate = date, StartDate = date.AddDays(-90)}).ValueOrThrow();
			// GroupJoin keeps every record; a record without matching rows yields null from
			// FirstOrDefault before NoNulls is applied.
			return
				requests.GroupJoin(rates, (request => request.Fintoolid), (rate => rate.fintoolid), (request, rows) =>
					(request.Quantity > 0
						? rows.GetMarketRiskByQuantity(date, request.Quantity)
						: rows.GetMarketRiskByRange(date, RiskRange.TwoYears))
					.FirstOrDefault())
				.NoNulls()
				.UpdateRequestedCodes(_finToolCache, requestCodes, findResult);
		}

		public bool TryCreateRequest(CallInfo callInfo, out FondMarketRatesRequest request)
		{
			if (!callInfo.TryCreateRequest(out request))
				return false;
			if (request.Fields.HasAny())
			{
				// Field names must match FondMarketRatesTable properties exactly; any unknown name
				// is reported together with the list of valid ones.
				var properties = typeof(FondMarketRatesTable).GetExactPropertyNames();
				var invalidFields = request.Fields.NotIn(properties);
				if (invalidFields.Any())
				{
					return request.SetGenericError(InvalidArgument(nameof(request.Fields), invalidFields, properties));
				}
			}
			// Quantity takes precedence later, so only the case where both are unset is rejected.
			if (request.Quantity == 0 && request.Range == RiskRange.Undefined)
				return request.SetGenericError("Необходимо указать один из аргументов - Quantity или Range");
			// An id missing from the cache fails the request; otherwise its fintool id is what
			// GetFondMarketRates sends to the API.
			if (!_finToolCache.TryFindItem(new TypedId(request.Id), out var finToolCacheFields))
				return request.SetGenericError(InvalidInstrumentId(request.Id));
			request.FintoolId = finToolCacheFields.Item2.fintoolid.Value;
			return true;
		}
	}
}
