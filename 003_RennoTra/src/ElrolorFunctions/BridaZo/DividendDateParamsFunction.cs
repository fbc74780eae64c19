/*
 * Exposes an Excel worksheet function that returns dividend date parameters for a set of
 * instruments as a two-dimensional array. It parses the raw cell arguments against the attributes
 * on the method and turns them into a DividendDateParamsRequest. It then queries the time-table
 * provider inside ReturnCallAsync and flattens the returned rows into the requested fields. The
 * injected provider is the only state the class holds, and its field is readonly after
 * construction.
 */
using Common;
using Common.RowExtensions;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using System.Reflection;
using RennoTra.EfirFunctions;
using System.Linq;

namespace RennoTra.ElrolorFunctions.BridaZo
{
    class DividendDateParamsFunction : BaseArrayFunction
    {
        readonly ITimeTableComProvider _provider;

        public DividendDateParamsFunction(FunctionRequirements requirements
            , ITimeTableComProvider provider) : base(requirements)
        {
            _provider = provider;
        }

        /// <summary>
        /// IsVolatile = false means Excel recalculates the cell only when its inputs change, not on
        /// every recalculation. The DateType argument lists the three date fields it accepts and
        /// falls back to period_date when omitted.
        /// </summary>
        [ExcelFunction(Description = "Возвращает информацию по дивидендам", Category = "BRIDAZO Functions", IsVolatile = false, IsMacroType = false)]
        public object DividendDateParams(
            [RennoTraArgument
                (Name = "InstrumentIds"
                , Description = "Коды инструментов"
                )]object instrumentIds,

            [RennoTraArgument
                (Name = "Date"
                , Description = "Дата, на которую производится определение периода отображения данных"
                , Default = null
                , Type = typeof(DateTime?)
                )]object date,

            [RennoTraArgument
                (Name = "DateType"
                , Description = "Тип даты для анализа (по умолчанию period_date)"
                , Type = typeof(TimeTableComProvider.DateField)
                , Acceptable = new object[] {
                    TimeTableComProvider.DateField.registry_cutoff_date,
                    TimeTableComProvider.DateField.last_purchasing_date,
                    TimeTableComProvider.DateField.period_date
                }
                , Default = "period_date"
                )]object dateType,

            [RennoTraArgument
                (Name = "IsMain"
                , Description = "Выводить только основные ежегодные дивиденды (по умолчанию false)"
                , Type = typeof(bool)
                , Default = false
                )]object isMain,

            [RennoTraArgument
                (Name = "IsCurrentPeriod"
                , Description = "Флаг текущего периода (по умолчанию true), если false - то берем ближайший предшествующий период"
                , Type = typeof(bool)
                , Default = true
                )]object isCurrentPeriod,

            [AcceptableModel(typeof(ShareDividendFieldsEx))]
            [RennoTraArgument
                (Name = "Fields"
                , Description = "Набор полей"
                )]object fields)
        {

            // Argument parsing and defaults come from the RennoTra argument attributes read off
            // this method, so the order of values passed here must match the parameter order.
            var callInfo = PrepareCall(MethodInfo.GetCurrentMethod()
                , instrumentIds, date, dateType, isMain, isCurrentPeriod, fields);

            // A parsing failure returns here, so the provider is never queried with arguments that
            // failed to parse.
            if (callInfo.HasError)
                return callInfo.Error;

            // Copies the parsed values into a DividendDateParamsRequest; the provider call and the
            // field selection below read only from that request.
            if (!BaseParamsParser.TryCreateRequest(callInfo, out DividendDateParamsRequest request))
                return ErrorReport(request);

            return ReturnCallAsync(callInfo, async () =>
            {
                var fieldsEx = await _provider.GetDividendDateParamsAsync(
                    request.InstrumentIds,
                    request.Date,
                    request.DateType,
                    request.IsMain,
                    request.IsCurrentPeriod);

                // An empty Fields argument selects every property name of ShareDividendFieldsEx,
                // so leaving Fields out returns all columns.
                var propNames = request.Fields.HasAny() ? request.Fields : typeof(ShareDividendFieldsEx).GetPropertyNames();
                // Rows are made nullable and projected onto the chosen property names. If that
                // projection yields null, the cell shows an empty string instead of an array.
                return fieldsEx.MakeNullable().GetValuesArray(propNames)?.ExtendArrayToRange(callInfo) ?? (object)"";
            });
        }

        /// <summary>
        /// Holds the parsed arguments; its six properties match the six Excel parameters by name
        /// and are read by the async body above.
        /// </summary>
        class DividendDateParamsRequest : ExcelInvokeParams
        {
            public TypedId[] InstrumentIds { get; set; }
            public DateTime? Date { get; set; }
            public TimeTableComProvider.DateField DateType { get; set; }
            public bool IsCurrentPeriod { get; set; }
            public bool IsMain { get; set; }
            public string[] Fields { get; set; }
        }
    }
}
