/*
 * A static class that forwards SetText and Clear unchanged to the Windows Forms clipboard.
 */
using System.Windows.Forms;

namespace RennoTra.UI
{
    public static class Clipboard
    {
        public static void SetText(string text)
        {
            System.Windows.Forms.Clipboard.SetText(text);
        }

        public static void Clear()
        {
            System.Windows.Forms.Clipboard.Clear();
        }
    }
}
