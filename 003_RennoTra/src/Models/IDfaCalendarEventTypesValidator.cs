namespace RennoTra.Models
{
    /// <summary>
    /// Проверка типов событий календаря ЦФА.
    /// </summary>
    public interface IDfaCalendarEventTypesValidator : ISettingValidator<string[]>
    {
    }
}
