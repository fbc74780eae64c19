/*
 * Declares the COM-visible contract for marking reference data. Each query returns an
 * ITableResult. Optional arguments default to null, so COM callers may leave them out.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra.ComApi.Interfaces
{
    [Guid("c4b9f1d8-e0d7-4c60-92d1-3801968347aa")]
    [ComVisible(true)]
    public interface IMarkingComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [Description("Cправочник кодов, используемых для значений маркировки")]
        ITableResult GetCodes(object date = null);

        [Description("Справочник правил выполнения маркировки")]
        ITableResult GetRules(string filter = null);

        [Description("Информация о маркировках инструментов, отрезки действия которых пересекаются с заданным")]
        ITableResult GetValues(object instrumentTypedIds, object dateFrom = null,
            object dateTo = null, string filter = null);
    }
}
