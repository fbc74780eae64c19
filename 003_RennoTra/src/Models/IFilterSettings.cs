using RennoTra.Caches;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс настроек фильтрации.
    /// </summary>
    [Description("Фильтр")]
    public interface IFilterSettings : ICommandSettings
    {
        /// <summary>
        /// Набор фильтр-айтемов.
        /// </summary>
        FilterItem[] FilterItems { get; set; }

        /// <summary>
        /// Тип кэша.
        /// </summary>
        [JsonIgnore]
        CacheType CacheType { get; }
    }
}
