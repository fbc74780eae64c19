/*
 * Holds one row of clearing-house market-risk rates for an instrument as flat properties, each
 * tagged with its Excel column caption. Every value-type property is nullable, so an absent date,
 * number or flag stays null instead of becoming 0 or false.
 */
using System;
using Common;

namespace RennoTra.Models
{
    /// <summary>
    /// Ставки рыночного риска фондового рынка НКЦ по инструменту.
    /// </summary>
    public class FondMarketRatesTable : Efir.DataHub.Models.Models.IFields
    {
        [ExcelColumn("Код инструмента")]
        public string Code { get; set; }

        [ExcelColumn("Дата")]
        public DateTime? Date { get; set; }

        [ExcelColumn("Номер диапазона")]
        public int? Range { get; set; }

        [ExcelColumn("Расчетная цена")]
        public decimal? SettlPrice { get; set; }

        [ExcelColumn("Ставка риска на понижение")]
        public decimal? RateDown { get; set; }

        [ExcelColumn("Ставка риска на повышение")]
        public decimal? RateUp { get; set; }

        /// <summary>
        /// This and SPupbound are the lower and upper bounds of the range numbered by Range.
        /// </summary>
        [ExcelColumn("Нижняя граница диапазона")]
        public decimal? SPlowbound { get; set; }

        [ExcelColumn("Верхняя граница диапазона")]
        public decimal? SPupbound { get; set; }

        [ExcelColumn("Принимается в обеспечение")]
        public bool? IsCollateral { get; set; }

        /// <summary>
        /// Unlike IsCollateral, the short-sale ban is kept as text rather than as a flag.
        /// </summary>
        [ExcelColumn("Запрет коротких продаж")]
        public string BanShortSale { get; set; }

        [ExcelColumn("Клиринговая организация")]
        public string NameKO { get; set; }

        [ExcelColumn("Клиринговая организация, принимающая в обеспечение")]
        public string CollateralNameKO { get; set; }

        [ExcelColumn("Ставка за перенос денежных средств")]
        public decimal? PnltyRateMon { get; set; }

        [ExcelColumn("Ставка за перенос ценных бумаг")]
        public decimal? PnltyRateSec { get; set; }
    }
}
