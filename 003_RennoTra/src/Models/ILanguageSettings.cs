using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды 'Язык'
    /// </summary>
    public interface ILanguageSettings : ICommandSettings
    {
        /// <summary>
        /// Язык заголовков
        /// </summary>
        [Description("Язык заголовков")]
        Language? Language { get; set; }
    }
}
