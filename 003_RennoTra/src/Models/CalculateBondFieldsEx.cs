/*
 * Adds requested-code fields and a settable FintoolId to the calculated bond row. GetSecondaryId
 * returns FintoolId, which stays 0 unless it is set.
 */
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Indicator;

namespace RennoTra.Models
{
    public class CalculateBondFieldsEx : CalculateBondFields, IRequestedCode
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
    }
}
