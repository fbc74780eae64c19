namespace RennoTra.Models
{
    /// <summary>
    /// Класс, определяющий типы агрегации для истории изменений рейтинга
    /// </summary>
    public static class AggType
    {
        /// <summary>Максимум</summary>
        public const string Max = "MAX";

        /// <summary>Минимум</summary>
        public const string Min = "MIN";

        /// <summary> По умолчанию (MAX)</summary>
        public const string Default = Max;
    }
}
