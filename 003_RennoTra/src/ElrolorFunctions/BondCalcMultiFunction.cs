/*
 * Computes yields and durations for a group of bonds as an Excel worksheet function, sending one
 * batch request to the bond API and spilling the answer as a table. BondCalcMulti prepares the
 * arguments and parses them into a BondCalcMultiRequest. A local function then converts the loose
 * Excel values into typed arrays and checks their lengths against Ids. After that, BondCalcMulti
 * hands Calculate to ReturnCall. Calculate zips the parallel arrays into one item per id, waits
 * for the API response and writes the rows through a table operation. On every failure path, the
 * previously used output range is cleared first, sized by the field count and orientation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using Common.TableExtensions;
using DataHubAdapter;
using RennoTra.EfirFunctions;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;

using Efir.DataHub.Models.Requests.V2.Bond;

namespace RennoTra.ElrolorFunctions
{
    class BondCalcMultiFunction: BaseTableFunction
    {
        /// <summary>
        /// These fields are left out of the default field set, but they can still be requested by
        /// naming them in Fields.
        /// </summary>
        private static readonly string[] _nonDefault = ["accrint_at_date", "faceval_at_date"];
        /// <summary>
        /// Holds the default field set, used when Fields is empty or "*": all property names of
        /// ICalculateBondFields except _nonDefault, compared without regard to case.
        /// </summary>
        private static readonly string[] _allFields = typeof(ICalculateBondFields).GetExactPropertyNames().Except(_nonDefault, StringComparer.InvariantCultureIgnoreCase).ToArray();

        private readonly IBondApi _bondApi;
        public BondCalcMultiFunction(FunctionRequirements requirements, IBondApi bondApi, IOperationsFactory factory) : base(requirements, factory)
        {
            _bondApi = bondApi;
        }

        /// <summary>
        /// The object-typed properties hold the raw Excel arguments as the parser fills them. The
        /// typed arrays below them stay unset until GetArgumentsErrors converts the raw values.
        /// </summary>
        private class BondCalcMultiRequest : ExcelInvokeParams, IOriented
        {
            public string[] Ids { get; set; }
            public DateTime Date { get; set; }
            public object Values { get; set; }
            public object ValueTypes { get; set; }
            public string[] Fields { get; set; }
            public CalculateBondPeriods Periods { get; set; }
            public object UsePayDates { get; set; }
            public object IsCloseRegisters { get; set; }
            public object TaxModels { get; set; }
            public object Commissions { get; set; }
            public object CouponRates { get; set; }
            public object CouponDates { get; set; }

            public ShowHeader ShowHeader { get; set; }
            public Orientation Orientation { get; set; }
            public decimal?[] ValuesDec { get; set; }
            public CalculateBondValueType[] ValueTypesTyped { get; set; }
            public bool[] UsePayDatesBool { get; set; }
            public bool[] IsCloseRegistersBool { get; set; }
            public int[] TaxModelsInt { get; set; }
            public decimal?[] CommissionsDec { get; set; }
            public decimal?[][] CouponRatesDec { get; set; }
            public DateTime[][] CouponDatesDate { get; set; }
        }
        [ExcelFunction(Description = "Рассчитывает доходности и дюрации по группе инструментов", Category = "ELROLOR Functions", IsVolatile = false)]
        public object BondCalcMulti(
            [ExcelArgument(Name = "Ids", Description = "Идентификаторы инструментов: ISIN, RegCode, NRD", AllowReference = true)] object ids,
            [ExcelArgument(Name = "Date", Description = "Дата расчета", AllowReference = true)] object date,
            [ExcelArgument(Name = "Values", Description = "Значения цен для каждого инструмента (в % номинала) или доходности (в % годовых)")] object values,
            [ExcelArgument(Name = "Value Types", Description = "(необязательный) Типы значений в массиве Values:\n0 - net price, 1 - gross price, 2 - YTM, 3 - YTO, \n10 - чистая цена в валюте номинала, 11 - полная цена в валюте номинала.", AllowReference = true)] [DefaultValue(null)] object valueTypes,
            [ExcelArgument(Name = "Use Pay Dates", Description = "(необязательный) Признаки необходимости использовать дату фактического платежа вместо даты окончания купона", AllowReference = true)] [DefaultValue(null)] object usePayDates,
            [ExcelArgument(Name = "Is Close Registers", Description = "(необязательный) Расчёт НКД вести не на дату окончания купона, а на дату фиксации реестра получателей", AllowReference = true)] [DefaultValue(null)] object isCloseRegisters,
            [ExcelArgument(Name = "Tax Models", Description = "(необязательный) Номера модели налогообложения", AllowReference = true)] [DefaultValue(null)] object taxModels,
            [ExcelArgument(Name = "Commissions", Description = "(необязательный) Размеры комиссий, по умолчанию 0", AllowReference = true)] [DefaultValue(null)] object commissions,
            [ExcelArgument(Name = "Fields", Description = "(необязательный) Набор полей для выгрузки", AllowReference = true)] [DefaultValue(null)] object fields,
            [ExcelArgument(Name = "Periods", Description = "(необязательный) Периоды расчета:\n0 - до погашения и ближайшей оферты, 1 - сводная,\n2 - до погашения, 3 - до погашения и до всех оставшихся оферт", AllowReference = true)] [DefaultValue(CalculateBondPeriods.ToMaturityAndOffer)] object periods,
            [ExcelArgument(Name = "Coupon Rates", Description = "Значения неизвестных купонов: -1 - новые купоны равны последнему;\nСтавки в % годовых для новых купонов;\n" +
                "Массивы ставок купонов в % годовых", AllowReference = true)] [DefaultValue(null)] object couponRates,
            [ExcelArgument(Name = "Coupon Dates", Description = "Для массивов ставок Coupon Rates задает даты купонов", AllowReference = true)] [DefaultValue(null)] object couponDates,
            [ExcelArgument(Name = "Show header", Description = "(необязательный) Отображать заголовки полей (0 (по умолчанию) - не отображать, 1 - коды, 2 - названия)")][DefaultValue(ShowHeader.None)] object showHeader,
            [ExcelArgument(Name = "Orientation", Description = "(необязательный) Ориентация таблицы (0 (по умолчанию) - вертикальная, 1 - горизонтальная)")][DefaultValue(Orientation.Vertical)] object orientation)
        {
            var prepared = PrepareCall(MethodBase.GetCurrentMethod(), ids, date, values,
                valueTypes, usePayDates, isCloseRegisters, taxModels, commissions, fields,
                periods, couponRates, couponDates, showHeader, orientation);
            if (prepared.HasError)
            {

                return prepared.Error;
            }
            var success = BaseParamsParser.TryCreateRequest(prepared, out BondCalcMultiRequest request,
                getWsRange: true);
            // Fields is assigned before the success check because ClearUsedRange reads
            // Fields.Length on the error paths as well. Distinct drops repeats, such as a
            // user-supplied "Id" next to the one GetFieldsIds prepends.
            request.Fields = GetFieldsIds().Distinct().ToArray();
            if (!success)
            {
                ClearUsedRange(request);
                return ErrorReport(request);
            }
            var error = GetArgumentsErrors();
            if (error.HasValue)
            {
                ClearUsedRange(request);
                return error;
            }
            return ReturnCall(prepared, request,
                () => Calculate(request));

            // Converts the optional raw arguments into typed arrays and validates their sizes. It
            // returns an ExcelError to show in the cell, or null when calculation may proceed.
            ExcelError? GetArgumentsErrors()
            {
                if(request.Values.IsMissing())
                {
                    return GenericError(prepared, "Аргумент Values не указан");
                }
                // ParseArray turns a single scalar into one copy per id, so a lone value applies
                // to every instrument.
                request.ValuesDec = ParseArray<decimal?>(request, request.Values);
                request.UsePayDatesBool = ParseArray<bool>(request, request.UsePayDates);
                request.IsCloseRegistersBool = ParseArray<bool>(request, request.IsCloseRegisters);
                request.CommissionsDec = ParseArray<decimal?>(request, request.Commissions);
                request.TaxModelsInt = ParseArray<int>(request, request.TaxModels);
                // Value types arrive as integers and are cast straight to CalculateBondValueType.
                request.ValueTypesTyped = ParseArray<int>(request, request.ValueTypes)?.Select(v => (CalculateBondValueType)v).ToArray();
                // Every listed array must either match Ids in length or hold at most one element.
                // On a mismatch, TestSignleArrayArgument records the error on the request, and
                // ErrorReport then returns it.
                if (!TestSignleArrayArgument(request.ValuesDec, "Values") ||
                    !TestSignleArrayArgument(request.ValueTypesTyped, "Value Types") ||
                    !TestSignleArrayArgument(request.UsePayDatesBool, "Use Pay Dates") ||
                    !TestSignleArrayArgument(request.IsCloseRegistersBool, "Is Close Registers") ||
                    !TestSignleArrayArgument(request.CommissionsDec, "Commissions"))
                {
                    return ErrorReport(request) as ExcelError?;
                }
                // Coupon forecasts are parsed only when both Coupon Rates and Coupon Dates read as
                // string arrays. Each cell holds one instrument's list, separated by semicolons,
                // which are rewritten as commas before the cell is parsed as an array.
                if(request.TryParse(couponRates, out string[] couponRatesStr) && 
                    request.TryParse(couponDates, out string[] couponDatesStr))
                {
                    // A cell that fails to parse or yields an empty array becomes null, and
                    // NoNulls drops it. The length checks below therefore compare only the cells
                    // that survived.
                    request.CouponRatesDec = couponRatesStr.Select(v => 
                    {
                        var parsed = request.TryParse(v.Replace(';', ','), out decimal?[] val);
                        if (!parsed || val == null || val.Length == 0)
                        {
                            return null;
                        }
                        return val;
                    }).NoNulls().ToArray();
                    // A dates cell is read as an array first; failing that, a single date is
                    // wrapped into a one-element array.
                    request.CouponDatesDate = couponDatesStr.Select(v => 
                    {
                        if(request.TryParse(v.Replace(';', ','), out DateTime[] val))
                        {
                            return val;
                        }
                        if(request.TryParse(v, out DateTime val1))
                        {
                            return new DateTime[] { val1 };
                        }
                        return null;
                    }).NoNulls().ToArray();
                    // Rates and dates are paired by position, so both collections must have the
                    // same count. Both must also match Ids, one forecast per instrument.
                    if(request.CouponRatesDec.Length != request.CouponDatesDate.Length)
                    {
                        return GenericError(request.CallInfo, "Размеры массивов Coupon Rates и Coupon Dates не совпадают");
                    }
                    if(request.CouponRatesDec.Length != request.Ids.Length)
                    {
                        return GenericError(request.CallInfo, "Размеры массивов Ids и Coupon Rates или Coupon Dates не совпадают");
                    }
                }
                return null;
            }

            // A null array means the argument was omitted and passes. Lengths 0 and 1 also pass,
            // so with 3 ids, arrays of length 3, 1 or 0 are accepted and length 2 fails.
            bool TestSignleArrayArgument(Array arr, string arrName)
            {
                if (arr == null)
                {
                    return true;
                }
                if (request.Ids.Length == arr.Length || arr.Length <= 1)
                {
                    return true;
                }
                return request.SetGenericError("Размеры массивов Ids и " + arrName + " не совпадают");
            }

            // With no fields or "*", the default set is used. Otherwise "Id" is prepended so every
            // output row can be matched to its instrument.
            IEnumerable<string> GetFieldsIds()
            {
                if (!request.Fields.HasAny())
                {
                    return _allFields;
                }
                if (request.Fields[0] == "*")
                {
                    return _allFields;
                }
                return new[] { "Id" }.Concat(request.Fields);
            }
        }

        /// <summary>
        /// Tries the argument as an array first, then as a single value. The single value is
        /// broadcast to one copy per id; for example, a commission of 0.1 with 3 ids gives [0.1,
        /// 0.1, 0.1]. Null means neither form parsed.
        /// </summary>
        private static T[] ParseArray<T>(BondCalcMultiRequest request, object val)
        {
            if(!BaseParamsParser.TryParse<T[]>(val, out var res))
            {
                if(!BaseParamsParser.TryParse<T>(val, out var val1))
                {
                    return null;
                }
                return CloneFirstValue(request, new[] { val1 });
            }
            return res;
        }
        /// <summary>
        /// An empty or null array is returned unchanged. Otherwise the result has exactly
        /// Ids.Length elements, each equal to the first.
        /// </summary>
        static T[] CloneFirstValue<T>(BondCalcMultiRequest request, T[] arr)
        {
            if (!arr.HasAny())
            {
                return arr;
            }
            return request.Ids.Select(id => arr[0]).ToArray();
        }

        private object Calculate(BondCalcMultiRequest request)
        {
            // Old output is cleared before the new table is written, so leftovers from a larger
            // earlier result do not remain.
            ClearUsedRange(request);
            var target = new TableDefinition<ICalculateBondFields>(CalculateReq())
            {
                Orientation = request.Orientation,
                ShowHeader = request.ShowHeader,
                Fields = request.Fields.Select(f => BondCalcProvider.MapBondFieldToDatahub(f))
            };
            // If the table would cover a range recorded on the request, an intersection error is
            // returned instead of writing over it.
            if (request.IntersectsWith(target.GetEntireRange(request.Caller)))
            {
                return IntersectionError(request.CallInfo);
            }
            return target.RowsToTableOperation(request.Caller, Factory);

            IEnumerable<EfirFunctions.CalculateBondFieldsEx> CalculateReq()
            {
                // Builds one forecast list per instrument by pairing each date array with its rate
                // array. Both branches create the same objects and differ only in which array
                // leads the zip, chosen by whether the raw CouponRates argument is null.
                var fc = request.CouponRates == null ? 
                    request.CouponDatesDate.ZipNull(request.CouponRatesDec,
                    (date, rate) => date.ZipNull(rate, (d, r) => new CalculateBondMultiForecast() { 
                        couponDate = d, couponRate = r})) :
                    request.CouponRatesDec.ZipNull(request.CouponDatesDate,
                    (rate, date) => rate.ZipNull(date, (r, d) => new CalculateBondMultiForecast() { 
                        couponDate = d, couponRate = r}));
                // The batch request zips Ids with each typed array in turn, so item i takes
                // element i of every array that was supplied.
                var req = new CalculateBondMultiRequest()
                {
                    date = request.Date,
                    fields = request.Fields.Select(f => BondCalcProvider.MapBondFieldToDatahub(f)),
                    periods = request.Periods,
                    items = request.Ids.ZipNull(request.ValuesDec, (id, value) => new CalculateBondMultiRequestItem()
                    {
                        id = id,
                        value = value ?? 0
                    }).ZipNull(request.ValueTypesTyped, (item, value) =>
                    {
                        item.valueType = value;
                        return item;
                    }
                    ).ZipNull(request.UsePayDatesBool, (item, value) =>
                    {
                        item.usePayDate = value;
                        return item;
                    }).ZipNull(request.IsCloseRegistersBool, (item, value) =>
                    {
                        item.isCloseRegister = value;
                        return item;
                    }).ZipNull(request.TaxModelsInt, (item, value) => 
                    {
                        item.taxModel = value;
                        return item;
                    }).ZipNull(request.CommissionsDec, (item, value) => 
                    {
                        item.commission = value;
                        return item;
                    }).ZipNull(fc, (item, forecast) =>
                    {
                        // A missing forecast leaves couponForecasts null for that item.
                        item.couponForecasts = forecast?.ToArray();
                        return item;
                    }).ToArray(),
                };
                // The async API call is run on the thread pool and waited on through Result, so
                // the worksheet function returns only after the response arrives.
                var resp = Task.Run(async () => await _bondApi.CalculateBondMultiAsync<CalculateBondMultiResponseEx>(req).ValueOrThrow()).Result;
                if (resp == null)
                {
                    // A null response records an error on the request and produces no rows.
                    request.SetGenericError("Ошибка получения данных по доходности по группе инструментов");
                    return [];
                }
                // Each response entry's id is copied into its data rows, so the Id column is
                // filled for every row.
                resp.ForEach(r => r.dataList.ForEach(f => 
                {
                    f.Id = r.id;
                }));
                // Rows come out in the order of the requested Ids. Only the first response entry
                // per id is used. An id that is absent from the response still gets one row
                // carrying just its Id, so the table keeps one block per requested instrument.
                return request.Ids.SelectMany(id => resp.FirstOrDefault(v => v.id == id)?.dataList ?? [new() { Id = id }]);
            }
        }

        /// <summary>
        /// Passes the field count as the first size argument in vertical orientation and as the
        /// second in horizontal orientation, matching how the table lays out its fields.
        /// </summary>
        private void ClearUsedRange(BondCalcMultiRequest request)
        {
            if(request.Orientation == Orientation.Vertical)
            {
                request.ClearUsedRange(Factory, request.Fields.Length, 0);
                return;
            }
            request.ClearUsedRange(Factory, 0, request.Fields.Length);
        }
    }
}
