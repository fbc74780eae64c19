/*
 * Describes one Excel row of bond calculation results. Each property is mapped by ExcelColumn to a
 * column caption, and row and field members come from IExcelRow and IFields. Most values are
 * nullable, so a row can hold no value for them.
 */
using System;
using Common;
using Common.RowExtensions;
using Efir.DataHub.Models.Models;
using NetOffice.ExcelApi;

namespace RennoTra.EfirFunctions
{
    interface ICalculateBondFields : IExcelRow, IFields
    {
        /// <summary>
        /// Identifier of the instrument that the row's results belong to, per its caption.
        /// </summary>
        [ExcelColumn("Идентификатор инструмента")]
        string Id { get; set; }

        [ExcelColumn("Доходность простая по последней цене, %")]
        decimal? syield { get; set; }

        [ExcelColumn("Доходность текущая по последней цене, %")]
        decimal? cyield { get; set; }

        [ExcelColumn("PVPB")]
        decimal? pvbp { get; set; }

        [ExcelColumn("Выпуклость")]
        decimal? convx { get; set; }

        /// <summary>
        /// The two durations differ in unit: durmd is a decimal percentage and dur an integer
        /// number of days, per their captions.
        /// </summary>
        [ExcelColumn("Дюрация модифицированная, %")]
        decimal? durmd { get;set; }

        [ExcelColumn("Дюрация по Маколею, дней")]
        int? dur { get; set; }

        [ExcelColumn("Доходность по последней сделке, %")]
        decimal? yield { get; set; }

        /// <summary>
        /// Date that the at-date fields refer to. Both accrint_at_date and faceval_at_date are
        /// valued at this offer or redemption date.
        /// </summary>
        [ExcelColumn("Дата оферты/погашения")]
        DateTime? date { get; set; }

        [ExcelColumn("НКД в валюте номинала на дату оферты/погашения")]
        decimal? accrint_at_date { get; set; }

        [ExcelColumn("Номинал на дату расчета")]
        decimal? cfaceval { get; set; }

        [ExcelColumn("НКД в валюте номинала на дату расчета")]
        decimal? accrint { get; set; }

        /// <summary>
        /// Price appears both clean and full, each in face-value currency and in percent:
        /// price/price_pct and fullprice/fullprice_pct.
        /// </summary>
        [ExcelColumn("Чистая цена в валюте номинала")]
        decimal? price { get; set; }

        [ExcelColumn("Валюта номинала")]
        string facevalcur { get; set; }

        [ExcelColumn("Полная цена, %")]
        decimal? fullprice_pct { get; set; }

        [ExcelColumn("НКД, %")]
        decimal? accrint_pct { get; set;}

        [ExcelColumn("Чистая цена, %")]
        decimal? price_pct { get; set; }

        /// <summary>
        /// Offer number, read together with is_offer.
        /// </summary>
        [ExcelColumn("Номер оферты")]
        int? offer_id { get; set; }

        /// <summary>
        /// Unlike its neighbours, this is non-nullable, so it always holds a value. True matches
        /// the caption's 1 (to offer) and false its 0 (to redemption).
        /// </summary>
        [ExcelColumn("Расчет к оферте(1)/погашению(0)")]
        bool is_offer { get; set; }

        [ExcelColumn("Полная цена в валюте номинала")]
        decimal? fullprice { get; set; }

        [ExcelColumn("Номинал на дату оферты/погашения")]
        decimal? faceval_at_date { get; set; }
    }
}
