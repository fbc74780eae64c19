/*
 * Binds BaseFieldsCommand to DfaTimeTableFieldsEx and forwards the IUniversalFieldsProvider to the
 * base unchanged.
 */
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    internal class DfaCalendarFieldsCmd : BaseFieldsCommand<DfaTimeTableFieldsEx>
    {
        public DfaCalendarFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) { }
    }
}
