/*
 * Adds the logging thread's managed id as the ThreadId property printed by the file template, and
 * leaves any ThreadId the event already has.
 */
using System.Threading;

using Serilog.Core;
using Serilog.Events;

namespace RennoTra.Log
{
    internal class ThreadIdEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ThreadId", Thread.CurrentThread.ManagedThreadId));
        }
    }
}
