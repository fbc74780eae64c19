/*
 * Adds request-tracking fields to official full history rows. The secondary id is fintoolId,
 * returned directly without any fallback.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Archive;

namespace RennoTra.Models
{
    public class HistoryOfficialFullFieldsEx : HistoryOfficialFullFields, IRequestedCode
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
