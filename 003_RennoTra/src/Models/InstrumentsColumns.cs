namespace RennoTra.Models
{
    /// <summary>
    /// Поля торговых инструментов (читаются из ресурсов).
    /// </summary>
    public class InstrumentsColumns : BaseColumns
    {
    }
}
