/*
 * Extends the official full history row with request fields, a trade site and derived price
 * fields. The row is keyed by instrument id.
 */
using System;
using System.ComponentModel;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Archive;

namespace RennoTra.Models
{
    /// <summary>
    /// Names the fields listed for ExcludeFields, including the time_dt backing value that the time
    /// property hides.
    /// </summary>
    [ExcludeFields("RequestedTradeSite", "id", "time_dt")]
    public class EndOfDayFieldsEx : HistoryOfficialFullFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        public long GetSecondaryId()
        {
            return fintoolId;
        }

        public string RequestedTradeSite { get; set; }

        #region Производные поля

        [Description("Время последнего события по инструменту (сделки или котировки)")]
        public new DateTime? time
        {
            get { return time_dt; }
            set { base.time = value.ToString(); }
        }

        [Description("Дата погашения (экспирации) типа DateTime")]
        public DateTime? mat_date_dt
        {
            get { return mat_date.TryParseDateTime(); }
        }

        /// <summary>
        /// The fields from here on are plain settable values. Nothing in this class computes them.
        /// </summary>
        [Description("Накопленная стоимость")]
        public decimal? total_return { get; set; }

        [Description("Полная цена, %")]
        public decimal? full_price_pct { get; set; }

        [Description("Текущая цена")]
        public decimal? lcurrentprice { get; set; }

        [Description("Предыдущее официальное закрытие")]
        public decimal? prevlclose { get; set; }

        [Description("Изменение текущей цены")]
        public decimal? lcp_chng { get; set; }

        [Description("Изменение текущей цены, %")]
        public decimal? lcp_chng_pct { get; set; }

        #endregion
    }

    public class EndOfDayOnExchangeFieldsEx : EndOfDayOnExchangeFields, IRequestedCode
    {
        public bool IsEmpty { get; set; }
        public string RequestedCode { get; set; }

        public string RequestedType { get; set; }

        public string RequestedCodeError { get; set; }

        /// <summary>
        /// Virtual, so subclasses can key rows differently. A null id becomes 0.
        /// </summary>
        public virtual long GetSecondaryId()
        {
            return id ?? 0;
        }
    }
}
