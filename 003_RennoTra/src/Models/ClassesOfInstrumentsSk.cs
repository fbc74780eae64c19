namespace RennoTra.Models
{
    /// <summary>
    /// Классы инструментов СК (читаются из ресурсов).
    /// </summary>
    public class ClassesOfInstrumentsSk : BaseColumns
    {
    }
}
