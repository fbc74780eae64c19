namespace RennoTra.Models
{
    /// <summary>
    /// Перечисление типов агрегации,
    /// также перечень для Мультирейтингов
    /// </summary>
    public enum AggTypeMany
    {
        /// <summary>
        /// Максимальный.
        /// </summary>
        Max = 0,

        /// <summary>
        /// Максимальный, строки с *
        /// </summary>
        Max2 = 1,

        /// <summary>
        /// Максимальный, строки с символами привязок и *
        /// </summary>
        Max2B = 2,

        /// <summary>
        /// Максимальный, строки с приставкой RU и *
        /// </summary>
        Max2R = 3,

        /// <summary>
        /// Максимальный, только перечисляемые через , буквенные обозначения и *
        /// </summary>
        Max2BG = 4,

        /// <summary>
        /// Минимальный
        /// </summary>
        Min = 5,

        ByMinimumRatings = 6,
        Maximum = 7,
    }
}
