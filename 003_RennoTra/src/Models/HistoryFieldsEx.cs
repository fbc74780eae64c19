/*
 * Adds request-tracking fields to price history rows. A null fintoolid is returned as 0 from
 * GetSecondaryId.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.RUPrice;

namespace RennoTra.Models
{
    public class HistoryFieldsEx : HistoryFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return fintoolid ?? 0;
        }
    }
}
