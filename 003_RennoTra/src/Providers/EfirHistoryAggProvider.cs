/*
 * Computes aggregated statistics over archived price history for trading instruments. Requested
 * items are "field.aggregation" pairs, checked against the numeric properties of HistoryFullFields
 * and a fixed set of aggregation codes. For each request GetData builds one aggregator per field
 * and, for change aggregations, seeds them from one end-of-day row. It then passes every history
 * row through all aggregators and returns their results in field order. The array overload of
 * GetEfirHistoryAggAsync builds a runtime row type per call, while TryCreateRequest validates and
 * normalizes a HistoryAggRequest that GetData and GetResultAsync later consume.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using Common;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Requests.V2.Archive;

namespace RennoTra.Providers
{
	public class EfirHistoryAggProvider : IEfirHistoryAggProvider
	{
		private readonly IArchiveApi _archiveApi;
		private readonly ITradingInstrumentsCache _tradingInstrumentsCache;
		private readonly ITradingInstrumentsProvider _tradingInstrumentsProvider;
		private readonly IEfirMapper _mapper;

		/// <summary>
		/// Names of HistoryFullFields properties whose type IsNumeric, gathered once by reflection
		/// when the class is first used; any requested field outside this set is rejected by both
		/// validation paths.
		/// </summary>
		private static readonly string?[] _acceptableFields
			= typeof(HistoryFullFields).GetProperties()
				.Where(p => p.PropertyType.IsNumeric())
				.Select(p => p.Name)
				.ToArray();

		/// <summary>
		/// Codes accepted by validation; each one maps to an aggregator in GetAggregator, and
		/// "CHG%" becomes "_PCT" in generated column names.
		/// </summary>
		private static readonly string?[] _acceptableAgg = new[] { "AVG", "SUM", "MIN", "MAX", "CHG", "CHG%", "CNN", "STD", "AVR", "FIRST", "LAST" };

		/// <summary>
		/// Separates field from aggregation, as in "CLOSE.MAX".
		/// </summary>
		private static readonly char _partSeparator = '.';

		public EfirHistoryAggProvider(
			IArchiveApi archiveApi,
			ITradingInstrumentsCache tradingInstrumentsCache,
			ITradingInstrumentsProvider tradingInstrumentsProvider,
			IEfirMapper mapper)
		{
			_archiveApi = archiveApi;
			_tradingInstrumentsCache = tradingInstrumentsCache;
			_tradingInstrumentsProvider = tradingInstrumentsProvider;
			_mapper = mapper;
		}

		/// <summary>
		/// A null or empty aggregation falls back to LAST; an unknown code yields null, which
		/// GetData reports as a warning and leaves as a null result for that position.
		/// </summary>
		private static IAggregator? GetAggregator(string aggregation, string field)
		{
			return aggregation switch
			{
				"AVG" => new AvgAggregator(field),
				"SUM" => new SumAggregator(field),
				"MIN" => new MinAggregator(field),
				"MAX" => new MaxAggregator(field),
				"CHG" => new ChgAggregator(field),
				"CHG%" => new ChgPctAggregator(field),
				"CNN" => new CountNotNullAggregator(field),
				"STD" => new StDevAggregator(field),
				"AVR" => new AvrAggregator(field),
				"FIRST" => new FirstValAggregator(field),
				null or "" or "LAST" => new LastValAggregator(field),
				_ => null
			};
		}

		/// <summary>
		/// One row per instrument with a column per "field.aggregation" pair (e.g. CLOSE_LAST);
		/// trade sites, when given, go with the instruments by position.
		/// </summary>
		public async Task<IEnumerable<EfirHistoryAggFields>> GetEfirHistoryAggAsync(
				TypedId[] instrumentTypedIds, DateTime dateFrom, DateTime? dateTo,
				string step, string[] fields, string[] tradeSites)
		{
			// "CLOSE.MAX" becomes ("CLOSE", "MAX") and a bare "CLOSE" becomes ("CLOSE", "LAST");
			// for "A.B.C" only the first two parts are kept, and a null fields array counts as
			// empty.
			var parsedFields = (fields ?? new string[0])
				.Select(f => f.Split(_partSeparator))
				.Select(p => (p[0], p.Length > 1 ? p[1] : "LAST"))
				.ToList();
			if (!parsedFields.Any())
				throw new ArgumentException("Не задан список полей", nameof(fields));
			ValidateParsedFields(parsedFields);

			var (stepValue, official) = ParseStep(step);
			if (stepValue == null)
				throw new ArgumentException($"Неподдерживаемый тип шага - {step}", nameof(step));

			// Column names are derived from the pairs, so "CLOSE.CHG%" becomes "CLOSE_CHG_PCT";
			// the type is object so a column can hold null, a decimal or a DateTime.
			var columns = parsedFields.Select(v => (Name: $"{v.Item1}_{v.Item2}".Replace("%", "_PCT"), Type: typeof(object))).ToList();
			// Rows are created from this runtime type and cast to EfirHistoryAggFields, so the
			// generated type must be assignable to it.
			var rowType = columns.CreateType<EfirHistoryAggFields>();
			var properties = rowType.GetPropertiesDict();

			// Typed lookup first; the untyped view allows a fallback match on the id alone when
			// the requested type does not match.
			var (found, notFound) = _tradingInstrumentsCache.FindItems(instrumentTypedIds);
			var untyped = found.Untyped();
			var rows = new List<EfirHistoryAggFields>();
			// The index pairs each instrument with tradeSites by position, so a shorter or null
			// tradeSites array leaves later instruments with no trade site.
			foreach (var (code, i) in instrumentTypedIds.Select((v, i) => (v, i)))
			{
				var row = (EfirHistoryAggFields)Activator.CreateInstance(rowType);
				row.RequestedCode = code.Id;
				row.RequestedType = code.Type;
				var instrument = found.GetValueOrDefault(code) ?? untyped.GetValueOrDefault(new TypedId(code.Id));
				if (instrument == null)
				{
					row.IsEmpty = true;
					// Uses the recorded lookup failure when there is one, otherwise the generic
					// NotFound description.
					row.RequestedCodeError = notFound.TryGetValue(code, out var result) ? result.GetEnumDescription() : FindResult.NotFound.GetEnumDescription();
					rows.Add(row);
					continue;
				}

				row.IdIss = instrument.Id_iss;
				// Instruments are fetched one after another, each awaited before the next; a
				// missing dateTo means today.
				var values = await GetData(new HistoryAggRequest
				{
					Isin = instrument.isin,
					IdIss = instrument.Id_iss,
					DateFrom = dateFrom,
					DateTo = dateTo ?? DateTime.Today,
					Step = stepValue,
					Official = official,
					TradeSite = tradeSites?.Length > i ? tradeSites[i] : null,
					Fields = parsedFields.Select(v => v.Item1).ToArray(),
					Aggregations = parsedFields.Select(v => v.Item2).ToArray()
				});
				// values has the same order as columns because both come from parsedFields, so
				// index i of one matches index i of the other.
				columns.ForEach((column, index) => properties[column.Name].SetValue(row, values[index]));
				rows.Add(row);
			}
			return rows;
		}

		/// <summary>
		/// Batch route that runs GetResultAsync over each request through FetchAsync, passing 4 and
		/// the token along.
		/// </summary>
		public Task GetEfirHistoryAggAsync(IEnumerable<HistoryAggRequest> requests, DateTime calcDate, System.Threading.CancellationToken cancellationToken)
			=> requests.FetchAsync(GetResultAsync, null, 4, cancellationToken);

		/// <summary>
		/// Turns any exception from GetData into a failed result, so one bad request does not end
		/// the batch.
		/// </summary>
		public async Task<IQueryResult<object?[]>> GetResultAsync(HistoryAggRequest request)
		{
			try
			{
				return QueryResult.FromResult(await GetData(request));
			}
			catch (Exception e)
			{
				return new QueryResult<object?[]>(e);
			}
		}

		public async Task<object?[]> GetData(HistoryAggRequest request)
		{
			// разделяем набор полей для аггрегирования на 2 части:
			// fields      - поля, по которым аггрегируются значения истории
			// prevClosing - поля с датами закрытия предыдущих торговых сессий
			var fieldCount = request.Fields.Length;
			// Kept aligned with request.Fields; an entry stays null for an unsupported
			// aggregation.
			var aggregators = new IAggregator?[fieldCount];
			var unsopportedAggs = new HashSet<string>();
			var prevClosingFields = new HashSet<string>();
			for (var i = 0; i < fieldCount; i++)
			{
				var field = request.Fields[i];
				var aggregation = request.Aggregations[i];
				var aggregator = GetAggregator(aggregation, field);
				aggregators[i] = aggregator;
				if (aggregator == null) {
					unsopportedAggs.Add(aggregation);
					continue;
				}
				// Only change aggregators need prior-session data; their own field is added so the
				// end-of-day call returns it.
				if (aggregator is not IPrevClosingAggregator eodAgg) continue;
				prevClosingFields.Add(field);
				if (eodAgg.ClosingFields != null)
				{
					foreach (var f in eodAgg.ClosingFields)
					{
						prevClosingFields.Add(f);
					}
				}
			}

			if (unsopportedAggs.Count > 0)
			{
				request.Warnings.Add($"Неподдерживаемые агрегации - {string.Join(", ", unsopportedAggs)}");
			}

			// The end-of-day lookup runs once per request, keyed on DateFrom with the
			// LAST_TRADE_DATE date type.
			if (prevClosingFields.Count > 0)
			{
				var eodRequest = new DataHubAdapter.EndOfDayRequestEx
				{
					isin = request.Isin,
					date = request.DateFrom,
					dateType = "LAST_TRADE_DATE",
					fields = prevClosingFields.ToArray(),
					official = request.Official,
					tradeSite = request.TradeSite,
					issId = request.IdIss
				};
				var eodData = (await _archiveApi.EndOfDayAsync(eodRequest)).Value;
				// Only the first returned row is used, because of the break below, and it goes to
				// every change aggregator.
				foreach (var prevClosingDate in eodData)
				{
					foreach (var prevClosingAgg in aggregators.Where(a => a is IPrevClosingAggregator)
						             .Cast<IPrevClosingAggregator>().ToArray())
					{
						prevClosingAgg.SetClosingData(prevClosingDate);
					}
					break;
				}
			}
			
			// For official history the end date moves back one day, so a DateTo of the 10th
			// queries up to the 9th.
			var request1 = new HistoryRequestEx
			{
				issId = request.IdIss,
				isin = request.Isin,
				dateFrom = request.DateFrom,
				dateTo = request.Official ? request.DateTo.AddDays(-1) : request.DateTo,
				step = request.Step,
				official = request.Official,
				tradeSite = request.TradeSite
			};
			// Official requests go to HistoryOfficialAsync, all others to HistoryAsync.
			var isAll = request1.official == true;
			System.Collections.Generic.IEnumerable<IHistoryFields>? response;
			if (isAll)
				response = (await _archiveApi.HistoryOfficialAsync(request1)).Value;
			else 
				 response = (await _archiveApi.HistoryAsync(request1)).Value;


			// A null response gives nulls for every field, including change aggregations that
			// already received closing data.
			var datas = new object[fieldCount];
			if (response == null)
				return datas;

			// Every row is offered to every aggregator once; each one skips rows where its own
			// field, or TIME, is missing.
			var notNullAggs = aggregators.Where(a => a != null).ToArray();
			foreach (var row in response)
			{
				foreach (var agg in notNullAggs)
				{
					agg!.AddData(row);
				}
			}

			// Results come out in field order, with null where no aggregator exists.
			for (var i = 0; i < fieldCount; i++)
			{
				var agg = aggregators[i];
				datas[i] = agg?.Result;
			}

			return datas;
		}

		/// <summary>
		/// Steps run in order: base parsing, instrument, step range, step code, fields, trade site.
		/// The first failure returns the outcome of SetGenericError.
		/// </summary>
		public bool TryCreateRequest(CallInfo call, out HistoryAggRequest? request)
		{
			if (!BaseParamsParser.TryCreateRequest(call, out request))
				return false;

			#region validate instrument

			// The instrument is checked by ISIN only when no IdIss was supplied.
			if (request.IdIss == null &&
			    !_tradingInstrumentsCache.TryFindItem(request.Isin, out InstrumentsFieldsEx _))
				return request.SetGenericError(BaseParamsParser.InvalidInstrumentId(request.Isin));

			#endregion
			
			#region validate step

			// The period check runs on the raw step code ("T", "1", "5" and so on), before
			// ParseStep rewrites request.Step.
			if (!ValidPeriodForStep(request.Step, request.DateFrom, request.DateTo, out var maxPeriod))
				return request.SetGenericError($"Для заданного шага максимальный допустимый период - {maxPeriod}");

			var (stepValue, official) = ParseStep(request.Step);
			if (stepValue == null)
				return request.SetGenericError($"Неподдерживаемый тип шага - {request.Step}");
			// From here on Step holds the mapped code, for example "5" becomes "5MIN".
			request.Step = stepValue;
			request.Official = official;

			#endregion
			
			#region validate fields

			var fields = new List<string>();
			var aggrs = new List<string>();
			if (request.Fields?.Any() == true)
			{
				foreach (var item in request.Fields)
				{
					var pair = item.Split(_partSeparator);
					// Items such as "CLOSE.MAX.X" have three parts and are rejected here, unlike
					// in the array overload, which drops the extra parts.
					if (pair.Length < 1 || pair.Length > 2)
						return request.SetGenericError($"Неверно указано поле - \"{item}\". Формат списка полей - <поле>.<агрегация>;<поле>.<агрегация>;...");

					fields.Add(pair[0]);
					// A missing aggregation defaults to LAST, as in the array overload.
					aggrs.Add(pair.Length == 2 ? pair[1] : "LAST");
				}
			}

			if (fields.Count == 0)
				return request.SetGenericError("Не задан список полей");

			// Distinct lists each unsupported name once in the error.
			var uns = fields.Distinct().NotIn(_acceptableFields);
			if (uns.Any())
				return request.SetGenericError($"Указанные поля не поддерживаются: {uns.Join(", ")}");

			uns = aggrs.Distinct().NotIn(_acceptableAgg);
			if (uns.Any())
				return request.SetGenericError($"Указанные агрегации не поддерживаются: {uns.Join(", ")}");

			request.Fields = fields.ToArray();
			request.Aggregations = aggrs.ToArray();

			#endregion

			// The trade site is derived from ExchangeIdOrBoardId only when there is neither an
			// IdIss nor an explicit trade site; if it cannot be resolved, a warning is added and
			// the request still succeeds.
			if (request.IdIss == null && string.IsNullOrEmpty(request.TradeSite)) {
				request.TradeSite = HistoryProvider.GetExchangeOrBoardString(request.ExchangeIdOrBoardId, request);
				if (request.TradeSite.IsNone()) {
					request.Warnings.Add($"Не удалось определить площадку \"{request.ExchangeIdOrBoardId}\", будут показаны данные с основной площадки");
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Maximum ranges: T is 2 days, 1 is 7 days, 5 is 14 days, 30 is one calendar month and 60
		/// is three calendar months back from dateTo. Other steps such as D keep TimeSpan.MaxValue
		/// and always pass. For a dateTo of 15 March, step 30 allows 28 or 29 days depending on
		/// February.
		/// </summary>
		private static bool ValidPeriodForStep(string step, DateTime dateFrom, DateTime dateTo, out string? maxPeriod)
		{
			maxPeriod = string.Empty;
			var timePeriod = TimeSpan.MaxValue;
			var maxPeriodString = string.Empty;
			switch (step.ToUpper())
			{
				case "T": timePeriod = TimeSpan.FromDays(2); maxPeriodString = "2 дня"; break;
				case "1": timePeriod = TimeSpan.FromDays(7); maxPeriodString = "1 неделя"; break;
				case "5": timePeriod = TimeSpan.FromDays(14); maxPeriodString = "2 недели"; break;
				case "30": timePeriod = dateTo - dateTo.AddMonths(-1); maxPeriodString = "1 месяц"; break;
				case "60": timePeriod = dateTo - dateTo.AddMonths(-3); maxPeriodString = "3 месяца"; break;
			}

			if (dateTo - dateFrom <= timePeriod)
				return true;

			maxPeriod = maxPeriodString;
			return false;
		}
		
		/// <summary>
		/// Case-insensitive mapping to DataHub step codes; "DO" is daily with official history, and
		/// an unknown code gives a null step, which callers treat as an error.
		/// </summary>
		public static (string? step, bool official) ParseStep(string step)
		{
			return step.ToUpper() switch {
				"T" => ("0", false),
				"1" => ("1MIN", false),
				"5" => ("5MIN", false),
				"30" => ("30MIN", false),
				"60" => ("1H", false),
				"D" => ("1D", false),
				"DO" => ("1D", true),
				_ => (null, false)
			};
		}
		
		/// <summary>
		/// AddData is called once per history row, and Result is read after all rows have been fed.
		/// </summary>
		private interface IAggregator
		{
			object? Result { get; }
			void AddData(IHistoryFields row);
		}
		
		/// <summary>
		/// SetClosingData receives one prior-session row, which GetData supplies before any history
		/// rows.
		/// </summary>
		private interface IPrevClosingAggregator
		{
			string[]? ClosingFields { get; }
			void SetClosingData(IHistoryFields row);
		}
		
		private abstract class BaseAggregator : IAggregator
		{
			public string? Field { get; private set; }
			public BaseAggregator(string? field)
			{
				Field = field;
			}
			public abstract void AddData(IHistoryFields row);
			public abstract object? Result { get; }
		}

		/// <summary>
		/// Incremental mean, updated as mean += (x - mean) / n. Values 2, 4, 6 give means 2, 3, 4.
		/// Null values are skipped, and no values give null.
		/// </summary>
		private class AvgAggregator : BaseAggregator
		{
			private int _count;
			private decimal _mean;

			public AvgAggregator(string? field) : base(field)
			{
			}

			public override void AddData(IHistoryFields row)
			{
				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				var val = Convert.ToDecimal(value);
				_count++;
				_mean += (val - _mean) / _count; // https://stackoverflow.com/questions/1930454/what-is-a-good-solution-for-calculating-an-average-where-the-sum-of-all-values
			}

			public override object? Result => _count == 0 ? null : _mean;
		}

		/// <summary>
		/// Stays null until the first non-null value, so a field with only nulls gives null rather
		/// than 0.
		/// </summary>
		private class SumAggregator : BaseAggregator
		{
			private decimal? _total;

			public SumAggregator(string? field) : base(field)
			{
			}

			public override void AddData(IHistoryFields row)
			{
				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				_total = (_total ?? 0) + Convert.ToDecimal(value);
			}

			public override object? Result => _total;
		}
		
		/// <summary>
		/// Smallest non-null value as decimal, or null when there is none.
		/// </summary>
		private class MinAggregator : BaseAggregator
		{
			private decimal? _minValue;

			public MinAggregator(string? field) : base(field)
			{
			}

			public override void AddData(IHistoryFields row)
			{
				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				var val = Convert.ToDecimal(value);
				if (_minValue == null || val < _minValue)
					_minValue = val;
			}

			public override object? Result => _minValue;
		}
		
		/// <summary>
		/// Largest non-null value as decimal, or null when there is none.
		/// </summary>
		private class MaxAggregator : BaseAggregator
		{
			private decimal? _maxValue;
			public MaxAggregator(string? field) : base(field)
			{
			}

			public override void AddData(IHistoryFields row)
			{
				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				var val = Convert.ToDecimal(value);
				if (_maxValue == null || val > _maxValue)
					_maxValue = val;
			}

			public override object? Result => _maxValue;
		}
		
		/// <summary>
		/// Tracks the field's value at the earliest and latest TIME, which may be a DateTime or a
		/// "dd.MM.yyyy" string; rows with any other TIME are skipped. Comparisons are strict, so
		/// among rows with equal time the first one seen wins.
		/// </summary>
		private class ChgAggregator : BaseAggregator, IPrevClosingAggregator
		{
			protected decimal? _closingValue;
			protected DateTime? _maxDate, _minDate;
			protected decimal? _lastValue;
			protected decimal? _firstValue;

			public ChgAggregator(string? field) : base(field)
			{
				
			}

			public override void AddData(IHistoryFields row)
			{
				var timeValue = row.GetPropertyValue("TIME");
				DateTime time;
				if (timeValue is DateTime)
					time = (DateTime)timeValue;
				else if (!(timeValue is string) || !DateTime.TryParseExact((string)timeValue, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
					return;

				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				
				if (_maxDate == null || time > _maxDate)
				{
					_lastValue = Convert.ToDecimal(value);
					_maxDate = time;
				}
				
				if (_minDate == null || time < _minDate)
				{
					_firstValue = Convert.ToDecimal(value);
					_minDate = time;
				}
			}

			public void SetClosingData(IHistoryFields row)
			{
				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				_closingValue = Convert.ToDecimal(value);
			}

			/// <summary>
			/// Prior-session close 100 and last 103 give 3; without a close, first value 98 and
			/// last 103 give 5.
			/// </summary>
			public override object? Result
			{
				get
				{
					if ((_closingValue == null && _firstValue == null) || _lastValue == null)
						return null;
					var closingValue = _closingValue ?? _firstValue!.Value;
					return _lastValue.Value - closingValue;
				}
			}

			public string[]? ClosingFields { get; }
		}
		
		/// <summary>
		/// Relative change as a fraction, not a percentage: 100 to 103 gives 0.03. A zero base
		/// gives null instead of dividing.
		/// </summary>
		private class ChgPctAggregator : ChgAggregator
		{
			public ChgPctAggregator(string? field) : base(field)
			{
			}

			public override object? Result
			{
				get
				{
					if ((_closingValue == null && _firstValue == null) || _lastValue == null)
						return null;
					var closingValue = _closingValue ?? _firstValue!.Value;
					if (closingValue == 0)
						return null;
					return _lastValue.Value / closingValue - 1;
				}
			}
		}
		
		/// <summary>
		/// Counts values that are neither null, numeric zero (as read by BaseParamsParser.Parse)
		/// nor an empty string; the result is 0, never null, when nothing qualifies.
		/// </summary>
		private class CountNotNullAggregator : BaseAggregator
		{
			private int _count;

			public CountNotNullAggregator(string? field) : base(field)
			{
			}

			public override void AddData(IHistoryFields row)
			{
				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				if (value.GetType().IsNumeric() && BaseParamsParser.Parse(value, 0) == 0)
					return;

				if (value.GetType() == typeof(string) && (string)value == "")
					return;

				_count++;
			}

			public override object? Result => _count;
		}
		
		/// <summary>
		/// Running population standard deviation: M2 accumulates delta * delta2 and the variance is
		/// M2 / n. Values 2 and 4 give mean 3, M2 = 2, variance 1 and result 1. Fewer than two
		/// values give null.
		/// </summary>
		private class StDevAggregator : BaseAggregator
		{
			private int _n;
			private decimal _mean;
			/*
			https://www.embeddedrelated.com/showthread/comp.dsp/77709-1.php
			
			n  = n + 1;
			
			delta = (x_n - mean);
			mean  = mean + delta/n;
			
			M2    = M2 + delta*(x_n - mean);
			var   = M2/n;       // for Population  Variance
			var   = M2/(n-1);   // for Sample Variance
			
			The difference is here in the denominator (n).
			*/
			private decimal _M2;

			public StDevAggregator(string? field) : base(field)
			{
			}

			public override void AddData(IHistoryFields row)
			{
				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				var val = Convert.ToDecimal(value);
				_n += 1;
				var delta = val - _mean;
				_mean += delta / _n;
				var delta2 = val - _mean;
				_M2 += delta * delta2;
			}

			public override object? Result
			{
				get
				{
					if (_n < 2) return null;
					// Math.Sqrt needs a double, so the variance passes through double and back to
					// decimal.
					return Convert.ToDecimal(Math.Sqrt(Convert.ToDouble(_M2 / _n)));
				}
			}
		}
		
		/// <summary>
		/// Volume-weighted running mean. The weight is VOL, else VOL_ACC, else DEAL_ACC, else 1.
		/// Price 10 with weight 1, then price 20 with weight 3, gives 10 and then 10 + 3 * 10 / 4 =
		/// 17.5.
		/// </summary>
		private class AvrAggregator : BaseAggregator
		{
			private decimal _valAcc;
			private decimal _mean;

			public AvrAggregator(string? field) : base(field)
			{
			}

			public override void AddData(IHistoryFields row)
			{
				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				var val = Convert.ToDecimal(value);
				value = row.GetPropertyValue("VOL") ?? row.GetPropertyValue("VOL_ACC") ?? row.GetPropertyValue("DEAL_ACC");
				decimal vol = value != null ? Convert.ToDecimal(value) : 1.0m;
				_valAcc += vol;
				// Skips the mean update while the accumulated weight is zero, which avoids
				// dividing by zero.
				if (_valAcc == 0) return;
				_mean += vol * (val - _mean) / _valAcc;
			}

			public override object? Result => _valAcc == 0 ? null : _mean; 
		}
		
		/// <summary>
		/// Keeps the value from the row with the latest TIME, parsed through
		/// BaseParamsParser.TryParse.
		/// </summary>
		private class LastValAggregator : BaseAggregator
		{
			private const string TIME_FIELD = "TIME";
			
			protected DateTime? _maxDate;
			protected decimal? _lastValue;

			public LastValAggregator(string? field) : base(field)
			{
			}
			
			public override void AddData(IHistoryFields row)
			{
				if (!BaseParamsParser.TryParse(row.GetPropertyValue(TIME_FIELD), out DateTime time))
					return;
				
				if (_maxDate != null && time <= _maxDate)
					return;
				
				// The date advances even when the field value cannot be parsed, so the result can
				// be an earlier row's value, or null.
				_maxDate = time;
				if (!BaseParamsParser.TryParse(row.GetPropertyValue(Field!), out decimal value))
					return;
				
				_lastValue = value;
			}

			/// <summary>
			/// When the field itself is TIME, the latest timestamp is returned instead of a
			/// decimal.
			/// </summary>
			public override object? Result => Field.EqualsInvariant(TIME_FIELD) ? _maxDate : _lastValue;
		}
		
		/// <summary>
		/// Keeps the value at the earliest TIME; unlike LastValAggregator, a row with a null value
		/// does not move the date, so the earliest row with a value wins.
		/// </summary>
		private class FirstValAggregator : BaseAggregator
		{
			protected DateTime? _minDate;
			protected decimal? _lastValue;

			public FirstValAggregator(string? field) : base(field)
			{
			}
			
			public override void AddData(IHistoryFields row)
			{
				var timeValue = row.GetPropertyValue("TIME");
				DateTime time;
				if (timeValue is DateTime)
					time = (DateTime)timeValue;
				else if (!(timeValue is string) || !DateTime.TryParseExact((string)timeValue, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
					return;

				if (_minDate != null && time >= _minDate) return;
				
				var value = row.GetPropertyValue(Field!);
				if (value == null) return;
				
				_lastValue = Convert.ToDecimal(value);
				_minDate = time;
			}

			public override object? Result => _lastValue;
		}
		
		private class RequestParams
		{
			public TypedId? RequestedCode { get; set; }
			public string? Isin { get; set; }
			public long? IdIss { get; set; }
			public string? Step { get; set; }
			public bool Official { get; set; }
			public string? TradeSite { get; set; }
		}
		/// <summary>
		/// Checks fields first and aggregations only when all fields pass, so one call reports a
		/// single kind of error; it throws ArgumentException rather than returning a flag.
		/// </summary>
		internal static void ValidateParsedFields(List<(string, string)> parsedFields)
		{
			var invalidFieldIdList = parsedFields.Select(fa => fa.Item1).Distinct().NotIn(_acceptableFields).ToList();
			if (invalidFieldIdList.Any())
				throw new ArgumentException("Ошибка в аргументе aggregations. " +
				                            $"Указанные поля не поддерживаются: {invalidFieldIdList.Join(", ")}");

			var invalidAggIdList = parsedFields.Select(fa => fa.Item2).Distinct().NotIn(_acceptableAgg).ToList();
			if (invalidAggIdList.Any())
				throw new ArgumentException("Ошибка в аргументе aggregations. " +
				                            $"Указанные агрегации не поддерживаются: {invalidAggIdList.Join(", ")}");
		}
	}
}
