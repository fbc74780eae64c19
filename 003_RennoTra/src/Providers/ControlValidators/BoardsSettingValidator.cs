/*
 * Validates a board setting by asking the history provider to check the value, blocks until that
 * asynchronous answer arrives, and returns false with a user-facing message when the value is
 * rejected.
 */
using RennoTra.Models;
using System.Threading.Tasks;

namespace RennoTra.Providers.ControlValidators
{
    /// <summary>
    /// Валидатор поля BoardsSetting.
    /// </summary>
    internal class BoardsSettingValidator : IBoardsSettingValidator
    {
        private readonly IHistoryProvider _historyProvider;

        public BoardsSettingValidator(IHistoryProvider historyProvider)
        {
            _historyProvider = historyProvider;
        }

        public bool TryValidate(string value, out string errMesage)
        {
            // Task.Run moves the await off the caller's context before .Result blocks, and any
            // provider exception surfaces wrapped in an AggregateException.
            bool isOk = Task.Run(async () => await _historyProvider.ValidateBoardAsync(value)).Result;
            errMesage = isOk ? null : "Задано некорректное значение в настройке \"Торговая площадка\". Доступные значения см. в командах \"Торговые площадки\" (поле id) и \"Площадки, рынки и режимы торгов\" (поле BOARDID)";
            return isOk;
        }
    }
}
