using System.ComponentModel;
using RennoTra.Models;

namespace RennoTra.Commands.UnloadingsHandler
{
    /// <summary>
    /// Row of the instruments-by-companies table: the organizer row of a company, joined with the
    /// company's cached details, and the company's digital-asset instruments when their field is
    /// selected.
    /// </summary>
    public class CompaniesByInstrumentsEx : OrganizersByFininstIdFieldsEx
    {
        /// <summary>
        /// Code of the field whose selection makes the command ask for the digital-asset
        /// instruments of the companies.
        /// </summary>
        public const string DfaFintoolByCompany_FieldCode = nameof(DfaFintoolByCompany);

        [Description("ЦФА по компании")]
        public string DfaFintoolByCompany { get; set; }
    }
}
