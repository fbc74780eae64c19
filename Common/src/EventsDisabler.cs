/*
 * Turns off Excel event handling for the lifetime of a using block. The constructor saves the
 * current setting first, and Dispose puts it back.
 */
using System;
using NetOffice.ExcelApi;

namespace Common
{
    public class EventsDisabler : IDisposable
    {
        private readonly bool? _enableEvents;
        private readonly Func<NetOffice.ExcelApi.Application> _appGetter;

        public EventsDisabler(Func<NetOffice.ExcelApi.Application> appGetter)
        {
            _appGetter = appGetter;
            var app = _appGetter.Invoke();
            _enableEvents = app.EnableEvents;
            ComMultipleCaller.MultipleRetry(() =>
            {
                app.EnableEvents = false;
            });
        }

        protected void Dispose(bool disposing)
        {
            // Only an explicit Dispose restores the setting, because the finalizer passes false
            // and does nothing. The application is fetched again through the getter.
            if (disposing && _enableEvents != null && _appGetter != null)
            {
                _appGetter.Invoke().EnableEvents = _enableEvents.Value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        ~EventsDisabler() { Dispose(false); }
    }
}
