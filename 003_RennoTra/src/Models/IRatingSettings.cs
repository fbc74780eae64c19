using Newtonsoft.Json;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды 'Рейтинги'
    /// </summary>
    [Description("Рейтинги")]
    public interface IRatingSettings : ICommandSettings
    {
        /// <summary>
        /// Ссылка на рейтинги
        /// </summary>
        [Description("Рейтинги")]
        GenericAddressSettings Ratings { get; set; }

        /// <summary>
        /// Идентификатор списка рейтингов
        /// </summary>
        [Description("Идентификатор списка рейтингов")]
        long? AggregationListId { get; set; }
    }
}
