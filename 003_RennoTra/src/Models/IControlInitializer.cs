namespace RennoTra.Models
{
    /// <summary>
    /// Инициализатор элемента управления формы настроек; реализации регистрируются в контейнере.
    /// </summary>
    public interface IControlInitializer
    {
    }
}
