namespace RennoTra.Models
{
    /// <summary>
    /// Поле справочных данных по инструментам: группа и подгруппа поля.
    /// </summary>
    public class MetadataColumns : BaseTreeColumns
    {
        public string SubGroup { get; set; }
    }
}
