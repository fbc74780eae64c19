/*
 * Message dialog with text and title that returns a DialogResult, with an optional owner handle.
 */
using RennoTra.UI;

namespace RennoTra.Forms
{
    public interface IDialog : IForm
    {
        string TextMessage { get; set; }
        string Title { get; set; }
        DialogResult ShowDialog(int? hwnd = null);
    }
}
