namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс базовый контроллер проверки значений.
    /// </summary>
    public interface ISettingValidator<in T> : ISettingValidator
    {
        /// <summary>
        /// Методы проверки валидности.
        /// </summary>
        /// <param name="value">Значение для проверки</param>
        /// <param name="errMesage">Ошибка</param>
        /// <returns></returns>
        bool TryValidate(T value, out string errMesage);
    }

    /// <summary>
    /// Контроллер проверки значений без типа; реализации регистрируются в контейнере.
    /// </summary>
    public interface ISettingValidator
    {
    }
}
