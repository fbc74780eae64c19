/*
 * Checks a trading instrument setting by asking the history provider whether its instrument
 * validates, and reports a fixed error message when it does not.
 */
using RennoTra.Models;

namespace RennoTra.Providers.ControlValidators
{
    internal class TradingInstrSettingValidator : ITradingInstrSettingValidator
    {
        private readonly IHistoryProvider _historyProvider;

        public TradingInstrSettingValidator(IHistoryProvider historyProvider)
        {
            _historyProvider = historyProvider;
        }

        public bool TryValidate(ITradingInstrSettings value, out string errMesage)
        {
            // Only the boolean result is used; the three out values are discarded.
            var validationResult = _historyProvider.ValidateInstrument(value.Instrument.Value, out var _, out var _, out var _);

            // On success the message is null.
            errMesage = validationResult ? null : "Инструмент не найден";

            return validationResult;
        }
    }
}
