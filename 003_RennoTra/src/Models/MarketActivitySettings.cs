using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class MarketActivitySettings : GenericAddressSettings, IInstrumentsAddress
    {
        /// <summary>
        /// Дата
        /// </summary>
        [Description("Дата")]
        public DateTime? ReportDate { get; set; }

        /// <summary>
        /// Язык заголовков
        /// </summary>
        [Description("Язык заголовков")]
        public Language Headers { get; set; }

        /// <summary>
        /// Площадки
        /// </summary>
        [Description("Площадки")]
        public int[] SelectedSites { get; set;  }

        /// <summary>
        /// Периоды
        /// </summary>
        [Description("Периоды")]
        public int[] SelectedPeriods { get; set;  }

        /// <summary>
        /// Включить даты периодов в отчет
        /// </summary>
        [Description("Включить даты периодов в отчет")]
        public bool? ShowPeriods { get; set; }

        /// <summary>
        /// This is a two-dimensional array with no Description attribute, so it is not offered as a
        /// form option. Json.NET handles int[,] as nested arrays.
        /// </summary>
        public int[,] CalendarDays { get; set; }
    }
}
