/*
 * Wraps three user32 calls so that they run only on Windows, which is decided once from the OS
 * platform when the type loads. Elsewhere SetParent returns IntPtr.Zero and the clipboard listener
 * reports false. ScreenToClient instead converts the point through the WinForms control that owns
 * the handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RennoTra
{
    /// <summary>
    /// Вызовы user32. Вне Windows (Mono) окна не являются окнами Win32: вызовы ничего не делают,
    /// а пересчет координат выполняет сам элемент управления.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// A window receives this message after AddClipboardFormatListener has registered it.
        /// </summary>
        public const int WM_CLIPBOARDUPDATE = 0x031D;

        public static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);

        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        public static IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent)
            => IsWindows ? SetParentNative(hWndChild, hWndNewParent) : IntPtr.Zero;

        public static bool AddClipboardFormatListener(IntPtr hwnd)
            => IsWindows && AddClipboardFormatListenerNative(hwnd);

        public static bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint)
        {
            if (IsWindows)
                return ScreenToClientNative(hWnd, ref lpPoint);

            // This path works only for handles that belong to a WinForms control; an unknown
            // handle gives false and leaves the point unchanged. For example, screen point (500,
            // 300) on a control whose client area starts at (100, 50) becomes (400, 250).
            var control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            var pt = control.PointToClient(new System.Drawing.Point(lpPoint.X, lpPoint.Y));
            lpPoint.X = pt.X;
            lpPoint.Y = pt.Y;
            return true;
        }

        [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
        private static extern IntPtr SetParentNative(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", EntryPoint = "AddClipboardFormatListener", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool AddClipboardFormatListenerNative(IntPtr hwnd);

        [DllImport("user32.dll", EntryPoint = "ScreenToClient")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ScreenToClientNative(IntPtr hWnd, ref POINT lpPoint);
    }
}
