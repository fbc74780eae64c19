namespace RennoTra.Models
{
    /// <summary>
    /// Поля агрегированных рейтингов компаний (читаются из ресурсов).
    /// </summary>
    public class CompanyAggRatingsFields : BaseColumns
    {
        public const string inn = nameof(inn);
        public const string ogrn = nameof(ogrn);
    }
}
