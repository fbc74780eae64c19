/*
 * Adds request-tracking fields to IFRS report rows and exposes period_name through IPeriodName. A
 * subclass turns the source link into an Excel HYPERLINK formula.
 */
using System;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Models
{
    // Общая отчетность
    public class MsfoReportFieldsEx : MsfoReportFields, IRequestedCode, IPeriodName
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return fininstId;
        }

        /// <summary>
        /// Read-only through the interface. It forwards to the base period_name.
        /// </summary>
        string IPeriodName.period_name => period_name;
    }

    public class MsfoReportFieldsHyperEx : MsfoReportFieldsEx, IRequestedCode
    {
        /// <summary>
        /// Hides the base source_link. Reads give the formula, and writes store the raw URL in the
        /// base property.
        /// </summary>
        public new string source_link
        {
            // For example, "u" gives =HYPERLINK("u","Скачать"). When IsNone() is true, the getter
            // returns null.
            get { return base.source_link.IsNone() ? null : $@"=HYPERLINK(""{base.source_link}"",""Скачать"")"; }
            set { base.source_link = value; }
        }

        public string Id { get; set; }
    }
}
