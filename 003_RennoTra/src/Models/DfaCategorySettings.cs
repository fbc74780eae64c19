namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды DFA Категории эмитентов
    /// </summary>
    public class DfaCategorySettings : BaseUniversalSettings
    {
    }
}
