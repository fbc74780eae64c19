namespace RennoTra.Models
{
    /// <summary>
    /// Проверка, что список значений не пуст.
    /// </summary>
    public interface INotEmptyArrayValidator : ISettingValidator<object>
    {
    }
}
