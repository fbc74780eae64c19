using System;

namespace BridaZo.BondCalculator.Models
{
    /// <summary>
    ///     Фиксированные поля таблицы Timetable
    /// </summary>
    public class TimeTableFieldsDto
    {
        /// <summary>
        /// May be null; nothing shown depends on it.
        /// </summary>
        public long? EventID { get; set; }

        /// <summary>
        /// Operation code such as "O", "OM" or "CM". The extension methods compare it with exact
        /// string equality.
        /// </summary>
        public string TypeOperation { get; set; }

        /// <summary>
        ///     Дата отсечки купона (ДТ)
        /// </summary>
        public DateTime? RateDate { get; set; }

        /// <summary>
        ///     Размер платежа облигации
        /// </summary>
        public decimal? Pay1Bond { get; set; }

        /// <summary>
        ///     Дата фиксации (последняя из возможных до даты платежа)
        ///     Дата ожидаемого платежа
        /// </summary>
        public DateTime? PayDate { get; set; }

        /// <summary>
        ///     Дата фиксации(первая из возможных до до предстоящей даты купонного платежа)
        ///     Дата фиксации инструмента (1 дата для купонов, 2 дата для погашения)
        /// </summary>
        public DateTime? FixDate { get; set; }

        /// <summary>
        ///     Продолжительность купонного периода в днях
        /// </summary>
        public decimal? EventPeriod { get; set; }

        /// <summary>
        ///     Тип операции
        /// </summary>
        public string EventType { get; set; }

        /// <summary>
        ///     Дата операции
        /// </summary>
        public DateTime? EventDate { get; set; }

        /// <summary>
        ///     Значение
        /// </summary>
        public decimal? Value { get; set; }
    }
}
