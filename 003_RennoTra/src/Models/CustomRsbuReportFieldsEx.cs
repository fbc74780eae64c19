/*
 * Custom report row with requested-code fields; its secondary id is fininstId, or 0 when that is
 * null. IPeriodName and ICustomReport are implemented explicitly by forwarding to the inherited
 * period_name and report_id. Interface callers therefore share the base values, and period_name is
 * read-only through the interface.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Report;

namespace RennoTra.Models
{
    public class CustomRsbuReportFieldsEx : CustomRsbuReportFields, IRequestedCode, IPeriodName, ICustomReport
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            return fininstId ?? 0;
        }



        #region Interfaces
        string IPeriodName.period_name => base.period_name;
        string ICustomReport.report_id
        {
            get => base.report_id;
            set => base.report_id = value;
        }
        #endregion
    }
}
