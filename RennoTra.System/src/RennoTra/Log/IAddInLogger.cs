/*
 * Declares a logging contract with one plain and one exception-carrying method per level, plus a
 * separate level enumeration.
 */
using System;

namespace RennoTra.Log
{
    public interface IAddInLogger
    {
        void Debug(string message);
        void DebugException(string message, Exception ex);
        void Info(string message);
        void Info(string message, params object[] items);

        void Error(string message);
        void ErrorException(string message, Exception ex);

        void Trace(string message);

        void Warn(string message);
        void WarnException(string message, Exception ex);
    }

    /// <summary>
    /// Members take implicit values 0 to 3 in declared order.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
