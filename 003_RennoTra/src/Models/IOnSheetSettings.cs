namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды, результат которой выводится на лист.
    /// </summary>
    public interface IOnSheetSettings
    {
    }
}
