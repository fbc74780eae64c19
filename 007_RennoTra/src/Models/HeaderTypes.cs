using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Типы заголовков
    /// </summary>
    public enum HeaderTypes
    {
        /// <summary>
        /// Русские заголовки, русские имена полей
        /// </summary>
        [Description("Русские")]
        RusName = 0,

        /// <summary>
        /// Английские заголовки, английские имена полей
        /// </summary>
        [Description("Английские")]
        EngName = 1,

        /// <summary>
        /// Заголовки и имена полей в сжатом виде
        /// </summary>
        [Description("Коды")]
        Code = 2
    }
}
