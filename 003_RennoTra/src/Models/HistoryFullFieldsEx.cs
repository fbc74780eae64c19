/*
 * Adds request-tracking fields to full history rows. The secondary id is the base fintoolId, with
 * no fallback.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Archive;

namespace RennoTra.Models
{
    public class HistoryFullFieldsEx : HistoryFullFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return fintoolId;
        }
    }
}
