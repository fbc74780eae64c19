namespace RennoTra.Models
{
    /// <summary>
    /// Проверка типов событий календаря денежных потоков.
    /// </summary>
    public interface ICashFlowCalendarEventTypesValidator : ISettingValidator<string[]>
    {
    }
}
