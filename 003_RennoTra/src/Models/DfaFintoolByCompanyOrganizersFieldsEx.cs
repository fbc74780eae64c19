/*
 * Extends organizer rows for digital financial asset issues with request-tracking fields and a
 * secondary id taken from the financial-institution id, not the instrument id. The three `new`
 * properties have their own storage. Values set through this type are not seen by code that reads
 * the base class.
 */
using Efir.DataHub.Models.Models.Dfa;
using System.ComponentModel;
using Efir.DataHub.Models;

namespace RennoTra.Models
{
    public class DfaFintoolByCompanyOrganizersFieldsEx : OrganizersFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }
        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        [Description("Краткое наименование выпуска ЦФА")]
        public new string FintoolShortNameRus { get; set; }

        [Description("Регистрационный номер выпуска")]
        public new string FintoolRegCode { get; set; }

        [Description("Краткое наимменование роли (рус.)")]
        public new string RoleName { get; set; }

        public long GetSecondaryId()
        {
            // A null Fininstid becomes 0.
            return this.Fininstid ?? 0;
        }
    }
}
