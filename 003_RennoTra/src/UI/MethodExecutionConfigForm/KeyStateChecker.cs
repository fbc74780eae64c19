/*
 * Tells whether Ctrl or Shift is down at the moment of the call, by asking Windows for the
 * asynchronous key state.
 */
using System.Runtime.InteropServices;

namespace RennoTra.UI.MethodExecutionConfigForm
{
    // Для проверки состояния клавиши (нажата/не нажата)
    static class KeyStateChecker
    {
        const int VK_SHIFT = 0x10;
        const int VK_CONTROL = 0x11;

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        public static bool IsCtrlPressed()
        {
            // Bit 0x8000 of the result is set while the key is held.
            return (GetAsyncKeyState(VK_CONTROL) & 0x8000) != 0;
        }

        public static bool IsShiftPressed()
        {
            return (GetAsyncKeyState(VK_SHIFT) & 0x8000) != 0;
        }
    }

}
