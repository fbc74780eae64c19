using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Команда, выводящая все доступные по имени заданной торг.системы и рынка поля
    /// </summary>
    public class MoexFieldsSettings : BaseSettings, IMoexFieldsSettings
    {
        /// <summary>
        /// Торг. система
        /// </summary>
        [Description("Торг. система")]
        public string Engine { get; set; }

        /// <summary>
        /// Рынок
        /// </summary>
        [Description("Рынок")]
        public string Market { get; set; }
    }
}
