namespace RennoTra.Models
{
    /// <summary>
    /// Поля списка индикаторов (читаются из ресурсов).
    /// </summary>
    public class IndicatorListFields : BaseColumns
    {
    }
}
