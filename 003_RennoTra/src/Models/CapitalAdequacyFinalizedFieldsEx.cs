/*
 * Adds requested-code fields to the finalized capital adequacy row and implements IFields.
 * GetSecondaryId returns the inherited FintoolId without any null fallback.
 */
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Models;

namespace RennoTra.Models
{
    public class CapitalAdequacyFinalizedFieldsEx : CapitalAdequacyFinalizedFields, IRequestedCode, IFields
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return FintoolId;
        }

    }
}
