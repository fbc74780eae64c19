/*
 * Declares a COM-visible callback that receives a result object and error text when an
 * asynchronous call completes.
 */
using System;
using System.Runtime.InteropServices;

namespace RennoTra.Common
{
    [Guid("CB028599-C244-49AF-83DA-2537E6224470"), ComVisible(true)]
    public interface IComCallerCallback
    {
        void OnComplete(object result, string errorText);
    }
}
