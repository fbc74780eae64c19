namespace RennoTra.Models
{
    /// <summary>
    /// Проверка торгового инструмента и режима торгов.
    /// </summary>
    public interface ITradingInstrSettingValidator : ISettingValidator<ITradingInstrSettings>
    {
    }
}
