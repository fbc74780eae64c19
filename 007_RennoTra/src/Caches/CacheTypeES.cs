using System.ComponentModel;

namespace RennoTra.Caches
{
    /// <summary>
    /// CalendarV2Cache is -1 so that All stays 0, the default. Members without explicit values are
    /// numbered in order, so inserting one renumbers those after it.
    /// </summary>
    public enum CacheType
    {
        [Description("Календарь событий")]
        CalendarV2Cache = -1,

        [Description("Весь кэш")]
        All,
        [Description("Кэш в памяти")]
        MemoryCache,
        [Description("Кэш инструментов")]
        FintoolCache,
        [Description("Кэш компаний")]
        CompaniesCache,
        [Description("Кэш стран")]
        CountriesCache,
        [Description("Кэш валют")]
        CurrenciesCache,
        [Description("Кэш индексов")]
        IndexesCache,
        [Description("Кэш фьючерсов")]
        FuturesCache,
        [Description("Кэш опционов")]
        OptionsCache,
        [Description("Кэш торговых инструментов")]
        TradingInstrumentsCache,
        [Description("Кэш инструментов MOEX")]
        MoexSecuritiesCache,
        [Description("Кэш инструментов ЦЦ НРД")]
        RuPriceSecuritiesCache,
        [Description("Кэш инструментов ЦФА")]
        DfaInstrumentsCache,
    }

    /// <summary>
    /// Load state of a cache. Empty is 0 and is the default.
    /// </summary>
    public enum CacheState
    {
        Empty,
        Loading,
        Loaded,
    }
}
