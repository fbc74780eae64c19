/*
 * Runs a COM action up to eight times, retrying immediately only when the COMException carries the
 * code in excelBusyCode. Any other COM error is rethrown.
 */
using System;
using System.Runtime.InteropServices;

namespace Common
{
    internal static class ComMultipleCaller
    {
        public static void MultipleRetry(Action func)
        {
            const int excelBusyCode = -2146777998;
            const int maxNumComRetries = 8;
            for (int t = 0; t < maxNumComRetries; ++t)
            {
                try
                {
                    func.Invoke();
                    // If all eight attempts fail with the busy code, the loop ends and the method
                    // returns without throwing.
                    break;
                }
                catch (COMException e)
                {
                    if (e.ErrorCode != excelBusyCode)
                    {
                        throw;
                    }
                }
            }
        }
    }
}
