using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Виды финнструментов
    /// </summary>
    public enum FintoolType
    {
        /// <summary>
        /// Облигации
        /// </summary>
        [Description("Облигация")]
        Bond,

        /// <summary>
        /// Акции
        /// </summary>
        [Description("Акция")]
        Share,

        [Description("Акция")]
        Stock = Share
    }
}
