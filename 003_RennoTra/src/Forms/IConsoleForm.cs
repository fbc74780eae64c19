/*
 * Console form that is shown against the host window handle passed in.
 */
namespace RennoTra.Forms
{
    public interface IConsoleForm : IForm
    {
        void ShowForm(int excelHwnd);
    }
}
