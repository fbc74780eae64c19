/*
 * Wraps a raw int window handle as an IWin32Window, so WinForms calls that take an owner window
 * can use it. FromExcel builds one from ExcelAppExtensions.ExcelHwnd.
 */
using Common;
using System;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    class NativeWindowWrapper : IWin32Window
    {
        public NativeWindowWrapper(int Hwnd)
        {
            this.Handle = new IntPtr(Hwnd);
        }

        public IntPtr Handle
        {
            get;
            private set;
        }

        public static NativeWindowWrapper FromExcel()
        {
            return new NativeWindowWrapper(ExcelAppExtensions.ExcelHwnd());
        }
    }

   
}
