/*
 * Shows a standard open-file dialog set up from Filter, Title and Multiselect. The dialog is owned
 * by the window GetOwner returns, or unowned when that is null. The chosen name is stored and the
 * result is converted to UI.DialogResult by its numeric value.
 */
using System.Windows.Forms;

namespace RennoTra
{
    /// <summary>
    /// Диалог выбора файла поверх окна Excel; результат - RennoTra.UI.DialogResult.
    /// </summary>
    internal class OpenFileDlg
    {
        public string Filter { get; set; }
        public string Title { get; set; }
        public bool Multiselect { get; set; }
        public string FileName { get; private set; }

        public UI.DialogResult ShowDialog()
        {
            using (var dialog = new OpenFileDialog
            {
                Filter = Filter,
                Title = Title,
                Multiselect = Multiselect,
                RestoreDirectory = true
            })
            {
                var owner = UI.MessageBox.GetOwner();
                var result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
                // With several files selected, this holds only the first one.
                FileName = dialog.FileName;
                return (UI.DialogResult)(int)result;
            }
        }
    }
}
