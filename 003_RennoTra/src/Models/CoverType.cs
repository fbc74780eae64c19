using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Тип покрытия при оферте
    /// </summary>
    public enum CoverType
    {
        /// <summary>
        /// Любое
        /// </summary>
        [Description("Все")]
        All = 0,

        /// <summary>
        /// Полное покрытие
        /// </summary>
        [Description("Полное покрытие")]
        Full = 1,

        /// <summary>
        /// Номинал
        /// </summary>
        [Description("Покрытие номинала")]
        Nominal = 2,

        /// <summary>
        /// Любое покрытие
        /// </summary>
        [Description("Любое покрытие")]
        Any = 3,

        [Description("Все")]
        None = All,
    }
}
