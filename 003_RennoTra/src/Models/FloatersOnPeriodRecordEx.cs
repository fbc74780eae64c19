/*
 * Adds request-tracking fields to calculator floater records. The secondary id is FintoolId, used
 * as is.
 */
using BondCalculator.AccruedInterest.Models;
using Efir.DataHub.Models;

namespace RennoTra.Models
{
    public class FloatersOnPeriodRecordEx : FloatersOnPeriodRecord, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return FintoolId;
        }
    }
}
