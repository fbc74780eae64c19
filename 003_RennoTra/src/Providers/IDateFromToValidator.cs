using RennoTra.Models;

namespace RennoTra.Providers
{
    /// <summary>
    /// Проверка периода "дата с - дата по"
    /// </summary>
    public interface IDateFromToValidator : ISettingValidator<IDateFromToRef>
    {
    }
}
