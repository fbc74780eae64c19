/*
 * Adds request-tracking fields to IFRS report list rows. It exposes period_name through
 * IPeriodName as a read-only forward to the base member.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Models
{
    // Общая отчетность
    public class MsfoReportListFieldsEx : MsfoReportListFields, IRequestedCode, IPeriodName
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return fininstId;
        }

        string IPeriodName.period_name => period_name;
    }
}
