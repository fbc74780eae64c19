/*
 * Adds request-tracking fields to a multi-instrument history group. The group is keyed by the
 * fintoolId of its first history entry.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Models;

namespace RennoTra.Models
{
    public class MultiHistoryGroupEx : MultiHistoryGroup, IRequestedCode, IFields
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            // Only History[0] is read. A null or empty History gives 0. The first entry must be a
            // HistoryFullFields, or the cast throws.
            return History == null || History.Length == 0 ? 0 : ((HistoryFullFields)History[0]).fintoolId;
        }
    }
}
