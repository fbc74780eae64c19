/*
 * Turns off Excel's alert dialogs for the lifetime of a using block. The constructor saves the
 * current setting first, and Dispose puts it back.
 */
using System;
using NetOffice.ExcelApi;

namespace Common
{
    public class AlertsDisabler : IDisposable
    {
        private readonly bool? _displayAlerts;
        private readonly Func<NetOffice.ExcelApi.Application> _appGetter;

        public AlertsDisabler(Func<NetOffice.ExcelApi.Application> appGetter)
        {
            _appGetter = appGetter;
            var app = _appGetter.Invoke();
            _displayAlerts = app.DisplayAlerts;
            ComMultipleCaller.MultipleRetry(() =>
            {
                app.DisplayAlerts = false;
            });
        }

        protected void Dispose(bool disposing)
        {
            // Only an explicit Dispose restores the setting, because the finalizer passes false
            // and does nothing. The application is fetched again through the getter rather than
            // kept from the constructor.
            if (disposing && _appGetter != null && _displayAlerts != null)
            {
                _appGetter.Invoke().DisplayAlerts = _displayAlerts.Value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        ~AlertsDisabler() { Dispose(false); }
    }
}
