/*
 * Adds a Serilog extension that registers a LogConsole sink, filtered by a minimum level and an
 * optional level switch.
 */
using System;
using RennoTra.Log;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;

namespace RennoTra
{
    public static class SerilogConfigExt
    {
        public static LoggerConfiguration LogConsole(this LoggerSinkConfiguration sinkConfiguration,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            LoggingLevelSwitch levelSwitch = null)
        {
            {
                // A null sink configuration is rejected at once; otherwise a new LogConsole is
                // registered through Sink.
                if (sinkConfiguration == null)
                    throw new ArgumentNullException(nameof(sinkConfiguration));
                return sinkConfiguration.Sink(new LogConsole(), restrictedToMinimumLevel, levelSwitch);
            }
        }
    }
}
