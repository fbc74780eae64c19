using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Ставки рыночного риска фондового рынка НКЦ по инструменту.
    /// </summary>
    public class FondMarketRatesTable : Efir.DataHub.Models.Models.IFields
    {
        [Description("Код инструмента")]
        public string Code { get; set; }

        [Description("Дата")]
        public DateTime? Date { get; set; }

        [Description("Номер диапазона")]
        public int? Range { get; set; }

        [Description("Расчетная цена")]
        public decimal? SettlPrice { get; set; }

        [Description("Ставка риска на понижение")]
        public decimal? RateDown { get; set; }

        [Description("Ставка риска на повышение")]
        public decimal? RateUp { get; set; }

        [Description("Нижняя граница диапазона")]
        public decimal? SPlowbound { get; set; }

        [Description("Верхняя граница диапазона")]
        public decimal? SPupbound { get; set; }

        [Description("Принимается в обеспечение")]
        public bool? IsCollateral { get; set; }

        [Description("Запрет коротких продаж")]
        public string BanShortSale { get; set; }

        [Description("Клиринговая организация")]
        public string NameKO { get; set; }

        [Description("Клиринговая организация, принимающая в обеспечение")]
        public string CollateralNameKO { get; set; }

        [Description("Ставка за перенос денежных средств")]
        public decimal? PnltyRateMon { get; set; }

        [Description("Ставка за перенос ценных бумаг")]
        public decimal? PnltyRateSec { get; set; }
    }
}
