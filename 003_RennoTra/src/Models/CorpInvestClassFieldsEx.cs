/*
 * Adds requested-code fields to the investment class row. GetSecondaryId returns the inherited
 * fininstid directly, with no null fallback.
 */
using Efir.DataHub.Models.Models.Risk;

namespace RennoTra.Models
{
    public class CorpInvestClassFieldsEx : CorpInvestClassFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        public long GetSecondaryId()
        {
            return fininstid;
        }

    }
}
