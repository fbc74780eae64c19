/*
 * Declares a COM-visible contract with a telemetry property and GetHistory, which returns an
 * ITableResult and marks every argument optional with a null default.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using RennoTra.Common;
using Newtonsoft.Json.Linq;

namespace RennoTra
{
    /// <summary>
    /// COM clients bind to this fixed identifier, so changing it or reordering members breaks
    /// clients built against the current layout.
    /// </summary>
    [Guid("DF448E4C-9FBC-497A-9A44-D4AD419B7DC5")]
    [ComVisible(true)]
    public interface IRuPriceComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>Возвращает исторические данные по одному или нескольким инструментам за заданный период времени</summary>
        [Description("Позволяет получить таблицу с историческими данными по одному или нескольким инструментам за заданный период времени")]
        ITableResult GetHistory([Optional, DefaultParameterValue(null)] object instrumentIds, [Optional, DefaultParameterValue(null)] object dateFrom, [Optional, DefaultParameterValue(null)] object dateTo, [Optional, DefaultParameterValue(null)] object version);
    }
}
