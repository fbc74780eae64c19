/*
 * Defines two enums: CacheType names each cache, and CacheState gives a cache's load state.
 * CacheType gives each member a Russian Description and adds alias names bound to the same values.
 * CacheState adds aliases and negative error codes. Because aliases share values, comparing or
 * switching on a value cannot tell an alias from its target.
 */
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
        /// <summary>
        /// Implicit numbering from All = 0 gives MemoryCache 1, FintoolCache 2, CompaniesCache 3,
        /// and so on up to DfaInstrumentsCache 12.
        /// </summary>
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

        /// <summary>
        /// Aliases add no new values. ToString on a value with several names returns one of them,
        /// not necessarily the one parsed. Repeating the Description on each alias keeps the same
        /// text whichever name is reflected.
        /// </summary>
        [Description("Весь кэш")]
        Any = All,
        [Description("Кэш в памяти")]
        Memory = MemoryCache,
        [Description("Кэш инструментов")]
        Fintools = FintoolCache,
        [Description("Кэш инструментов")]
        Fintool = FintoolCache,
        [Description("Кэш инструментов")]
        Instrument = FintoolCache,
        [Description("Кэш инструментов")]
        BaseSecurity = FintoolCache,
        [Description("Кэш компаний")]
        Emitents = CompaniesCache,
        [Description("Кэш стран")]
        Countries = CountriesCache,
        [Description("Кэш валют")]
        Currencies = CurrenciesCache,
        [Description("Кэш индексов")]
        Indexes = IndexesCache,
        [Description("Кэш индексов")]
        Index = IndexesCache,
        [Description("Кэш фьючерсов")]
        MoexFutures = FuturesCache,
        [Description("Кэш опционов")]
        MoexOptions = OptionsCache,
        [Description("Кэш опционов")]
        Options = OptionsCache,
        [Description("Кэш торговых инструментов")]
        TradingInstruments = TradingInstrumentsCache,
        [Description("Кэш инструментов MOEX")]
        MoexSecurities = MoexSecuritiesCache,
        [Description("Кэш инструментов ЦЦ НРД")]
        RuPriceSecurities = RuPriceSecuritiesCache,
        [Description("Кэш инструментов ЦЦ НРД")]
        RuPriceSecurity = RuPriceSecuritiesCache,
        [Description("Кэш инструментов ЦФА")]
        DfaInstruments = DfaInstrumentsCache,

        /// <summary>
        /// This lowercase alias lets a case-sensitive Enum.Parse of "emitents" succeed, giving
        /// CompaniesCache, value 3.
        /// </summary>
        [Description("Кэш компаний")]
        emitents = CompaniesCache,
    }

    /// <summary>
    /// Load state of a cache. Empty is 0 and is the default. Errors are negative, and 3 is left
    /// free for the "all caches loaded" answer of GetCacheState.
    /// </summary>
    public enum CacheState
    {
        Empty,
        Loading,
        Loaded,

        NotLoaded = Empty,
        NotCached = Empty,
        Unloaded = Empty,
        Updating = Loading,
        Cached = Loaded,
        Ok = Loaded,
        /// <summary>
        /// These explicit values 4 to 6 come after the free 3. They are not aliases, so they
        /// compare unequal to Loaded.
        /// </summary>
        LocalStorage = 4,
        InMemory = 5,
        Partial = 6,
        /// <summary>
        /// Negative values mark failures, so a test such as state &lt; 0 covers all three error
        /// states.
        /// </summary>
        Error = -1,
        FailedReload = -2,
        NoConnection = -3,
    }
}
