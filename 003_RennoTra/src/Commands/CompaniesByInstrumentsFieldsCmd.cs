using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the companies-by-instruments table (OrganizersByFintoolIdEx).
    /// </summary>
    internal class CompaniesByInstrumentsFieldsCmd : BaseFieldsCommand<OrganizersByFintoolIdEx>
    {
        public CompaniesByInstrumentsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
