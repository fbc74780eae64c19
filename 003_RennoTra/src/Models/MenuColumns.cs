namespace RennoTra.Models
{
    /// <summary>
    /// Колонки справочника меню (читаются из ресурсов).
    /// </summary>
    public class MenuColumns : BaseColumns
    {
    }
}
