/*
 * Switches Excel to manual calculation and turns off screen updating for the lifetime of a using
 * block, saving both earlier settings first. Dispose restores the calculation mode, then restores
 * screen updating if it was captured. The finalizer path restores nothing.
 */
using System;
using NetOffice.ExcelApi.Enums;

namespace Common
{
    public class DisableAutoCalc : IDisposable
    {
        private readonly XlCalculation _calc;
        private readonly bool? _screenUpdates;
        private readonly Func<NetOffice.ExcelApi.Application> _appGetter;

        public DisableAutoCalc(Func<NetOffice.ExcelApi.Application> appGetter)
        {
            _appGetter = appGetter;
            var app = _appGetter.Invoke();
            _screenUpdates = app.ScreenUpdating;
            _calc = app.Calculation;
            ComMultipleCaller.MultipleRetry(() =>
            {
                app.Calculation = XlCalculation.xlCalculationManual;
            });
            ComMultipleCaller.MultipleRetry(() =>
            {
                app.ScreenUpdating = false;
            });
        }

        protected void Dispose(bool disposing)
        {
            if (disposing && _appGetter != null)
            {
                var app = _appGetter.Invoke();
                // These setters are called directly, without the busy retry used in the
                // constructor.
                app.Calculation = _calc;
                if (_screenUpdates != null) app.ScreenUpdating = _screenUpdates.Value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        ~DisableAutoCalc() { Dispose(false); }
    }
}
