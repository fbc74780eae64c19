/*
 * Serilog sink that keeps the last 1000 events in a static queue shared by all instances and
 * notifies listeners as events arrive and are dropped. Emit enqueues the event, raises OnMessage,
 * then trims the oldest entries.
 */
using Serilog.Core;
using Serilog.Events;

using System;
using System.Collections.Concurrent;
using System.Linq;

namespace RennoTra.Log
{
    public class LogConsole : ILogEventSink
    {
        private readonly object _syncRoot = new object();
        private static ConcurrentQueue<LogEvent> _consoleStorage = new ConcurrentQueue<LogEvent>();
        private static LogConsole _instance;
        private const int StorageSize = 1000;

        public event System.Action<ConsoleRecord> OnMessage;

        public event System.Action OnTrimMessage;

        public LogConsole()
        {
            // Only the first instance constructed becomes Instance; later ones still work as sinks
            // but cannot be reached through it.
            _instance ??= this;
        }

        public static LogConsole Instance => _instance;

        public static void Clear()
        {
            _consoleStorage = new ConcurrentQueue<LogEvent>();
        }

        public void Emit(LogEvent logEvent)
        {
            lock (_syncRoot)
            {
                _consoleStorage.Enqueue(logEvent);
                OnMessage?.Invoke(new ConsoleRecord(logEvent));
                // Each event dropped past 1000 raises OnTrimMessage once, so normally one arrival
                // trims one event.
                while (_consoleStorage.Count > StorageSize && _consoleStorage.TryDequeue(out _))
                {
                    OnTrimMessage?.Invoke();
                }
            }
        }

        public static ConsoleRecord[] AllRecords => _consoleStorage.Select(v => new ConsoleRecord(v)).ToArray();
    }
}
