/*
 * Adds request-tracking fields and its own fintoolId to base history rows. That id defaults to 0,
 * so GetSecondaryId returns 0 until something assigns it.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Models
{
    public class HistoryBaseFieldsEx : HistoryBaseFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long fintoolId { get; set; }

        public long GetSecondaryId()
        {
            return fintoolId;
        }
    }
}
