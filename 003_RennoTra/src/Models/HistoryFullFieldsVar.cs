namespace RennoTra.Models
{
    /// <summary>
    /// Extends the base daily history record with valuation, quote, trade and accrued interest
    /// fields. Nullable decimals stay null when a value is absent, so consumers can tell missing
    /// data from zero.
    /// </summary>
    public class HistoryFullFieldsVar: Efir.DataHub.Models.Models.Archive.HistoryFullFields
    {

        /// <summary>
        /// Цена оценки/расчетная цена
        /// </summary>
        public decimal? valuation_price { get; set; }

        /// <summary>
        /// Доходность оцененная
        /// </summary>
        public decimal? valuation_yield { get; set; }
        /// <summary>
        /// Estimated duration, paired with the valuation price and yield above; null when no
        /// valuation exists.
        /// </summary>
        public decimal? valuation_duration { get; set; }

        // определяет, получена ли котировка
        public bool EstQuote { get; set; }

        // определяет, является ли инструмент облигацией
        public bool isBond { get; set; }


        /// <summary>
        /// Средневзвешенная цена за день в валюте Инструмента
        /// </summary>
        public decimal? waprice { get; set; }

        /// <summary>
        /// НКД по итогам дня в валюте Инструмента
        /// </summary>
        public decimal? nkdVal { get; set; }

        /// <summary>
        /// Количество сделок за день
        /// </summary>
        public int num_trades { get; set; }

        /// <summary>
        /// Объем торгов за день в валюте Инструмента по сделкам завершения торгового дня
        /// </summary>
        public decimal? day_vol { get; set; }

        /// <summary>
        /// Максимальная цена спроса за день по сделкам типа Аукцион в валюте Инструмента
        /// </summary>
        public decimal? highbid { get; set; }

        /// <summary>
        /// Минимальная цена предложения за день по сделкам типа Аукцион в валюте Инструмента
        /// </summary>
        public decimal? lowAsk { get; set; }

        /// <summary>
        /// Доля года обращения
        /// </summary>
        public decimal? yearFraction { get; set; }
    }
}
