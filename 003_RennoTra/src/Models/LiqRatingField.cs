namespace RennoTra.Models
{
    /// <summary>
    /// Поля рейтинга ликвидности (читаются из ресурсов).
    /// </summary>
    public class LiqRatingField : BaseColumns
    {
    }
}
