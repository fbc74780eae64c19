/*
 * Runs bond calculations through the bond API and reshapes the results for Excel-style callers.
 * The public single-bond methods parse the coupon forecast with BaseForecast, build a
 * CalculateBondExRequestExt and call CalculateBondExAsync. GetBondCalcAsync then turns the
 * returned rows into one flat row with TransposeTable. GetUniversalBondCalcAsync and
 * GetBondCalcMultiAsync first resolve TypedId values through the fintool cache, and they mark
 * non-bond inputs with notBondError. The multi method sends batched requests concurrently and
 * merges their results with blank rows for the non-bonds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using BridaZo.FinancialReportsConverter;

namespace RennoTra.Providers
{
    public class BondCalcProvider : IBondCalcProvider
    {
        private readonly IAddInLogger _logger;
        private readonly IBondApi _bondApi;
        private readonly IFinToolCache _fintoolCache;
        private readonly IEfirMapper _mapper;

        public BondCalcProvider(IAddInLogger logger, IBondApi bondApi, IFinToolCache fintoolCache, IEfirMapper mapper)
        {
            _logger = logger;
            _bondApi = bondApi;
            _fintoolCache = fintoolCache;
            _mapper = mapper;
        }

        // пока что оторвём для обратной совместимости
        public async Task<object[,]> GetBondCalcAsync(
            string id,
            DateTime date,
            decimal value,
            CalculateBondValueType valueType,
            decimal? rateNew,
            string[] fields,
            CalculateBondPeriods periods,
            double[] couponForecast,
            object[] couponBinding
        ) => await GetBondCalcAsync(id, date, value, valueType, rateNew, fields, periods, couponForecast, couponBinding, false, false, 0, 0);

        /// <summary>
        /// Passes every option through to the private implementation. The shorter overload above
        /// uses the same path with usePayDate and isCloseRegister set to false, taxModel 0 and
        /// commission 0.
        /// </summary>
        public async Task<object[,]> GetBondCalcAdvAsync(
            string id,
            DateTime date,
            decimal value,
            CalculateBondValueType valueType,
            decimal? rateNew,
            string[] fields,
            CalculateBondPeriods periods,
            double[] couponForecast,
            object[] couponBinding,
            bool usePayDate,
            bool isCloseRegister,
            int taxModel,
            int? commission
        ) => await GetBondCalcAsync(id, date, value, valueType, rateNew, fields, periods, couponForecast, couponBinding, usePayDate, isCloseRegister, taxModel, commission);

        // До удаления BridaZoApi.GetBondCalc
        [Obsolete("До удаления BridaZoApi.GetBondCalc")]
        private async Task<object[,]> GetBondCalcAsync(
            string id,
            DateTime date,
            decimal value,
            CalculateBondValueType valueType,
            decimal? rateNew,
            string[] fields,
            CalculateBondPeriods periods,
            double[] couponForecast,
            object[] couponBinding,
            bool usePayDate,
            bool isCloseRegister,
            int taxModel,
            int? commission
        )
        {
            // The raw Excel arguments are handed to BaseForecast and parsed first, so a malformed
            // forecast is logged and ends the call with null before any API request is made.
            var forecast = new BaseForecast { Forecasts = couponForecast, CouponBinding = couponBinding };
            var parsingError = forecast.ParseValues();
            if (!parsingError.IsNone())
            {
                _logger.Error(parsingError);
                return null;
            }
            // TransposeTable casts the IS_OFFER cell of every row, so the flag must be requested
            // whenever an explicit field list is given. An empty or missing list is left
            // unchanged.
            if (fields.HasAny() && !fields.ContainsInvariant("is_offer"))
                fields = fields.Concat(new[] { "is_offer" }) .ToArray();
            var req = new CalculateBondExRequestExt
            {
                id = id,
                date = date,
                value = value,
                valueType = valueType,
                fields = fields,
                periods = periods,
                usePayDate = usePayDate,
                isCloseRegister = isCloseRegister,
                taxModel = taxModel,
                commission = commission,
                RateNew = rateNew
            };
            // Forecast and binding are attached only when forecast values were passed; without
            // them the request carries neither.
            if (couponForecast.HasAny())
            {
                req.couponForecast = forecast.GetForecast();
                req.couponBinding = forecast.GetBinding();
            }
            var resp = await _bondApi.CalculateBondExAsync<CalculateBondExFieldsNoError>(req).ValueOrNull(_logger);
            // A failed or empty response yields null rather than an exception.
            if (resp == null)
                return null;
            // Columns follow req.fields, which includes the is_offer field appended above.
            var table = resp.AsDataTable(req.fields);
            if (table.Rows.Count == 0)
                return null;
            var transposedTable = TransposeTable(table);
            // The result is a single Excel row whose width is the transposed item count. DBNull
            // cells are skipped and stay null.
            var result = new object[1, transposedTable.Count];
            for (var i = 0; i < transposedTable.Count; i++)
            {
                var item = transposedTable[i].Item3;
                if (!(item is DBNull))
                    result[0, i] = item;
            }
            return result;
        }

        public async Task<IEnumerable<CalculateBondExFieldsNoError>> GetUniversalBondCalcAsync(
            TypedId id,
            DateTime date,
            decimal value,
            CalculateBondValueType valueType,
            decimal? rateNew,
            CalculateBondPeriods periods,
            double[] couponForecast,
            object[] couponBinding,
            bool usePayDate,
            bool isCloseRegister,
            int taxModel,
            int? commission
        )
        {
            var forecast = new BaseForecast { Forecasts = couponForecast, CouponBinding = couponBinding };
            var parsingError = forecast.ParseValues();
            if (!parsingError.IsNone())
            {
                _logger.Error(parsingError);
                return null;
            }

            // An id unknown to the cache is not sent to the API; an empty sequence is passed to
            // UpdateRequestedCodesDistinct for that id instead.
            if (!_fintoolCache.TryFindItem(id, out var searched))
                return Enumerable.Empty<CalculateBondExFieldsNoError>().UpdateRequestedCodesDistinct(_fintoolCache, new[] { id }, null, false);
            var item = searched.Item2;
            var fintoolId = item.fintoolid;
            // A known instrument that is not a bond also skips the API, and its requested-code
            // items get notBondError.
            if (!item.IsBond())
                return Enumerable.Empty<CalculateBondExFieldsNoError>().UpdateRequestedCodes(_fintoolCache, new[] { id }, null, false, null).ForEach(r => r.RequestedCodeError = notBondError);

            var req = new CalculateBondExRequestExt
            {
                id = fintoolId.ToString(),
                date = date,
                value = value,
                valueType = valueType,
                periods = periods,
                usePayDate = usePayDate,
                isCloseRegister = isCloseRegister,
                taxModel = taxModel,
                commission = commission,
                RateNew = rateNew
            };
            if (couponForecast.HasAny())
            {
                req.couponForecast = forecast.GetForecast();
                req.couponBinding = forecast.GetBinding();
            }
            var result = await _bondApi.CalculateBondExAsync<CalculateBondExFieldsNoError>(req).ValueOrThrow();
            // The request used the cached fintool id, so results are stamped with it; a null id
            // becomes 0.
            result.ForEach(r => r.FintoolId = fintoolId ?? 0);
            return result.UpdateRequestedCodesDistinct(_fintoolCache, new[] { id }, null, false);
        }

        public async Task<IEnumerable<CalculateBondFieldsEx>> GetBondCalcMultiAsync(
            TypedId[] instrumentTypedIds,
            DateTime date,
            decimal value,
            CalculateBondValueType valueType,
            CalculateBondPeriods periods,
            decimal[] couponRates,
            DateTime[] couponDates,
            bool usePayDate,
            bool isCloseRegister,
            int taxModel,
            int? commission
        )
        {
            var findResult = _fintoolCache.FindItems(instrumentTypedIds);
            // Computed up front from the cache lookup, so non-bonds can be reported later without
            // being sent.
            var notBonds = instrumentTypedIds.Where(k => !findResult.Item1.GetValueOrDefault(k).IsBond()).ToHashSet(); // сразу же определим, где точно не облигации
            // Rates and dates are paired by position, and Zip stops at the shorter array. For
            // example, three rates and two dates give two forecasts. The same sequence is shared
            // by every request item.
            var forecasts = couponRates.Zip(couponDates, (forecastRate, forecastDate) => new CalculateBondMultiForecast { couponDate = forecastDate, couponRate = forecastRate });
            // выбираем только облигации
            var bonds = instrumentTypedIds.Where(k => findResult.Item1.GetValueOrDefault(k).IsBond())
                .Select(k => findResult.Item1[k].fintoolid)
                .Where(fintoolId => fintoolId != null)
                .ToList();
            // Bonds whose cached fintool id is null were dropped above, so only non-null ids are
            // cast to long and batched.
            var batched = bonds.Select(fintoolId => (long) fintoolId).PrepareBatch(2);
            // каждую часть отправляем в Datahub
            // сбор юнивёрсального запроса куда входит требуемое количество инструментов и флагов
            var calculateBondMultiRequests = batched.Select(batch => new CalculateBondMultiRequest
            {
                date = date,
                periods = periods,
                items = batch.Select(id => new CalculateBondMultiRequestItem
                {
                    id = id.ToString(),
                    value = value,
                    valueType = valueType,
                    couponForecasts = forecasts,
                    usePayDate = usePayDate,
                    isCloseRegister = isCloseRegister,
                    taxModel = taxModel,
                    commission = commission
                })
            }).ToList();
            // Each batch becomes its own API call. All calls are started together and awaited by
            // Task.WhenAll below, and a failed call surfaces through ValueOrThrow.
            var resultTasks = calculateBondMultiRequests.Select(async request =>
            {
                var calculateBondMultiResponseList =
                    await _bondApi.CalculateBondMultiAsync<CalculateBondMultiResponse>(request).ValueOrThrow();
                return calculateBondMultiResponseList.SelectMany(r => r.dataList.Select(data =>
                {
                    var fields = _mapper.Map<CalculateBondFieldsEx>(data);
                    // The response id is parsed back into FintoolId. If the text is not a number,
                    // TryParse leaves the value at 0.
                    long.TryParse(r.id, out var fintoolId);
                    fields.FintoolId = fintoolId;
                    return fields;
                }));
            });

            // Non-bond inputs are not sent, so an empty row is added for each of them.
            var result = (await Task.WhenAll(resultTasks)).SelectMany(r => r)
                .Concat(notBonds.Select(id => id.NewBlancRequestedItem<CalculateBondFieldsEx>(null, true))).ForEach(r =>
            {
                // The error is set on every merged row whose requested code and type match a
                // non-bond input, not only on the blank rows.
                if (notBonds.Contains(new TypedId(r.RequestedCode, r.RequestedType)))
                    r.RequestedCodeError = notBondError;
            });

            return result;
        }

        /// <summary>
        /// Error text placed on results for inputs that are not bonds.
        /// </summary>
        public static readonly string notBondError = "Не является облигацией";

        /// <summary>
        /// TransposeTable takes these fields from the first row only, without an offer suffix.
        /// Their DataHub names use _PCT in place of %, so the check goes through
        /// MapDatahubFieldToBondField.
        /// </summary>
        public static HashSet<string> CommonFields { get; } = new HashSet<string>
        {
            "PRICE%", "ACCRINT%", "FULLPRICE%", "FACEVALCUR",
            "PRICE", "ACCRINT", "FULLPRICE", "CFACEVAL"
        };

        public static HashSet<string> PeculiarFields { get; } = new HashSet<string>
        {
            "DATE", "YIELD", "DUR", "DURMD", "CONVX", "PVBP", "CYIELD", "SYIELD", "ACCRINT_AT_DATE", "FACEVAL_AT_DATE"
        };

        /// <summary>
        /// Holds the raw Excel forecast and binding arguments that ParseValues checks. GetForecast
        /// and GetBinding then supply them to requests.
        /// </summary>
        public class BaseForecast : ExcelInvokeParams, IForecast
        {
            public double[] Forecasts { get; set; }
            public object CouponForecast { get; set; }
            public object CouponBinding { get; set; }

            public DateTime[] CouponDates { get; set; }
            public int[] CouponNumbers { get; set; }
        }

        /// <summary>
        /// Flattens the table into name/label/value triples, and columns 0 and 1 are never emitted.
        /// If column 2 is common, the leading run of common columns comes first and every later
        /// column is treated as per-row. Otherwise the per-row columns before the first common
        /// column come first, followed by all columns from there on. For example, PRICE_PCT,
        /// ACCRINT_PCT, YIELD, DUR with a main row and one offer give PRICE_PCT, ACCRINT_PCT,
        /// YIELD.M, DUR.M, YIELD.O, DUR.O.
        /// </summary>
        private List<Tuple<string, string, object>> TransposeTable(DataTable table)
        {
            var offersCount = 0;
            foreach (DataRow row in table.Rows)
            {
                if ((bool) row["IS_OFFER"])
                    offersCount++;
            }
            // The check comes after the IS_OFFER loop, so a missing IS_OFFER column fails before
            // it.
            if (table.Columns.Count <= 2)
                throw new ArgumentException(nameof(table));
            var transposedData = new List<Tuple<string, string, object>>();
            if (CommonFields.Contains(MapDatahubFieldToBondField(table.Columns[2].ColumnName)))
            {
                var lastCommonField = 2;
                for (var i = 2; i < table.Columns.Count; i++)
                {
                    var columnName = table.Columns[i].ColumnName;
                    if (!CommonFields.Contains(MapDatahubFieldToBondField(columnName)))
                        break;
                    transposedData.Add(Tuple.Create(columnName, columnName, table.Rows[0][columnName]));
                    ++lastCommonField;
                }
                TransposePeculiarFields(table, offersCount, lastCommonField, table.Columns.Count - 1, transposedData);
            }
            else
            {
                var commonFieldsStartColumn = table.Columns.Count;
                for (var i = 2; i < table.Columns.Count; i++)
                {
                    var columnName = table.Columns[i].ColumnName;
                    if (CommonFields.Contains(MapDatahubFieldToBondField(columnName)))
                    {
                        commonFieldsStartColumn = i;
                        break;
                    }
                }
                TransposePeculiarFields(table, offersCount, 2, commonFieldsStartColumn - 1, transposedData);
                for (var i = commonFieldsStartColumn; i < table.Columns.Count; i++)
                {
                    var columnName = table.Columns[i].ColumnName;
                    transposedData.Add(Tuple.Create(columnName, columnName, table.Rows[0][columnName]));
                }
            }
            return transposedData;
        }

        /// <summary>
        /// Emits firstColumn through LastColumn inclusive for each row in table order. The label
        /// gets a suffix: .M for a non-offer row and .O for an offer row. When there is more than
        /// one offer, OFFER_ID is appended, so offer 3 gives YIELD.O3.
        /// </summary>
        private static void TransposePeculiarFields(
            DataTable table,
            int offersCount,
            int firstColumn,
            int LastColumn,
            List<Tuple<string, string, object>> transposedData
        )
        {
            // Цикл по строкам
            for (var row = 0; row < table.Rows.Count; row++)
            {
                var r = table.Rows[row];
                var isOffer = "";
                if ((bool) r["IS_OFFER"])
                {
                    isOffer = ".O";
                    if (offersCount > 1)
                        isOffer += (int) r["OFFER_ID"];
                }
                else
                {
                    isOffer = ".M";
                }
                // Цикл по столбцам
                for (var column = firstColumn; column <= LastColumn; column++)
                {
                    var columnName = table.Columns[column].ColumnName;
                    transposedData.Add(Tuple.Create(columnName, columnName + isOffer, r[column]));
                }
            }
        }

        /// <summary>
        /// Maps names ending in % to DataHub form, for example PRICE% to PRICE_PCT. Replace changes
        /// every % in the name, not only the last one.
        /// </summary>
        public static string MapBondFieldToDatahub(string name)
        {
            if (!name.EndsWith("%"))
                return name;
            return name.Replace("%", "_PCT");
        }

        /// <summary>
        /// The inverse of MapBondFieldToDatahub: only names ending in _PCT change, for example
        /// ACCRINT_PCT to ACCRINT%.
        /// </summary>
        public static string MapDatahubFieldToBondField(string name)
        {
            if (!name.EndsWith("_PCT"))
                return name;
            return name.Replace("_PCT", "%");
        }
    }
}
