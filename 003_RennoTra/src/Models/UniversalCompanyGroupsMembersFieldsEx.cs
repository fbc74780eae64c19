/*
 * Adds request-tracking fields to group membership records. The member's fininstid is the
 * secondary id, or 0 when it is null.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Models
{
    public class UniversalCompanyGroupsMembersFieldsEx : UniversalCompanyGroupsMembersFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return member_fininstid ?? 0;
        }
    }
}
