
namespace RennoTra.Models
{
    /// <summary>
    /// Установить язык локализации
    /// </summary>
    public class LangSettings : BaseSettings, ILanguageSettings
    {
        /// <summary>
        /// Язык
        /// </summary>
        public Language? Language { get; set;  }
    }
}
