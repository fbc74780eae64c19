using Efir.DataHub.Models.Models;

namespace RennoTra.Models
{
    /// <summary>
    /// Площадка, рынок и режим торгов
    /// </summary>
    public class MoexBoard: IFields
    {
        /// <summary>
        /// Код площадки
        /// </summary>
        public string ENGINE_NAME { get; set; }
        /// <summary>
        /// Название площадки
        /// </summary>
        public string ENGINE_TITLE { get; set; }
        /// <summary>
        /// Код рынка
        /// </summary>
        public string MARKET_NAME { get; set; }
        /// <summary>
        /// Название рынка
        /// </summary>
        public string MARKET_TITLE { get; set; }
        /// <summary>
        /// Режим торгов
        /// </summary>
        public string BOARDID { get; set; }
        /// <summary>
        /// Название режима торгов
        /// </summary>
        public string BOARD_TITLE { get; set; }
        /// <summary>
        /// Группа режимов торгов
        /// </summary>
        public string BOARD_GROUP { get; set; }
        /// <summary>
        /// Название группы режимов торгов
        /// </summary>
        public string BOARD_GROUP_TITLE { get; set; }
    }
}
