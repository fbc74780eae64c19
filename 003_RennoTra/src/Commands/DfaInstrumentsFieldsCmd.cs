/*
 * Specializes BaseFieldsCommand for DfaCommonDataFields; only the constructor is declared, and it
 * forwards the provider.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class DfaInstrumentsFieldsCmd : BaseFieldsCommand<DfaCommonDataFields>
    {
        public DfaInstrumentsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
