/*
 * COM-visible contract for index and risk-free curve data, with each method returning an
 * ITableResult. Date bounds are optional objects.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("5801AFDF-D68B-4193-80FB-18733ACC83F3")]
    [Description("Предоставляет доступ к методам контроллера Indicator")]
    public interface IIndicatorComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// isActive defaults to true here and in GetIndexConstituents.
        /// </summary>
        [Description("Возвращает индексы, в которые входит финансовый инструмент.")]
        ITableResult GetIndexesBySecurity(object id, object dateFrom = null, object dateTo = null, bool isActive = true);

        [Description("Состав индексов по нескольким кодам")]
        ITableResult GetIndexConstituents(object ids, object dateFrom = null, object dateTo = null, bool isActive = true);

        [Description("Cправочник индикаторов")]
        ITableResult GetIndexes();

        /// <summary>
        /// numDecimals defaults to 4 and dateType to the string ACTUAL, so a minimal call passes
        /// only the date and the curve code.
        /// </summary>
        [Description("Значения безрисковых кривых на дату")]
        ITableResult GetRiskFree(object date, string curveCode, int numDecimals = 4, string dateType = "ACTUAL");
    }
}
