using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the instruments-by-companies table (OrganizersByFininstIdFieldsEx, the columns its form offers).
    /// </summary>
    internal class InstrumentsByCompaniesFieldsCmd : BaseFieldsCommand<OrganizersByFininstIdFieldsEx>
    {
        public InstrumentsByCompaniesFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
