/*
 * Turns off Excel screen updating for the lifetime of a using block, after saving the current
 * setting. Dispose puts the setting back.
 */
using System;
using NetOffice.ExcelApi;

namespace Common
{
    public class ScreenUpdateDisabler : IDisposable
    {
        private readonly bool? _screenUpdates;
        private readonly Func<NetOffice.ExcelApi.Application> _appGetter;

        public ScreenUpdateDisabler(Func<NetOffice.ExcelApi.Application> appGetter)
        {
            _appGetter = appGetter;
            var app = _appGetter.Invoke();
            _screenUpdates = app.ScreenUpdating;
            ComMultipleCaller.MultipleRetry(() =>
            {
                app.ScreenUpdating = false;
            });
        }

        protected void Dispose(bool disposing)
        {
            // Restoring also goes through the busy retry. The finalizer passes false, so only an
            // explicit Dispose restores screen updating. The application is fetched again through
            // the getter.
            if (disposing && _screenUpdates != null && _appGetter != null)
            {
                ComMultipleCaller.MultipleRetry(() =>
                {
                    _appGetter.Invoke().ScreenUpdating = _screenUpdates.Value;
                });
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        ~ScreenUpdateDisabler() { Dispose(false); }
    }
}
