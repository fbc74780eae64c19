/*
 * Maps Serilog levels to LogLevel and formats save-progress messages.
 */
using Serilog.Events;

namespace RennoTra.Log
{
    public static class LogExtensions
    {
        internal static LogLevel ToLogLevel(this LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Information: return LogLevel.Info;
                case LogEventLevel.Warning: return LogLevel.Warning;
                case LogEventLevel.Error: return LogLevel.Error;
                // Verbose, Debug and Fatal all become Debug.
                default: return LogLevel.Debug;
            }
        }

        public static string GetLogProgressMessage(this (int done, int total, double percent) progress, string prefix)
        {
            // For (30, 120, 25.0) and the prefix "Export" this yields "Export: прогресс сохранения
            // 25% (30/120)"; percent is printed with the current culture.
            return $"{prefix}: прогресс сохранения {progress.percent}% ({progress.done}/{progress.total})";
        }
    }
}
