namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды DFA Эмитенты
    /// </summary>
    public class DfaEmitentsSettings : BaseUniversalSettings
    {
    }
}
