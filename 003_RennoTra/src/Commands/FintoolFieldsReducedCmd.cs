/*
 * Command for FintoolFieldsReduced fields; all behaviour comes from BaseFieldsCommand given the
 * fields provider.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class FintoolFieldsReducedCmd : BaseFieldsCommand<FintoolFieldsReduced>
    {
        public FintoolFieldsReducedCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
