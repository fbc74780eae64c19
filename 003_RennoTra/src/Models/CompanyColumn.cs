namespace RennoTra.Models
{
    /// <summary>
    /// Поле справочных данных по организациям.
    /// </summary>
    public class CompanyColumn : BaseGroupedColumns
    {
    }
}
