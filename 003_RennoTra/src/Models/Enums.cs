/*
 * Defines the option enums behind settings and sheet functions, most with a Description attribute
 * carrying a Russian label. Many add alias members that reuse an existing value, so several
 * spellings stand for one number and Enum.Parse accepts any of them. Aliases usually copy the
 * Description of their target, so either name gives the same label. When names share a value,
 * Enum.ToString on it may return any one of them, so code that needs a fixed text should read the
 * Description, not the name.
 */
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Тип периода, для которого показываются данные
    /// </summary>
    public enum ViewPeriod
    {
        /// <summary>
        /// Актуальные цены на дату
        /// </summary>
        [Description("Актуальные цены на дату")]
        SingleDate = 1,
        /// <summary>
        /// История изменений
        /// </summary>
        [Description("История изменений")]
        DatePeriod = 0,

        /// <summary>
        /// Month has value 0 like DatePeriod, so default(ViewPeriod) is the history mode, not
        /// SingleDate (1).
        /// </summary>
        [Description("История изменений")]
        Month = DatePeriod,
    }

    /// <summary>
    /// Язык
    /// </summary>
    public enum Language
    {
        [Description("Русский")]
        Russian = 0,
        [Description("Английский")]
        English = 1,

        /// <summary>
        /// These short codes only add spellings. Any of them, parsed case-insensitively, yields
        /// Russian (0) or English (1), so choosing either name never changes the stored number.
        /// </summary>
        [Description("Русский")]
        RU = Russian,
        [Description("Русский")]
        RUS = Russian,
        [Description("Русский")]
        Ru = Russian,
        [Description("Русский")]
        Rus = Russian,
        [Description("Английский")]
        EN = English,
        [Description("Английский")]
        En = English,
    }

    [Obsolete]
    public enum MoexHeaderType
    {
        [Description("Русское название")]
        RusName = 0,
        [Description("Кодовое имя")]
        Code = 1
    }

    /// <summary>
    /// Источник цен для задания предельной погрешности
    /// </summary>
    public enum MoexPriceType
    {
        /// <summary>
        /// Биржевая цена
        /// </summary>
        Market,
        /// <summary>
        /// Цена закрытия
        /// </summary>
        Close,
        /// <summary>
        /// Средневзвешенная цена
        /// </summary>
        AvgPrice,

        /// <summary>
        /// Closes is the same value as Close (1). Market is 0 and therefore the default.
        /// </summary>
        Closes = Close,
    }

    /// <summary>
    /// Флаги временных типов рейтинга
    /// </summary>
    [Flags]
    public enum RatingObjType
    {
        /// <summary>
        /// Не определенный
        /// </summary>
        Unset = 0,
        /// <summary>
        /// Бумага
        /// </summary>
        [Description("Инструменты")]
        Instruments = 1,
        /// <summary>
        /// Компания
        /// </summary>
        [Description("Компании")]
        Companies = 2,
        /// <summary>
        /// Все
        /// </summary>
        [Description("Все")]
        All = 7,

        /// <summary>
        /// Each alias below copies the value and label of Companies (2) or Instruments (1). None of
        /// them adds a new bit.
        /// </summary>
        [Description("Иностранные эмитенты")]
        ForeignIssuers = 4,
        [Description("Компании")]
        Company = Companies,
        [Description("Компании")]
        Issuer = Companies,
        [Description("Компании")]
        REMASTER = Companies,
        [Description("Инструменты")]
        Instrument = Instruments,
        [Description("Инструменты")]
        FinancialInstrument = Instruments,
        [Description("Инструменты")]
        Security = Instruments,
        [Description("Инструменты")]
        Securities = Instruments,
    }

    /// <summary>
    /// Тип отчетности
    /// </summary>
    public enum MSFOReportType
    {
        /// <summary>
        /// Простой отчет
        /// </summary>
        Simple = 0,
        /// <summary>
        /// Расширенный отчет
        /// </summary>
        Extended = 1,
        /// <summary>
        /// Банки
        /// </summary>
        Bank = 2,
        /// <summary>
        /// Настраиваемый
        /// </summary>
        Custom = 3,

        /// <summary>
        /// Primary is Simple (0), the default report type.
        /// </summary>
        Primary = Simple,
    }

    /// <summary>
    /// The explicit values 2011 and 2012 sit far from zero. default(RsbuFieldsType) is Undefined,
    /// and its alias All is also 0.
    /// </summary>
    public enum RsbuFieldsType
    {
        Undefined = 0,
        RsbuBefore2012 = 2011,
        RsbuAfter2012 = 2012,

        All = Undefined,
        OldVersion = RsbuBefore2012,
        NewVersion = RsbuAfter2012,
    }

    public enum SubscriptionStatus
    {
        [Description("Не требуется")]
        NotNeeded,
        [Description("Полная")]
        Full,
        [Description("Частичная")]
        Partial,
        [Description("Отсутствует")]
        None,

        /// <summary>
        /// Every alias below takes its target's value and label. NotNeeded is 0 and so is the
        /// default status; Full is 1, Partial 2 and None 3.
        /// </summary>
        [Description("Полная")]
        Free = Full,
        [Description("Полная")]
        Available = Full,
        [Description("Не требуется")]
        Own = NotNeeded,
        [Description("Не требуется")]
        NotRequired = NotNeeded,
        [Description("Частичная")]
        Limitted = Partial,
        [Description("Отсутствует")]
        Unavailable = None,
    }

    public enum RatingsHistorySortOrder
    {
        Asc,
        Desc,

        DT_Desc = Desc,
        /// <summary>
        /// An unassigned member takes the previous member's value plus one. DefaultByActionType
        /// follows DT_Desc (1), so it gets 2 and is distinct from Asc and Desc.
        /// </summary>
        DefaultByActionType,
    }

    /// <summary>
    /// Agencies are numbered 0 to 7 in declaration order, AKRA first. Inserting or reordering
    /// members shifts every stored number after that point.
    /// </summary>
    public enum PriorityAgency
    {
        [Description("АКРА")]
        AKRA,
        [Description("Эксперт РА")]
        RAEX,
        [Description("НКР")]
        NCR,
        [Description("НРА")]
        NRA,
        [Description("Moody’s")]
        MDS,
        [Description("Standard and Poor’s")]
        SP,
        [Description("Fitch")]
        FCH,
        [Description("AM Best")]
        AMB,
    }

    public enum UsingTypePriority
    {
        /// <summary>
        /// Выбирается лучший рейтинг среди всех рейтинговых агентств (минимальным будет номер).
        /// </summary>
        [Description("Лучший рейтинг среди всех")]
        Best,
        /// <summary>
        /// Для российских эмитентов – все, для иностранных – только BIG3.
        /// </summary>
        [Description("Российские для российских, только BIG3 для иностранных")]
        Jurisdiction,
        /// <summary>
        /// Для российских эмитентов – все, для иностранных – все, кроме BIG3. При этом, если есть признак «применение иностранной шкалы» и присутствует фильтр агентств, то иностранная шкала берется не из PriorityAgencies, а из списка агентств.
        /// </summary>
        [Description("Российские для российских, российские или BIG3 для иностранных")]
        Rus,
        /// <summary>
        /// только BIG3
        /// </summary>
        [Description("Только BIG3")]
        Big3,

        /// <summary>
        /// These three have no Description and continue the sequence after Big3 (3): ACTUALS 4, All
        /// 5 and AssessOnTime 6.
        /// </summary>
        ACTUALS,
        All,
        AssessOnTime,
    }

    /// <summary>
    /// Only 4 and 5 are named, so default(RatingList), which is 0, matches no member.
    /// </summary>
    public enum RatingList
    {
        [Description("Solvency+Reinsurer")]
        SolvencyAndReinsurer = 4,
        [Description("Solvency")]
        Solvency = 5
    }

    public enum ModelFieldsView
    {
        [Description("Коды")]
        Codes = 0,
        [Description("Описания")]
        Descriptions = 1,
        [Description("Коды с описаниями в комментариях")]
        CodesAndComments = 2,

        [Description("Наименования")]
        Names = 3,
        /// <summary>
        /// Russian is an alias of Names (3) and has the same label. Codes (0) is the default view.
        /// </summary>
        [Description("Наименования")]
        Russian = Names,
    }

    /// <summary>
    /// Values are 0 to 2 in declaration order, so Future is the default.
    /// </summary>
    public enum TradingInstrumentType
    {
        [Description("Фьючерс")]
        Future,
        [Description("Опцион")]
        Option,
        [Description("Межмесячный спред")]
        Spread
    }

    public enum RiskDateType
    {
        [Description("Строго на указанную дату")]
        ACTUAL,
        [Description("На ближайшую окончившуюся торговую сессию (максимальная протяжка LAST_TRADE_DATE - 12 месяцев)")]
        LAST_TRADE_DATE,

        /// <summary>
        /// These are new values 2 to 6, not aliases. Exact is not equal to ACTUAL (0), and Last is
        /// not equal to LAST_TRADE_DATE (1).
        /// </summary>
        Exact,
        Last,
        TradeDate,
        CurveDate,
        AvailableReported,
    }

    /// <summary>
    /// Global is 0 and the default; Ru is 1.
    /// </summary>
    public enum ScoringScaleType
    {
        Global,
        Ru
    }

    /// <summary>
    /// The members start at 1, so an unset TestPerfomanceMode is 0 and has no name.
    /// </summary>
    public enum TestPerfomanceMode
    {
        CollectData = 1,
        TestPerfomance = 2,

        /// <summary>
        /// The aliases reuse 1 and 2, so either spelling selects the same mode.
        /// </summary>
        WriteDataHubResponse = CollectData,
        PerformanceTest = TestPerfomance,
    }

    public enum UpdateResult
    {
        NoUpdates,
        UpdatedSuccesfully,
        DounloadedSuccesfully,
        Failed,
        UpdateInProgress,
        Cancelled,
        Skipped,

        /// <summary>
        /// NoUpdatesFound and NothingToUpdate are both NoUpdates (0). Success and DownloadSuccess
        /// are both DounloadedSuccesfully (2), not UpdatedSuccesfully (1).
        /// </summary>
        NoUpdatesFound = NoUpdates,
        NothingToUpdate = NoUpdates,
        Success = DounloadedSuccesfully,
        DownloadSuccess = DounloadedSuccesfully,
        /// <summary>
        /// Error and ProcessStartError both equal Failed (3). DownloadStarted equals
        /// UpdateInProgress (4), and DialogCanceled equals Cancelled (5).
        /// </summary>
        Error = Failed,
        ProcessStartError = Failed,
        DownloadStarted = UpdateInProgress,
        DialogCanceled = Cancelled,
        UpdateAvaliable,
    }

    public enum SortDirection
    {
        [Description("По возрастанию")]
        Ascending,
        [Description("По убыванию")]
        Descending,

        /// <summary>
        /// Asc and Desc repeat values 0 and 1 with the same labels, so parsing either form gives
        /// the same direction.
        /// </summary>
        [Description("По возрастанию")]
        Asc = Ascending,
        [Description("По убыванию")]
        Desc = Descending,
    }


    /// <summary>
    /// Ориентация таблицы документа.
    /// </summary>
    [Description("Ориентация таблицы")]
    public enum TableLayout
    {
        /// <summary>
        /// Таблица в «вертикальной» (книжной) компоновке.
        /// </summary>
        [Description("Вертикальная")]
        Vertical,
        /// <summary>
        /// Таблица в «горизонтальной» (альбомной) компоновке.
        /// </summary>
        [Description("Горизонтальная")]
        Horizontal
    }

    public enum TradingSession
    {
        Morning,
        Main,
        AfterHours,
        Totals,

        /// <summary>
        /// All and Both both equal Totals (3), and InvestingSession equals Morning (0), the
        /// default.
        /// </summary>
        InvestingSession = Morning,
        Evening = AfterHours,
        All = Totals,
        Both = Totals,
    }

    /// <summary>
    /// Действие с купонами с величиной неизвестной на текущую дату
    /// </summary>
    public enum UnknownCouponAction
    {
        [Description("Не заполнять")]
        DontFill,
        [Description("Последняя известная ставка купона")]
        FillLastCouponRate,
        [Description("Последняя известная величина выплаты на 1 облигацию")]
        FillLastPay1Bond,

        /// <summary>
        /// None and Rate reuse values 0 and 1. FillLastPay1Bond (2) has no alias.
        /// </summary>
        [Description("Не заполнять")]
        None = DontFill,
        [Description("Последняя известная ставка купона")]
        Rate = FillLastCouponRate,
    }

    public enum TimeTableDateField
    {
        [Description("Дата события (eventDate)")]
        EventDate = 0,
        [Description("Дата фактического платежа (payDate)")]
        PayDate,
        [Description("Дата фиксации владельцев (fixDate)")]
        FixDate,

        /// <summary>
        /// PeriodDate equals EventDate (0). PayOrFixDate equals FixDate (2), not PayDate (1), and
        /// carries the fixDate label.
        /// </summary>
        [Description("Дата события (eventDate)")]
        PeriodDate = EventDate,
        [Description("Дата фиксации владельцев (fixDate)")]
        PayOrFixDate = FixDate,
    }
}
