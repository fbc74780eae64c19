namespace RennoTra.Models
{
    /// <summary>
    /// Все классы настроек команд RennoTra должны реализовывать
    /// этот интерфейс и иметь поле Version, ибо именно по полю
    /// Version определяется, какими именно настройками пользовался пользователь.
    /// </summary>
    public interface ICommandSettings
    {
        /// <summary>
        /// Версия диалога.
        /// </summary>
        string Version { get; set; }
    }
}
