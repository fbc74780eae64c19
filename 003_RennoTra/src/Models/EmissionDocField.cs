namespace RennoTra.Models
{
    /// <summary>
    /// Поля эмиссионных документов (читаются из ресурсов).
    /// </summary>
    public class EmissionDocField : BaseColumns
    {
    }
}
