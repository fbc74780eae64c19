/*
 * Extends IEfirCommand with showing a form for a worksheet's bound table, with an edit-mode flag.
 */
using NetOffice.ExcelApi;

namespace RennoTra.Commands
{
    interface ICommandWithForm : IEfirCommand
    {
        bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode);
    }
}
