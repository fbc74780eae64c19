/*
 * Copies a Serilog event into a plain record for display: the timestamp's clock time without its
 * offset, the level name, the message with placeholders filled in, and the level folded into
 * LogLevel.
 */
using Serilog.Events;

namespace RennoTra.Log
{
    public class ConsoleRecord
    {
        internal ConsoleRecord(LogEvent logEvent)
        {
            Time = logEvent.Timestamp.DateTime;
            LevelName = logEvent.Level.ToString();
            Message = logEvent.RenderMessage();
            Level = logEvent.Level.ToLogLevel();
        }

        public System.DateTime Time { get; set; }

        public string LevelName { get; set; }

        public string Message { get; set; }

        public LogLevel Level { get; set; }
    }
}
