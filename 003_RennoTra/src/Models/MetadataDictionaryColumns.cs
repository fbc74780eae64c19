namespace RennoTra.Models
{
    /// <summary>
    /// Поле справочных данных по инструментам для справочника полей.
    /// </summary>
    public class MetadataDictionaryColumns : MetadataColumns
    {
    }
}
