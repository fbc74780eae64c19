/*
 * Adds request-tracking fields to bank IFRS report rows. The secondary id is fininstid, returned
 * without any fallback.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Models
{
    // Общая отчетность для банков
    public class MsfoBankReportFieldsEx : MsfoBankReportFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return fininstid;
        }
    }
}
