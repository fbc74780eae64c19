namespace RennoTra.Models
{
    /// <summary>
    /// Проверка режимов торгов.
    /// </summary>
    public interface IBoardsSettingValidator : ISettingValidator<string>
    {
    }
}
