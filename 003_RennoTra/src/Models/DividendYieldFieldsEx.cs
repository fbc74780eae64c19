/*
 * Adds request-tracking fields to dividend yield rows. The secondary id is the base fintoolId,
 * returned without any fallback.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Models
{
    public class DividendYieldFieldsEx : DividendYieldFields, IRequestedCode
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
