/*
 * Exposes a Serilog logger through IAddInLogger. Each level method hands DebugPrint some text and
 * a lambda that writes to the wrapped logger, and DebugPrint runs that lambda at once, so every
 * call reaches Serilog synchronously.
 */
using System;
using System.Diagnostics;
using Serilog.Core;

namespace RennoTra.Log
{
    public class AddInLogger : IAddInLogger
    {
        private readonly Logger _logger;

        /// <summary>
        /// Internal, so instances come from inside the assembly, such as LogManager.CreateLogger,
        /// which shares one Serilog logger among all wrappers.
        /// </summary>
        internal AddInLogger(Logger logger)
        {
            this._logger = logger;
        }

        public void Debug(string message)
        {
            DebugPrint(message, () => { _logger.Debug(message); });
        }

        public void DebugException(string message, System.Exception ex)
        {
            DebugPrint(message + "\n" + ex.Message, () => { _logger.Debug(ex, message); });
        }

        public void Info(string message)
        {
            DebugPrint(message, () => { _logger.Information(message); });
        }

        public void Info(string message, params object[] items)
        {
            DebugPrint(message, () => { _logger.Information(message, items); });
        }

        public void Error(string message)
        {
            DebugPrint(message, () => { _logger.Error(message); });
        }

        public void ErrorException(string message, System.Exception ex)
        {
            // GetExceptionMsgFull folds the exception into the text, and the exception object is
            // not passed to Serilog, so the file template's exception slot stays empty for these
            // entries.
            string fullMessage = ex.GetExceptionMsgFull(message);
            DebugPrint(fullMessage, () => { _logger.Error(fullMessage); });
        }

        public void Trace(string message)
        {
            // The working set is divided by 1,048,576 with integer division, so 157,286,400 bytes
            // reads as 150.
            message = $"{message} (использовано памяти {Process.GetCurrentProcess().WorkingSet64 / (1024 * 1024)} мб)";
            DebugPrint(message, () => { _logger.Verbose(message); });
        }

        public void Warn(string message)
        {
            DebugPrint(message, () => { _logger.Warning(message); });
        }

        public void WarnException(string message, System.Exception ex)
        {
            DebugPrint(message, () => { _logger.Warning(ex, message); });
        }

        private void DebugPrint(string text, System.Action action)
        {
            action.Invoke();
        }
    }
}
