using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды TinyControl (один в один, не считая имени интерфеса)
    /// </summary>
    public interface IMoexFieldsSettings : ICommandSettings
    {
        /// <summary>
        /// Идентификатор торговой системы
        /// </summary>
        [Description("Торг. система")]
        string Engine { get; set; }

        /// <summary>
        /// Идентификатор рынка
        /// </summary>
        [Description("Рынок")]
        string Market { get; set; }
    }
}
