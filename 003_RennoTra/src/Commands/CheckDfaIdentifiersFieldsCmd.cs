/*
 * Specializes BaseFieldsCommand for DfaCommonDataFieldsEx; it adds no members, so all behavior is
 * inherited.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class CheckDfaIdentifiersFieldsCmd : BaseFieldsCommand<DfaCommonDataFieldsEx>
    {
        public CheckDfaIdentifiersFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
