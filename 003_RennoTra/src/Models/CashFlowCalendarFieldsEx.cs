/*
 * Cash-flow calendar row with requested-code fields, whose secondary id is the inherited
 * FintoolId. The extra ID string carries the ProviderIgnore attribute.
 */
using Efir.DataHub.Models.Models.Bond;

namespace RennoTra.Models
{
    public class CashFlowCalendarFieldsEx : CashFlowCalendarFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return FintoolId;
        }

        [ProviderIgnore]
        public string ID { get; set; }

    }
}
