/*
 * Add-in message boxes. Every public method calls the private Show with its own buttons, icon and
 * default caption. Show picks an owner window, and the result is cast into the add-in's own
 * DialogResult.
 */
using Common;
using RennoTra.Forms;
using System;
using System.Windows.Forms;
using WinFormsMessageBox = System.Windows.Forms.MessageBox;

namespace RennoTra.UI
{
    /// <summary>
    /// Окна сообщений надстройки поверх окна Excel. Ответ возвращается как RennoTra.UI.DialogResult.
    /// </summary>
    public static class MessageBox
    {
        private const string WARNING_CAPTION = "Предупреждение";
        private const string ERROR_CAPTION = "Ошибка";
        private const string INFO_CAPTION = "Информация";

        public static DialogResult Show(string text, string caption = "")
            => Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);

        public static DialogResult ShowWarning(this string text, string caption = WARNING_CAPTION)
            => Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);

        public static DialogResult ShowError(this string text, string caption = ERROR_CAPTION)
            => Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

        /// <summary>
        /// Overload for a known owner window handle instead of the Excel window.
        /// </summary>
        public static DialogResult ShowError(int hwnd, string text, string caption = ERROR_CAPTION)
            => Show(hwnd, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

        public static DialogResult ShowInfo(string text, string caption = INFO_CAPTION)
            => Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);

        public static DialogResult AskYesNo(this string text, string caption = "")
            => Show(null, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

        public static DialogResult AskYesNoWarning(string text, string caption = WARNING_CAPTION)
            => Show(null, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

        /// <summary>
        /// Владелец окна - заданное окно, иначе главное окно Excel; без Excel окно показывается без владельца.
        /// Значения DialogResult совпадают с System.Windows.Forms.DialogResult.
        /// </summary>
        private static DialogResult Show(int? hwnd, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            var owner = GetOwner(hwnd);
            // Without an owner the standard unowned overload is used.
            var result = owner == null
                ? WinFormsMessageBox.Show(text, caption, buttons, icon)
                : WinFormsMessageBox.Show(owner, text, caption, buttons, icon);
            // The numeric value is carried unchanged into RennoTra.UI.DialogResult.
            return (DialogResult)(int)result;
        }

        internal static IWin32Window GetOwner(int? hwnd = null)
        {
            try
            {
                // An explicit handle wins. Otherwise Excel's main window is used, and a handle of
                // 0 means no owner.
                var handle = hwnd ?? ExcelAppExtensions.ExcelHwnd();
                return handle == 0 ? null : new NativeWindowWrapper(handle);
            }
            catch (Exception)
            {
                // Any exception while getting or wrapping the handle shows the message without an
                // owner instead of failing.
                return null;
            }
        }
    }
}
