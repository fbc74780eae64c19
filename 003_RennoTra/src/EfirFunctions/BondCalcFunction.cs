/*
 * Provides two Excel worksheet functions that compute bond prices, yields and durations through a
 * remote bond calculation API, and either return the figures as an array or write them onto the
 * sheet as tables. A call flows from BondCalc or BondCalcAdv through PrepareCall into
 * TryParseParameters. That step builds a BondCalcRequest, sizes and clears the auto-clean area,
 * parses coupon forecasts, validates and renames the requested fields, and looks the instrument up
 * in the fintool cache. Calculate then sends the request, renames the fields again for output, and
 * uses GetTables to turn the response rows into table definitions. Those definitions are written
 * by a multi-table operation run as a macro. Fields is rewritten in place at several of these
 * steps, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common;
using Common.RowExtensions;
using Common.TableExtensions;
using DataHubAdapter;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    /// <summary>
    /// Worksheet function host. Both public entry points share one parse path and one calculation
    /// path and differ only in which optional switches the user can pass.
    /// </summary>
    internal class BondCalcFunction : BaseTableFunction
    {
        /// <summary>
        /// Caption suffixes appended to per-period field names in row or column layouts: offer rows
        /// get this one, optionally followed by the offer id.
        /// </summary>
        private const string OfferSuffix = "O";
        private const string MaturitySuffix = "M";
        /// <summary>
        /// API client used by Calculate to run the bond calculation.
        /// </summary>
        private readonly IBondApi _bondApi;
        /// <summary>
        /// Used during parsing only to confirm the instrument id is known before any calculation
        /// request is sent.
        /// </summary>
        private readonly IFinToolCache _finToolCache;

        public BondCalcFunction(FunctionRequirements requirements, IBondApi bondApi,
            IFinToolCache finToolCache, IOperationsFactory factory)
            : base(requirements, factory)
        {
            _bondApi = bondApi;
            _finToolCache = finToolCache;
        }

        [ExcelFunction(Description = "Рассчитывает доходности и дюрации",
            Category = "EFIR Functions", IsVolatile = true, IsMacroType = true)]
        // ReSharper disable once MethodOverloadWithOptionalParameter
        public object BondCalc([ExcelArgument(Name = "Id", Description =
                 "Идентификатор инструмента: ISIN, RegCode, NRD, Fintool ID, EFIR or Trade Code",
             AllowReference = true)]
            object id,
            [ExcelArgument(Name = "Date", Description =
                "Дата расчета", AllowReference = true)]
            object date,
            [ExcelArgument(Name = "Value", Description =
                 "Значение цены (в % номинала) или доходности (в % годовых)")]
            object value,
            [ExcelArgument(Name = "Value Type", AllowReference = true, Description =
                 "(необязательный) Тип значения в аргументе Value:\n" +
                 "0 - net price, 1 - gross price, 2 - YTM, 3 - YTO, \n" +
                 "10 - чистая цена в валюте номинала, 11 - полная цена в валюте номинала.")]
            [DefaultValue(CalculateBondValueType.NetPrice)]
            object valueType,
            [ExcelArgument(Name = "Rate New %", AllowReference = true, Description =
                 "(необязательный) Ставка (в % годовых) для неизвестных купонов.\n" +
                 "Пример: 15,9% заводится как 15,9")]
            [DefaultValue(null)]
            object rateNew,
            [ExcelArgument(Name = "Fields", Description =
                 "(необязательный) Набор полей для выгрузки", AllowReference = true), AcceptableModel(
                 typeof(ICalculateBondExFields), new[] {"PRICE%", "ACCRINT%", "FULLPRICE%"})]
            [DefaultValue(null)]
            object fields,
            [ExcelArgument(Name = "Periods", AllowReference = true, Description =
                 "(необязательный) Периоды расчета:\n" +
                 "0 - до погашения и ближайшей оферты, 1 - сводная,\n" +
                 "2 - до погашения, 3 - до погашения и до всех оставшихся оферт")]
            [DefaultValue(CalculateBondPeriods.NotSet)]
            object periods,
            [ExcelArgument(Name = "On Xls Sheet", AllowReference = true, Description =
                 "(необязательный) Флаг вывода результатов на лист Excel")]
            [DefaultValue(true)]
            object onXlsSheet,
            [ExcelArgument(Name = "Is String", AllowReference = true, Description =
                 "(необязательный) Выводить результаты в виде:\n" +
                 "0 - таблицы, 1 - строки, 2 - столбца")]
            [DefaultValue(Layout.Table)]
            object isString,
            [ExcelArgument(Name = "Is Show Names", AllowReference = true, Description =
                 "(необязательный) Флаг вывода заголовков полей")]
            [DefaultValue(true)]
            object isShowNames,
            [ExcelArgument(Name = "Auto Clean", AllowReference = true, Description =
                 "(необязательный) Флаг автоматической очистки")]
            [DefaultValue(false)]
            object isAutoClean,
            [ExcelArgument(Name = "Clean Width", AllowReference = true, Description =
                 "(необязательный) Ширина автоматически очищаемой области")]
            [DefaultValue(null)]
            object cleanWidth,
            [ExcelArgument(Name = "Clean Height", AllowReference = true, Description =
                 "(необязательный) Высота автоматически очищаемой области")]
            [DefaultValue(null)]
            object cleanHeight,
            [ExcelArgument(Name = "Coupon Forecast", AllowReference = true, Description =
                 "Значения неизвестных купонов: -1 - новые купоны равны последнему;\n" +
                 "Ставка в % годовых для новых купонов;\nМассив ставок купонов в % годовых")]
            [DefaultValue(null)]
            object couponForecast,
            [ExcelArgument(Name = "Coupon Binding", AllowReference = true, Description =
                 "Для массива ставок Coupon Forecast задает номера или даты купонов. " +
                 "Если задано одно значение, то оно задает номер или дату окончания первого купона из массива")]
            [DefaultValue(null)] object couponBinding)
        {
            // Argument values are passed in the same order as the declared parameters, together
            // with this method's metadata, so defaults and argument attributes can be matched to
            // them. The switches that BondCalc does not expose (pay date, close register, tax,
            // commission) are simply not passed here.
            var call = PrepareCall(MethodBase.GetCurrentMethod(),
                id, date, value, valueType, rateNew, fields, periods,
                onXlsSheet, isString, isShowNames, isAutoClean,
                cleanWidth, cleanHeight, couponForecast, couponBinding);
            if (call.HasError)
                return call.Error;
            // When parsing fails, the error already recorded on the request is reported instead of
            // a value.
            if (!TryParseParameters(call, out var request))
                return ErrorReport(request);
            // Calculate is only deferred here; ReturnCall decides when and how it runs for this
            // call.
            return ReturnCall(call, request, () => Calculate(request));
        }

        [ExcelFunction(HelpTopic = "BondCalc", Description =
                "Рассчитывает доходности и дюрации (имеет дополнительные переключатели)",
            Category = "EFIR Functions", IsVolatile = true, IsMacroType = true)]
        // ReSharper disable once MethodOverloadWithOptionalParameter
        public object BondCalcAdv([ExcelArgument(Name = "Id", Description =
                 "Идентификатор инструмента: ISIN, RegCode, NRD, Fintool ID, EFIR or Trade Code",
             AllowReference = true)]
            object id,
            [ExcelArgument(Name = "Date", Description =
                "Дата расчета", AllowReference = true)]
            object date,
            [ExcelArgument(Name = "Value", Description =
                "Значение цены (в % номинала) или доходности (в % годовых)", AllowReference = true)]
            object value,
            [ExcelArgument(Name = "Value Type", AllowReference = true, Description =
                 "(необязательный) Тип значения в аргументе Value:\n" +
                 "0 - net price, 1 - gross price, 2 - YTM, 3 - YTO, \n" +
                 "10 - чистая цена в валюте номинала, 11 - полная цена в валюте номинала.")]
            [DefaultValue(CalculateBondValueType.NetPrice)]
            object valueType,
            [ExcelArgument(Name = "Rate New %", AllowReference = true, Description =
                 "(необязательный) Ставка (в % годовых) для неизвестных купонов.\n" +
                 "Пример: 15,9% заводится как 15,9")]
            [DefaultValue(null)]
            object rateNew,
            [ExcelArgument(Name = "Fields", Description =
                 "(необязательный) Набор полей для выгрузки", AllowReference = true)]
            [DefaultValue(null)]
            [AcceptableModel(typeof(ICalculateBondExFields), new[] {"PRICE%", "ACCRINT%", "FULLPRICE%"})]
            object fields,
            [ExcelArgument(Name = "Periods", AllowReference = true, Description =
                 "(необязательный) Периоды расчета:\n" +
                 "0 - до погашения и ближайшей оферты, 1 - сводная,\n" +
                 "2 - до погашения, 3 - до погашения и до всех оставшихся оферт")]
            [DefaultValue(CalculateBondPeriods.NotSet)]
            object periods,
            [ExcelArgument(Name = "Use Pay Date", AllowReference = true, Description =
                 "(необязательный) Флаг использования даты платежа, в качестве даты события (купона или амортизации)")]
            [DefaultValue(false)]
            object usePayDate,
            [ExcelArgument(Name = "Is Close Register", AllowReference = true, Description =
                 "(необязательный) Флаг использования дат закрытия реестра")]
            [DefaultValue(false)]
            object isCloseRegister,
            [ExcelArgument(Name = "Tax", AllowReference = true, Description =
                 "(необязательный) Номер модели налогообложения. 0 - не учитывать налоговые выплаты.")]
            [DefaultValue(TaxModel.IgnoreTaxPayments)]
            object taxModel,
            [ExcelArgument(Name = "Commission", AllowReference = true, Description =
                 "(необязательный) Комиссия")]
            [DefaultValue(null)]
            object commission,
            [ExcelArgument(Name = "On Xls Sheet", AllowReference = true, Description =
                 "(необязательный) Флаг вывода результатов на лист Excel")]
            [DefaultValue(true)]
            object onXlsSheet,
            [ExcelArgument(Name = "Is String", AllowReference = true, Description =
                 "(необязательный) Выводить результаты в виде:\n" +
                 "0 - таблицы, 1 - строки, 2 - столбца")]
            [DefaultValue(Layout.Table)]
            object isString,
            [ExcelArgument(Name = "Is Show Names", AllowReference = true, Description =
                 "(необязательный) Флаг вывода заголовков полей")]
            [DefaultValue(true)]
            object isShowNames,
            [ExcelArgument(Name = "Auto Clean", AllowReference = true, Description =
                 "(необязательный) Флаг автоматической очистки")]
            [DefaultValue(false)]
            object isAutoClean,
            [ExcelArgument(Name = "Clean Width", AllowReference = true, Description =
                 "(необязательный) Ширина автоматически очищаемой области")]
            [DefaultValue(null)]
            object cleanWidth,
            [ExcelArgument(Name = "Clean Height", AllowReference = true, Description =
                 "(необязательный) Высота автоматически очищаемой области")]
            [DefaultValue(null)]
            object cleanHeight,
            [ExcelArgument(Name = "Coupon Forecast", AllowReference = true, Description =
                 "Значения неизвестных купонов: -1 - новые купоны равны последнему;\n" +
                 "Ставка в % годовых для новых купонов;\nМассив ставок купонов в % годовых")]
            [DefaultValue(null)]
            object couponForecast,
            [ExcelArgument(Name = "Coupon Binding", AllowReference = true, Description =
                 "Для Массива ставок Coupon Forecast задает номера или даты купонов. " +
                 "Если задано одно значение, то оно задает номер или дату окончания первого купона из Массива")]
            [DefaultValue(null)] object couponBinding)
        {
            // Same pipeline as BondCalc, with four extra switches inserted after periods. The
            // argument order here must stay in step with the parameter list.
            var call = PrepareCall(MethodBase.GetCurrentMethod(),
                id, date, value, valueType, rateNew, fields, periods, usePayDate,
                isCloseRegister, taxModel, commission, onXlsSheet, isString, isShowNames,
                isAutoClean, cleanWidth, cleanHeight, couponForecast, couponBinding);
            if (call.HasError)
                return call.Error;
            if (!TryParseParameters(call, out var request))
                return ErrorReport(request);
            return ReturnCall(call, request, () => Calculate(request));
        }

        /// <summary>
        /// Returns false whenever an error has been recorded on the request or the call. On
        /// success, request.Fields holds either an empty array (for "*"), the mapped names, or
        /// whatever the parser left when no fields were given.
        /// </summary>
        private bool TryParseParameters(CallInfo prepared, out BondCalcRequest request)
        {
            MarkFunctionAsNonVolatile();
            var isValid = BaseParamsParser.TryCreateRequest(prepared, out request, true, false);
            // Clean size has to be filled before ClearSheetArea, which skips clearing when either
            // dimension is not positive. The area is cleared even if the checks below then fail.
            request.SetCleanSize();
            ClearSheetArea(request);
            // Forecast parsing runs only after the base request is valid, because it reads values
            // from that request.
            if (!isValid || !Forecast.ParseForecast(request))
                return false;

            // Validation runs on the names as the user typed them, before the mapping below
            // rewrites Fields.
            var invalidFields = CheckFields(request.Fields)?.ToList();
            if (invalidFields.HasAny())
                return request.SetGenericError("Указаны некорректные поля: " + invalidFields.Join(", "));

            // переводим запрошенные поля из обозначения спецификации в обозначения DataHub'a
            // когда запрошенных полей нет, возьмем все и так в Datahub'e
            if (request.Fields.HasAny())
                request.Fields = request.Fields[0] == "*"
                    ? new string[0]
                    : request.Fields.Select(BondCalcProvider.MapDatahubFieldToBondField).ToArray();

            // если запршено вывести на лист, то пользовательские поля всегда идут после основных
            if (request.IsString != Layout.Table && !CheckCommonFieldsLocation(request.Fields))
            {
                GenericError(prepared, "Указанная последовательность полей недопустима. " +
                                       "Общие поля должны быть перечислены в начале списка или в конце него.");
                return false;
            }

            // The cached instrument record is discarded; only whether the id exists matters here.
            if (_finToolCache.TryFindItem(request.Id, out SelectFintoolCacheFieldsEx _))
                return true;

            request.SetGenericError(BaseParamsParser.NotFoundInstrumentId(new[] {request.Id}));
            return false;
        }

        // все общие поля должны быть перечислены в начале списка или в конце него
        private static bool CheckCommonFieldsLocation(string[] fields)
        {
            // A "*" request, or a null field list, places no constraint on order. An empty array
            // (what "*" becomes) also passes, because the loop never runs.
            if (fields == null || fields.Contains("*"))
                return true;
            // Each index stays -1 when no field of that kind is present. With -1, the comparisons
            // below cannot both hold, so a list made only of common fields, or only of other
            // fields, always passes.
            var firstCommonIndex = -1;
            var lastCommonIndex = -1;
            var firstPartIndex = -1;
            var lastPartIndex = -1;
            for (var i = 0; i < fields.Length; i++)
            {
                if (BondCalcProvider.CommonFields.Contains(fields[i]))
                {
                    if (firstCommonIndex < 0)
                        firstCommonIndex = i;
                    if (lastCommonIndex < i)
                        lastCommonIndex = i;
                }
                else
                {
                    if (firstPartIndex < 0)
                        firstPartIndex = i;
                    if (lastPartIndex < i)
                        lastPartIndex = i;
                }
            }

            // запрошенные индексы на последовательность:
            // если существует индекс, внутри блока общих полей, получим несоответствие
            if (firstPartIndex < firstCommonIndex && lastPartIndex > firstCommonIndex)
                return false;
            // Worked cases, with C a common field and P any other field. For [P,C,P],
            // firstCommon=1 and the parts span 0..2, so the first test rejects the list. For
            // [C,C,P], firstPart=2 is never below lastCommon=1, so the list passes. For [C,P,C],
            // firstPart=1 is not below firstCommon=0 and lastPart=1 is not above lastCommon=2, so
            // it passes as well.
            if (firstPartIndex < lastCommonIndex && lastPartIndex > lastCommonIndex)
                return false;
            // The list is accepted unless non-common fields appear both before and after either
            // end of the common block.
            return true;
        }

        /// <summary>
        /// Returns the requested names that are not properties of ICalculateBondExFields, or null
        /// when nothing was requested. The result is lazy, so it is evaluated only when the caller
        /// enumerates it.
        /// </summary>
        private static IEnumerable<string> CheckFields(IEnumerable<string> fields)
        {
            if (!fields.HasAny())
                return null;
            // Each name is first mapped, and then the dot that follows a leading run of letters or
            // underscores is removed, so "abc.def" is compared as "abcdef". Matching is
            // case-insensitive only inside the regex; the final comparison depends on NotIn.
            var normalFields = fields.Select(f => Regex.Replace(BondCalcProvider.MapBondFieldToDatahub(f), @"(^[a-z_]+)\.", "$1",
                RegexOptions.IgnoreCase));
            // The accepted field set is exactly the property list of ICalculateBondExFields, so
            // adding a property there makes a new field valid.
            var pulledProperties = typeof(ICalculateBondExFields).GetPropertyNames();
            return normalFields.NotIn(pulledProperties);
        }

        /// <summary>
        /// Response row type handed to the bond API. It combines the library model with the local
        /// field interface so the table definitions can read rows through ICalculateBondExFields.
        /// </summary>
        private class CalculateBondExFieldsExt : CalculateBondExFields, ICalculateBondExFields
        {
            /// <summary>
            /// Built once per type from the interface's property names. Calculate uses it as the
            /// full field list when the user requested none.
            /// </summary>
            private static readonly string[] _fields = typeof(ICalculateBondExFields)
                .GetPropertyNames().ToArray();

            /// <summary>
            /// Maps each property name to its ExcelColumn attribute. GetTables uses the attribute
            /// Name as the cell comment for a column, and a name missing from the map gives a null
            /// comment.
            /// </summary>
            private static readonly Dictionary<string, ExcelColumnAttribute> _columns =
                ExcelTableReader.GetNameToCaptionMap(typeof(ICalculateBondExFields));

            public static string[] GetFields()
            {
                return _fields;
            }

            public static Dictionary<string, ExcelColumnAttribute> GetColumns()
            {
                return _columns;
            }
        }

        /// <summary>
        /// Declares every field this function accepts and its Excel caption. Both CheckFields and
        /// the AcceptableModel attribute on the Fields argument are driven by it.
        /// </summary>
        private interface ICalculateBondExFields : IExcelRow, IFields
        {
            [ExcelColumn("Чистая цена, % ном.")]
            decimal? price_pct { get; set; }

            [ExcelColumn("НКД, % ном.")]
            decimal? accrint_pct { get; set; }

            [ExcelColumn("Полная цена, % ном.")]
            decimal? fullprice_pct { get; set; }

            [ExcelColumn("Валюта номинала")]
            string facevalcur { get; set; }

            [ExcelColumn("Чистая цена, в валюте номинала")]
            decimal? price { get; set; }

            [ExcelColumn("НКД, в валюте номинала")]
            decimal? accrint { get; set; }

            [ExcelColumn("Полная цена, в валюте номинала")]
            decimal? fullprice { get; set; }

            [ExcelColumn("Текущий остаточный номинал в валюте номинала")]
            decimal? cfaceval { get; set; }

            [ExcelColumn("Дата погашения или соответствующей оферты")]
            DateTime? date { get; set; }

            [ExcelColumn("Доходность эффективная, % год.")]
            decimal? yield { get; set; }

            [ExcelColumn("Дюрация, дней")]
            int? dur { get; set; }

            [ExcelColumn("Дюрация модифицированная, %")]
            decimal? durmd { get; set; }

            [ExcelColumn("Выпуклость, %")]
            decimal? convx { get; set; }

            [ExcelColumn("Price Value per Basis Point")]
            decimal? pvbp { get; set; }

            [ExcelColumn("Доходность текущая, % год.")]
            decimal? cyield { get; set; }

            [ExcelColumn("Доходность простая, % год.")]
            decimal? syield { get; set; }

            [ExcelColumn("НКД на дату возможного погашения")]
            decimal? accrint_at_date { get; set; }

            [ExcelColumn("Номинал на дату возможного погашения")]
            decimal? faceval_at_date { get; set; }
        }

        /// <summary>
        /// Numeric values match the 0/1/2 codes of the "Is String" argument. Table and Row produce
        /// horizontal output; Column produces vertical output.
        /// </summary>
        private enum Layout
        {
            Table = 0,
            Row = 1,
            Column = 2
        }

        /// <summary>
        /// Sent to the API as its integer value through the cast in Calculate, so the numbers must
        /// match what the service expects.
        /// </summary>
        private enum TaxModel
        {
            IgnoreTaxPayments = 0,
            Use13pctModel = 1
        }

        #region Calculate

        /// <summary>
        /// Holds the parsed worksheet arguments. Its property names line up with the function
        /// parameters, and Fields is overwritten during parsing and again in Calculate.
        /// </summary>
        private class BondCalcRequest : ExcelInvokeParams, IForecast
        {
            public string Id { get; set; }
            public DateTime Date { get; set; }
            public decimal Value { get; set; }
            public CalculateBondValueType? ValueType { get; set; }
            public decimal? RateNew { get; set; }
            public string[] Fields { get; set; }
            public CalculateBondPeriods Periods { get; set; }
            public bool UsePayDate { get; set; }
            public bool IsCloseRegister { get; set; }
            public TaxModel? TaxModel { get; set; }
            public decimal? Commission { get; set; }
            public bool OnXlsSheet { get; set; }
            public Layout IsString { get; set; }
            public bool IsShowNames { get; set; }
            public bool IsAutoClean { get; set; }
            public int CleanWidth { get; set; }
            public int CleanHeight { get; set; }
            public object CouponForecast { get; set; }
            /// <summary>
            /// Calculate sends a coupon forecast and binding only when this array has elements.
            /// CouponForecast and CouponBinding keep the raw worksheet values.
            /// </summary>
            public double[] Forecasts { get; set; }
            public object CouponBinding { get; set; }
            public int[] CouponNumbers { get; set; }
            public DateTime[] CouponDates { get; set; }

            /// <summary>
            /// Only non-positive sizes are replaced. An explicit Clean Width or Clean Height of 1
            /// or more from the user is kept as given.
            /// </summary>
            public void SetCleanSize()
            {
                if (CleanWidth <= 0)
                    CleanWidth = GetCleanWidth();
                if (CleanHeight <= 0)
                    CleanHeight = GetCleanHeight();

                int GetCleanWidth()
                {
                    switch (IsString)
                    {
                        case Layout.Table:
                            // Width is the number of columns needed to show every common and
                            // per-period field once.
                            return BondCalcProvider.CommonFields.Count + BondCalcProvider.PeculiarFields.Count;
                        case Layout.Row:
                            // Row layout repeats the per-period fields up to 11 times, once per
                            // period table. For example, with 3 common and 4 per-period fields the
                            // width is 3 + 11*4 = 47.
                            return BondCalcProvider.CommonFields.Count +
                                11 * BondCalcProvider.PeculiarFields.Count;
                        case Layout.Column:
                            return IsShowNames ? 2 : 1;
                        default:
                            return 0;
                    }
                }

                int GetCleanHeight()
                {
                    switch (IsString)
                    {
                        case Layout.Table:
                            // Maturity plus all offers can yield up to 11 result rows, plus one
                            // header row when names are shown.
                            if (Periods == CalculateBondPeriods.ForMaturityAndExcercices)
                                return IsShowNames ? 12 : 11;
                            if (Periods == CalculateBondPeriods.ForMaturity ||
                                Periods == CalculateBondPeriods.Summary)
                                return IsShowNames ? 2 : 1;
                            // The remaining period modes give maturity plus nearest offer, which
                            // is two rows plus an optional header.
                            return IsShowNames ? 3 : 2;
                        case Layout.Row:
                            return IsShowNames ? 2 : 1;
                        case Layout.Column:
                            // Column layout mirrors Row layout with width and height swapped.
                            return BondCalcProvider.CommonFields.Count +
                                11 * BondCalcProvider.PeculiarFields.Count;
                        default:
                            return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after parsing has succeeded. Returns an error value, an array of values, or the
        /// first value written to the sheet.
        /// </summary>
        private object Calculate(BondCalcRequest request)
        {
            // выделяем запрошенную информацию от датахаба
            var fields = GetFields(request);
            // Fields sent to the API have IS_OFFER and OFFER_ID prepended (see GetFields), or are
            // null when nothing was requested.
            var req = new CalculateBondExRequestExt
            {
                id = request.Id,
                date = request.Date,
                value = request.Value,
                valueType = request.ValueType,
                fields = fields,
                periods = request.Periods,
                usePayDate = request.UsePayDate,
                isCloseRegister = request.IsCloseRegister,
                taxModel = (int?) request.TaxModel,
                commission = request.Commission,
                RateNew = request.RateNew
            };
            // Forecast and binding are attached only when forecast rates were parsed. Otherwise
            // both stay unset on the API request.
            if (request.Forecasts.HasAny())
            {
                req.couponForecast = Forecast.GetForecast(request);
                req.couponBinding = Forecast.GetBinding(request);
            }
            // The async API call runs on the thread pool and is then waited on synchronously,
            // because the worksheet function has to return a value directly.
            var resp = Task.Run(async () =>
                await _bondApi.CalculateBondExAsync<CalculateBondExFieldsExt>(req).ValueOrNull(request.CallInfo.Logger,
                    "Calculate")).Result;
            // A null response is the only failure case checked here. An empty response continues
            // to the output code.
            if (resp == null)
                return GenericError(request.CallInfo, "Ошибка получения данных доходности и дюрации");

            // если общих полей нет в Datahub-запросе, то бирже они все-равно нужны
            // отсылаемые и запрошенные названия могут отличаться - фиксируем результат приведения ниже
            // (Общие генерируются всегда при выводе таблицей)
            request.Fields = request.Fields.HasAny()
                ? request.Fields.Select(f => BondCalcProvider.MapBondFieldToDatahub(f)).ToArray()
                : CalculateBondExFieldsExt.GetFields();

            // Off-sheet output returns the raw values for the final field list, with dates turned
            // into "dd.MM.yyyy" strings.
            if (!request.OnXlsSheet)
                return resp.GetValuesArray(request.Fields).ConvertDates("dd.MM.yyyy");

            if (!resp.Any() && !request.OnXlsSheet)
                return new object[0, 0];

            // Table and Row both count as horizontal. Each table definition below is given the
            // opposite orientation.
            var orientation = request.IsString == Layout.Row || request.IsString == Layout.Table
                ? Orientation.Horizontal
                : Orientation.Vertical;
            var tables = GetTables(request, resp, orientation);
            var operation = Factory.MultiTableOperation(request.Caller, tables);
            operation.Orientation = orientation;
            operation.PrepareOperations();

            // If the area the tables would cover includes the calling cell, nothing is written and
            // an intersection error is returned.
            if (request.IntersectsWith(operation.Operations.GetEntireArea()))
                return IntersectionError(request.CallInfo);

            // Writing the tables needs macro rights, which is why both functions are declared
            // IsMacroType.
            operation.PerformOperationAsMacro();

            // The cell holding the formula shows the first value of the first table, or an empty
            // string when there is no table or no value.
            return tables.FirstOrDefault()?.GetFirstValue("") ?? "";
        }

        /// <summary>
        /// Builds either several small tables (row or column layout) or one table holding all
        /// response rows (table layout). Field names here are the mapped names that Calculate
        /// stored back into request.Fields.
        /// </summary>
        private static List<ITableDefinition> GetTables(BondCalcRequest request,
            IEnumerable<CalculateBondExFieldsExt> resp, Orientation orientation)
        {
            var showHeader = request.IsShowNames ? ShowHeader.Visible : ShowHeader.Hidden;

            // Keeps only those common fields the user actually asked for, in the order of
            // CommonFields.
            var commonFields = BondCalcProvider.CommonFields
                .Select(f => BondCalcProvider.MapBondFieldToDatahub(f))
                .In(request.Fields).ToList();
            var columns = CalculateBondExFieldsExt.GetColumns();
            // если выводим поля по столбцам, то в любом случае - только те, что заполнены
            // логика вывода строками или таблицей - РАЗНЫЕ (при неполных данных будет заметно например)
            if (request.IsString != Layout.Table)
            {
                // всегда выводим в одном экземпляре. Разделения по смещениям не требуется
                // Если поля не заполнены, то будут пустые ячейки
                var peculiarFields = request.Fields.Where(f => BondCalcProvider.PeculiarFields.ContainsInvariant(f))
                    .ToList();
                var tables = new List<ITableDefinition>();
                // Common fields are the same for every period, so only the first response row is
                // shown, once.
                if (commonFields.Any())
                {
                    var fields = request.Fields.Where(f => commonFields.ContainsInvariant(f));
                    tables.Add(new TableDefinition<ICalculateBondExFields>(resp.Take(1))
                    {
                        Fields = fields,
                        Captions = fields.Select(f => BondCalcProvider.MapDatahubFieldToBondField(f)),
                        Comments = fields.Select(f => columns.TryGetValue(f, out var c) ? c?.Name : null),
                        ShowHeader = showHeader,
                        ShowComments = request.IsShowNames,
                        Orientation = orientation.Opposite()
                    });
                }

                // The offer id is added to captions only when more than one offer row came back.
                // With a single offer the caption stays unnumbered.
                var isManyOffers = resp.Count(row => row.is_offer) > 1;
                if (peculiarFields.Any())
                    tables.AddRange(resp.Select(row =>
                        new TableDefinition<ICalculateBondExFields>(new[] {row})
                        {
                            // One table per response row. For a field named x, the maturity row is
                            // captioned "x.M"; with offers 5 and 7 the offer rows become "x.O5"
                            // and "x.O7"; with one offer it is just "x.O".
                            Fields = peculiarFields,
                            Captions = peculiarFields.Select(f =>
                                !row.is_offer ? f + "." + MaturitySuffix : f + "." + OfferSuffix + (isManyOffers ? row.offer_id?.ToString() : "")),
                            Comments = peculiarFields.Select(f => columns.TryGetValue(f, out var c) ? c?.Name : null),
                            ShowHeader = showHeader,
                            ShowComments = request.IsShowNames,
                            Orientation = orientation.Opposite()
                        }));
                return tables;
            }

            // таблицы выводим только те что в запросе и те что заполнены
            var allfields = commonFields.Concat(BondCalcProvider.PeculiarFields);
            // In table layout, fields that are neither common nor per-period are dropped from the
            // output even when they were requested.
            var fields1 = request.Fields.HasAny()
                ? request.Fields.Where(f => allfields.ContainsInvariant(f)) // только общие и периодо-специфичные
                : allfields; // выведем все поля, которые есть
            // A single table with one line per response row, covering maturity and each offer.
            return new List<ITableDefinition>
            {
                new TableDefinition<ICalculateBondExFields>(resp)
                {
                    Fields = fields1,
                    Captions = fields1.Select(f => BondCalcProvider.MapDatahubFieldToBondField(f)),
                    Comments = fields1.Select(f => columns.TryGetValue(f, out var c) ? c?.Name : null),
                    ShowHeader = showHeader,
                    ShowComments = request.IsShowNames,
                    Orientation = orientation.Opposite()
                }
            };
        }

        /// <summary>
        /// Returns null when no fields were requested, so the API request carries no field list at
        /// all.
        /// </summary>
        private static string[] GetFields(BondCalcRequest request)
        {
            var allFields = AddImplicitRequiredFields(request);
            if (allFields == null)
                return null;
            return allFields.Select(name => BondCalcProvider.MapBondFieldToDatahub(name)).ToArray();
        }

        /// <summary>
        /// Always requested along with the user's fields because GetTables needs is_offer and
        /// offer_id to caption the per-period tables.
        /// </summary>
        private static readonly string[] _requiredFields = {"IS_OFFER", "OFFER_ID"};

        /// <summary>
        /// The required fields go first. A user field that repeats one of them is sent twice.
        /// </summary>
        private static IEnumerable<string> AddImplicitRequiredFields(BondCalcRequest request)
        {
            if (!request.Fields.HasAny())
                return null;

            return _requiredFields.Concat(request.Fields);
        }

        /// <summary>
        /// Clears the auto-clean area below the formula before new results are written. It does
        /// nothing unless output goes to the sheet, auto clean is on, and both dimensions are
        /// positive.
        /// </summary>
        private void ClearSheetArea(BondCalcRequest request)
        {
            if (!request.OnXlsSheet || !request.IsAutoClean || request.CleanHeight <= 0 || request.CleanWidth <= 0)
                return;
            // On failure, an intersection error is reported for the call, and the caller carries
            // on with parsing.
            if (!BaseFunctionExt.ClearSheetArea(request, Factory, request.CleanWidth, request.CleanHeight))
                IntersectionError(request.CallInfo);
        }

        #endregion Calculate
    }
}
