/*
 * Adds request-tracking fields to extended IFRS report rows. The secondary id is fininstid,
 * returned directly.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Models
{
    public class MsfoExtendedReportFieldsEx : MsfoExtendedReportFields, IRequestedCode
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
