/*
 * Extends the calculated bond fields with requested-code fields and a settable FintoolId.
 * GetSecondaryId returns that FintoolId, which stays 0 until the caller assigns it.
 */
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Indicator;

namespace RennoTra.Models
{
    public class CalculateBondExFieldsNoError : CalculateBondExFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long FintoolId { get; set; }

        public long GetSecondaryId()
        {
            return FintoolId;
        }

        private string Error { get; set; }
    }
}
