/*
 * Adds request-tracking fields to fiduciary boundary rows. Rows are keyed by FintoolId, with 0
 * when it is null.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Risk;

namespace RennoTra.Models
{
    public class FiduciaryBoundariesFieldsEx : FiduciaryBoundariesFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return FintoolId ?? 0;
        }
    }
}
