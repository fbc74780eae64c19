namespace RennoTra.Models
{
    /// <summary>
    /// Классы инструментов НПФ (читаются из ресурсов).
    /// </summary>
    public class ClassesOfInstrumentsNpf : BaseColumns
    {
    }
}
