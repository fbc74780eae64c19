using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    /// <summary>
    /// Maps a trading site id to that site's settings.
    /// </summary>
    public class MarketActivityConfig
    {
        public Dictionary<int,MarketActivitySiteConfig> TradingSites { get; set; }
    }

    public class MarketActivitySiteConfig
    {
        public string[] boards { get; set; }
        public string[] symbolSuffixes { get; set; }
        public bool officialResults { get; set; }
    }

    public class MarketActivityReportConfig
    {
        /// <summary>
        /// Список обязательных общих полей
        /// </summary>
        public string[] CommonFields { get; set; }
        /// <summary>
        /// Список кодов и расшифровок полей
        /// </summary>
        public FieldDefinition[] Fields { get; set; }
        /// <summary>
        /// Список торговых площадок (вместе с id использующихся полей, официальными итогами и Boards)
        /// </summary>
        public TradingSite[] TradingSites { get; set; }
        /// <summary>
        /// Список поддерживаемых периодов
        /// </summary>
        public ReportPeriod[] Periods { get; set; }

        /// <summary>
        /// Returns null when Fields is null or no code matches; the code match uses
        /// EqualsInvariant.
        /// </summary>
        public FieldDefinition GetField(string code)
            =>
                this.Fields?.FirstOrDefault(v => v.Code.EqualsInvariant(code));
    }

    public class FieldDefinition
    {
        public string Code { get; set; }
        public string NameRus { get; set; }
        public string NameEng { get; set; }
        /// <summary>
        /// AtReportDate and ForPeriod are independent flags, so a field may be marked for both or
        /// neither.
        /// </summary>
        public bool AtReportDate { get; set; }
        public bool ForPeriod { get; set; }
        /// <summary>
        /// В случае если в БД отсутствуют данные по полю
        /// </summary>
        public string NullValue { get; set; }

        /// <summary>
        /// Any language other than Rus falls back to the English name, as in TradingSite and
        /// ReportPeriod.
        /// </summary>
        public string GetName(Language language)
            =>
                language switch
                    {Language.Rus => NameRus, _ => NameEng};
    }

    public class TradingSite
    {
        public int Id { get; set; }
        public string NameRus { get; set; }
        public string NameEng { get; set; }
        /// <summary>
        /// Boards and SymbolSuffixes may be null when the configuration omits them.
        /// </summary>
        public string[] Boards { get; set; }
        public string[] SymbolSuffixes { get; set; }

        public bool OfficialResults { get; set; }

        /// <summary>
        /// Codes of the fields used for this site, which GetField can look up.
        /// </summary>
        public string[] Fields { get; set; }

        public string GetName(Language language)
            =>
                language switch
                    { Language.Rus => NameRus, _ => NameEng };
    }

    public class ReportPeriod
    {
        public int Id { get; set; }
        public string NameRus { get; set; }
        public string NameEng { get; set; }

        /// <summary>
        /// Length of the period in days, for example 30 for a one-month period.
        /// </summary>
        public int Days { get; set; }
        
        public string GetName(Language language)
            =>
                language switch
                    {Language.Rus => NameRus, _ => NameEng};

    }

    public class MarketActivityRow
    {
        /// <summary>
        /// Код инструмента
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Сокращенное наименование инструмента
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// Период
        /// </summary>
        public IEnumerable<MarketActivityRowPeriod> Periods { get; set; }
    }

    public class MarketActivityRowPeriod
    {

        /// <summary>
        /// Period id, matching ReportPeriod.Id.
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// Площадка торгов (Id)
        /// </summary>
        public IEnumerable<MarketActivityReport> Reports { get; set; }
    }

    public class MarketActivityReport
    {

        public int SiteId { get; set; }
        /// <summary>
        /// Объем эмиссии (шт)
        /// </summary>
        public decimal? ISSUE_VOL { get; set; }
        /// <summary>
        /// Объем эмиссии (в валюте)
        /// </summary>
        public decimal? ISSUE_VAL { get; set; }
        /// <summary>
        /// Объем торгов (шт)
        /// </summary>
        public decimal? MARKET_VOL { get; set; }
        /// <summary>
        /// Объем торгов (в валюте)
        /// </summary>
        public decimal? MARKET_VAL { get; set; }
        public decimal? BID_LAST { get; set; }
        public decimal? ASK_LAST { get; set; }
        public decimal? BID_HIGH { get; set; }
        public decimal? ASK_LOW { get; set; }
        /// <summary>
        /// Средневзвешенная цена, %
        /// </summary>
        public decimal? WAP_AVG { get; set; }
        /// <summary>
        /// Количество сделок, учтенных в средневзвешенной цене
        /// </summary>
        public int WAP_COUNT { get; set; }
        /// <summary>
        /// Количество всех сделок
        /// </summary>
        public long TRADE_COUNT { get; set; }
        /// <summary>
        /// Средняя цена, %
        /// </summary>
        public decimal? PRICE_AVG { get; set; }
        /// <summary>
        /// Количество сделок, учтенных в средней цене
        /// </summary>
        public int PRICE_COUNT { get; set; }
        /// <summary>
        /// Суммарный объем в лотах
        /// </summary>
        public long VOL_SUM { get; set; }
        /// <summary>
        /// Суммарный объем в валюте
        /// </summary>
        public decimal VAL_SUM { get; set; }
        /// <summary>
        /// Дата последней сделки по WAP
        /// </summary>
        public DateTime? WAP_DATE_LAST { get; set; }
        /// <summary>
        /// Дата последней сделки по Price
        /// </summary>
        public DateTime? PRICE_DATE_LAST { get; set; }
        public decimal? BID_AVG { get; set; }
        public decimal? ASK_AVG { get; set; }
    }
}
