using System;
using System.ComponentModel;

namespace RennoTra.Models
{    /// <summary>
     /// Настройки команды Агрегированные шкалы рейтингов
     /// </summary>
    public class AggregationScaleListsSettings : BaseUniversalSettings
    {
        /// <summary>
        /// Дата
        /// </summary>
        [Description("Дата действия соотношений шкал")]
        public ValueAddress<DateTime?> Date { get; set; } = new ValueAddress<DateTime?>();
    }
}
