using RennoTra.Models;

namespace RennoTra.Providers.ControlValidators
{
    /// <summary>
    /// Проверка, что значение указано
    /// </summary>
    public interface INotEmptyValidator : ISettingValidator<object>
    {
    }
}
