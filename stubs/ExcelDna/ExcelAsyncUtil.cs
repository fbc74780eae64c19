// Stand-in for Excel-DNA's ExcelAsyncUtil: asynchronous worksheet functions and macros queued to
// run on Excel's main thread. The host runs the queued macros (RunQueuedMacros/PumpUntilIdle).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NetOffice.ExcelApi;

namespace ExcelDna.Integration
{
    public delegate object ExcelFunc();
    public delegate void ExcelAction();

    public static class ExcelAsyncUtil
    {
        private static readonly ConcurrentQueue<Action> Macros = new ConcurrentQueue<Action>();
        private static readonly ConcurrentDictionary<string, Task<object>> Running = new ConcurrentDictionary<string, Task<object>>();
        private static readonly ConcurrentDictionary<string, object> Done = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Starts the function on another thread and answers #N/A until it is done; then the calling
        /// cell is calculated again, and the call with the same name and parameters gets the result.
        /// </summary>
        public static object Run(string callerFunctionName, object callerParameters, ExcelFunc asyncFunc)
        {
            var key = callerFunctionName + "|" + Key(callerParameters);
            if (Done.TryRemove(key, out var result)) return result;
            var caller = XlCall.Caller;
            Running.GetOrAdd(key, k => Task.Run(() =>
            {
                object value;
                try { value = asyncFunc(); }
                catch (Exception e) { value = ExcelIntegration.ExceptionHandler?.Invoke(e) ?? ExcelError.ExcelErrorValue; }
                Done[k] = value;
                Running.TryRemove(k, out _);
                if (caller != null) QueueAsMacro(() => Recalculate(caller));
                return value;
            }));
            return ExcelError.ExcelErrorNA;
        }

        private static void Recalculate(ExcelReference caller)
        {
            var eval = NetOffice.ExcelApi.Application.FormulaEvaluator;
            var cell = Host.Sheet(caller.SheetId).Find(caller.RowFirst + 1, caller.ColumnFirst + 1);
            if (eval != null && cell?.Formula != null) cell.Value = eval(caller.ToCells());
        }

        private static string Key(object p) => p is IEnumerable e && !(p is string)
            ? "[" + string.Join(",", e.Cast<object>().Select(Key)) + "]"
            : p is ExcelReference r ? "ref" + r : Convert.ToString(p, System.Globalization.CultureInfo.InvariantCulture);

        public static void QueueAsMacro(ExcelAction action) => Macros.Enqueue(() => action());

        public static void QueueAsMacro(SendOrPostCallback callback, object state) => Macros.Enqueue(() => callback(state));

        /// <summary>Host side: runs the queued macros, and those they queue, on the calling thread; returns how many ran.</summary>
        public static int RunQueuedMacros()
        {
            var n = 0;
            while (Macros.TryDequeue(out var macro))
            {
                n++;
                macro();
            }
            return n;
        }

        /// <summary>
        /// Host side: runs queued macros as they come until nothing has been queued or running for
        /// <paramref name="idle"/>, or until <paramref name="timeout"/>; false on timeout.
        /// </summary>
        public static bool PumpUntilIdle(TimeSpan idle, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                if (RunQueuedMacros() > 0 || !Running.IsEmpty) quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince >= idle) return true;
                Thread.Sleep(10);
            }
            return false;
        }
    }
}
