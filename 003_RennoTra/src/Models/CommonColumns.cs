namespace RennoTra.Models
{
    /// <summary>
    /// Колонка без дополнительных свойств.
    /// </summary>
    public class CommonColumns : BaseColumns
    {
    }
}
