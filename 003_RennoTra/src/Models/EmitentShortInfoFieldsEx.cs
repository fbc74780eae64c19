/*
 * Adds request-tracking and identifier check fields (FoundType, IsValid) to short issuer info.
 * Rows are keyed by fininstId.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Models
{
    public class EmitentShortInfoFieldsEx : EmitentShortInfoFields, ICheckIdentifier
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }
        public string FoundType { get; set; }
        public bool IsValid { get; set; }

        public long GetSecondaryId()
        {
            return this.fininstId;
        }
    }
}
