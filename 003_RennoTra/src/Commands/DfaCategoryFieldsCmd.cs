/*
 * Binds BaseFieldsCommand to DfaCategoryFields; the provider passes to the base with no added
 * logic.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class DfaCategoryFieldsCmd : BaseFieldsCommand<DfaCategoryFields>
    {
        public DfaCategoryFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
