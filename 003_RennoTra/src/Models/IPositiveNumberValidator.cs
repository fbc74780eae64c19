namespace RennoTra.Models
{
    /// <summary>
    /// Проверка, что число положительное.
    /// </summary>
    public interface IPositiveNumberValidator : ISettingValidator<int?>
    {
    }
}
