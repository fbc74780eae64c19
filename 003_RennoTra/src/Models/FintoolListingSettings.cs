using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды "Листинг"
    /// </summary>
    public class FintoolListingSettings : GenericAddressSettings, IInstrumentsAddress
    {
        /// <summary>
        /// Дата расчета
        /// </summary>
        [Description("Дата расчета")]
        public DateTime? Date { get; set; }

        /// <summary>
        /// Вычислять торговую статистику
        /// </summary>
        [Description("Вычислять торговую статистику")]
        public bool WithStat { get; set; }
    }
}
