/*
 * Binds BaseFieldsCommand to DfaCompanyByFintoolOrganizersFieldsEx and forwards the injected
 * provider; every behavior comes from the base.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class DfaCompanyByInstrumentFieldsCmd : BaseFieldsCommand<DfaCompanyByFintoolOrganizersFieldsEx>
    {
        public DfaCompanyByInstrumentFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
