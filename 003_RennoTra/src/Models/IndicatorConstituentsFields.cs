namespace RennoTra.Models
{
    /// <summary>
    /// Поля состава индикаторов (читаются из ресурсов).
    /// </summary>
    public class IndicatorConstituentsFields : BaseColumns
    {
    }
}
