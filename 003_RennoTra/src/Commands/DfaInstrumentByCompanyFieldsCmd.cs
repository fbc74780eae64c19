/*
 * Binds BaseFieldsCommand to DfaFintoolByCompanyOrganizersFieldsEx and passes the injected
 * provider unchanged to the base constructor.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class DfaInstrumentByCompanyFieldsCmd : BaseFieldsCommand<DfaFintoolByCompanyOrganizersFieldsEx>
    {
        public DfaInstrumentByCompanyFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
