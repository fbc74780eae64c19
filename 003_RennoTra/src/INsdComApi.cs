/*
 * COM-visible contract returning table data from the NSD base for instruments or issuers. Each
 * method takes one optional codes object defaulting to null.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("C9B69CE0-C102-419C-8069-C200D48FFB11")]
    public interface INsdComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [Description("Возвращает общие данные по инструментам из базы НРД")]
        ITableResult GetCommonData(object codes = null);

        [Description("Возвращает данные эмитентов из базы НРД")]
        ITableResult GetNsdEmitents(object companyCodes = null);
    }
}
