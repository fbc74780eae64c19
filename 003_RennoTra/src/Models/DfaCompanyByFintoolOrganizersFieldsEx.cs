/*
 * Organizer row for an instrument, with a Russian role name and requested-code fields.
 * GetSecondaryId returns the inherited Fintoolid directly.
 */
using Efir.DataHub.Models.Models.Dfa;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class DfaCompanyByFintoolOrganizersFieldsEx : OrganizersFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }

        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }
        public string RequestedCodeError { get; set; }
        [Description("Краткое наимменование роли (рус.)")]
        public string RoleName { get; set; }
        public long GetSecondaryId()
        {
            return Fintoolid;
        }
    }
}
