/*
 * Gathers parameter description texts in one static class and declares the COM-visible interface
 * through which the add-in's system commands are called. The constants spell out each parameter's
 * meaning, allowed values and default, so the same wording can be reused wherever that parameter
 * appears. The interface has a fixed GUID and Description attributes, which give COM clients a
 * stable identity and readable method texts. Through it, clients get command and async-caller
 * objects, test forms and caches, read cache state, check subscriptions, list components and
 * record template telemetry.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
    /// <summary>
    /// Единое описание параметров функций
    /// </summary>
    internal static class ComDescriptions
    {
        /// <summary>
        /// These are const strings, so their text is copied into every assembly that uses them at
        /// compile time, and a wording change only shows up after those assemblies are rebuilt.
        /// Singular and plural texts come in pairs, for a single code and for a list of codes.
        /// </summary>
        public const string CompanyTypedId = "Код организации";
        public const string CompanyTypedIds = "Коды организаций";
        public const string FininstId = "Идентификатор организации в БД Evtalio";
        public const string FininstIds = "Идентификаторы организаций в БД Evtalio";
        public const string FintoolId = "Идентификатор инструмента в БД Evtalio";
        public const string IndexTypedId = "Код индекса";
        public const string IndexesTypedIds = "Коды индексов";
        public const string InstrumentTypedId = "Код инструмента";
        public const string InstrumentTypedIds = "Коды инструментов";
        public const string TradingInstrumentTypedIds = "Коды торговых инструментов";
        public const string DfaInstrumentTypedIds = "Коды инструментов ЦФА";
        /// <summary>
        /// If the caller leaves rating codes out, every RU and BIG3 rating is used.
        /// </summary>
        public const string RatingCodes = "Коды рейтингов (по умолчанию все рейтинги RU и BIG3)";
        /// <summary>
        /// The nine names listed here are the cache type values that callers are told to pass.
        /// </summary>
        public const string CacheTypes = "Тип кэша (FintoolCache, CompaniesCache, IndexesCache, CurrenciesCache, CountriesCache, FuturesCache, MoexSecuritiesCache, TradingInstrumentsCache, OptionsCache)";
        /// <summary>
        /// Each mode can be given as a number or a name, for example 0 or RussianObjects, and Empty
        /// turns freezing off.
        /// </summary>
        public const string FreezingType = "Использовать заморозку рейтингов (Empty - не использовать, 0 или RussianObjects - заморозка рейтингов BIG3 на 01.02.2022 для российских объектов рейтинга, 1 или AllObjects - заморозка рейтингов BIG3 на 01.02.2022 для всех объектов рейтинга). По умолчанию Empty";

        public const string AtLeastTwoRA = "Наличие оценок не менее, чем от 2-х КРА. По умолчанию false";
        /// <summary>
        /// As in the frozen-rating text, a number and a name are interchangeable, so 2 and SK pick
        /// the same scale, and 2 is also the default.
        /// </summary>
        public const string SolvencyScaleCode = "Идентификатор итоговой шкалы (1 или NPF - НПФ стресс-тест, 2 или SK - СК стресс-тест, 3 или Banks - Банки сравнение). По умолчанию 2";
        public const string SolvencyRatingListId = "Имя списка рейтингов (4 - SolvencyAndReinsurer, 5 - Solvency), по умолчанию 5";
        public const string RatingsDate = "Дата, на которую получаются рейтинги. По умолчанию текущая";
        /// <summary>
        /// Here only the numbers 0 and 1 are documented: 0 aggregates by maximum and is the
        /// default, 1 by minimum.
        /// </summary>
        public const string AggDir = "Направление агрегации (0 - МАХ, 1 - MIN). По умолчанию 0";
        public const string AggTypeMany = "Тип агрегации. Допустимые значения: Max, Max2, Max2B, Max2R, Max2BG, Min. По умолчанию Max";
        /// <summary>
        /// The scale-ratio values it accepts are listed by RatingComApi.GetScaleRatios, and the
        /// aggregation group depends on the requested date.
        /// </summary>
        public const string RatingScaleCode = "Идентификатор соотношения шкал (по умолчанию 3 - Банки). Допустимые значения см. RatingComApi.GetScaleRatios. В случае если дата >= 29.04.2022, агрегация производится по группе BIG3_S или по RU_S";
        public const string UsingTypePriority = "Вариант использования иностранных и российских рейтингов. Допустимые значения: Best, Jurisdiction, Rus, Big3. По умолчанию Best";
        public const string PriorityRA = "Приоритетное рейтинговое агентство. Допустимые значения: Akra, Raex, Ncr, Nra, Mds, Sp, Fch, Amb";
        /// <summary>
        /// The accepted range is 0 to 12 months, and the default of 0 turns the depth limit off.
        /// </summary>
        public const string DepthInMonths = "Предельная глубина актуальности рейтинга в месяцах (за пределами этой величины рейтинг агентства не учитывается). Может принимать значения от 0 до 12. По умолчанию 0 - не учитывается";
        /// <summary>
        /// This lists five filters, 0 to 4, each also accepted by name, from no filter up to any
        /// coverage greater than zero.
        /// </summary>
        public const string GuarantorFilter = "Условие отбора гарантов/поручителей. Допустимые значения: None или 0 - Без фильтра (по умолчанию); Solvency или 1 - для СК и НПФ, если гарант/поручитель - государство, то покрытие не меньше номинала, иначе полное покрытие; FullCoverage или 2 - Полное покрытие номинала и купонных выплат независимо от типа организации гаранта/поручителя; FaceValueGuarantee или 3 - Покрытие номинала независимо от типа организации гаранта/поручителя; AnyGuarantee или 4 - любое покрытие > 0";
        /// <summary>
        /// A list other than the Standard one (1) overrides the ratingCodes argument, so the two
        /// should not be documented as combining.
        /// </summary>
        public const string RatingList = "Id или имя списка рейтингов для агреграции (см. RatingComApi.GetAggregationLists). Если не указан, используется список Стандартный (1). Отменяет использование аргумента ratingCodes, в случае, если указан не Стандартный (1)";
        public const string RatingDate = "Дата рейтингов (по умолчанию текущая)";
        public const string UseExpectedRatings = "Учитывать ожидаемые рейтинги. По умолчанию false";

        /// <summary>
        /// These two texts describe the start and end of a date range passed as separate
        /// parameters.
        /// </summary>
        public const string DateStart = "Начало периода";
        public const string DateEnd = "Окончание периода";

        /// <summary>
        /// The flag is false by default, so all days are returned unless the caller asks for
        /// holidays only.
        /// </summary>
        public const string OnlyBannerDays = "Только праздничные дни (по умолчанию false)";
    }

    /// <summary>
    /// COM-класс для выполнения системных команд EfirAddin
    /// </summary>
    [Guid("2610C294-AA35-4CA4-ACA3-67AA5D8E76BF")]
    [Description("COM-класс для выполнения системных команд EfirAddin")]
    [ComVisible(true)]
    public interface IAddinSystem
    {
        /// <summary>
        /// Телеметрия шаблонов
        /// </summary>
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// Создает команду меню риббона
        /// </summary>
        [Description("Создает команду меню риббона")]
        IEfirRibbonCommand CreateRibbonCommand(string name);

        /// <summary>
        /// Unlike CreateAsyncComCaller, this method takes both the API name and the method name as
        /// required arguments, and it has no Description attribute, so COM clients get no
        /// descriptive text for it.
        /// </summary>
        IEfirDataHubCommand CreateDHCommand(string apiName, string methodName);

        /// <summary>
        /// Создает объект типа AsyncComCaller для асинхронного выполнения COM-методов RennoTra
        /// </summary>
        [Description("Создает объект типа AsyncComCaller для асинхронного выполнения COM-методов RennoTra")]
        IAsyncComCaller CreateAsyncComCaller(string apiName, string methodName = null);

        /// <summary>
        /// Тестирует форму, не показывая ее
        /// </summary>
        [Description("Тестирует форму, не показывая ее")]
        bool TestForm(string formName, IFormSettings settings);

        /// <summary>
        /// Очищает кэши
        /// </summary>
        [Description("Очищает кэши")]
        void ClearCache(params object[] cacheTypes);

        /// <summary>
        /// Тестирует кэши
        /// </summary>
        [Description("Тестирует кэши")]
        ITableResult TestCache(string cacheType, object codes);

        /// <summary>
        /// Возвращает статус кэша
        /// </summary>
        [Description("Возвращает статус кэша")]
        int GetCacheState(string cacheType = null);

        /// <summary>
        /// Проверяет наличие подпискок для списка компонентов
        /// </summary>
        [Description("Проверяет наличие подпискок для списка компонентов")]
        ITableResult CheckSubscriptions(object components);

        /// <summary>
        /// Возвращает компонеты надстройки RennoTra
        /// </summary>
        [Description("Возвращает компонеты надстройки RennoTra")]
        ITableResult GetAddinComponents();

        /// <summary>
        /// Добавить запись телеметрии шаблона
        /// </summary>
        /// <param name="objectAction">Действие над объектом</param>
        /// <param name="objectTypeName">Наименование объекта действия, например, "API::Метод"</param>
        /// <param name="objectTypeVersion">Версия объекта действия (аддин, платформа, шаблон)</param>
        [Description("Добавить запись телеметрии шаблона")]
        void AddTemplateTelemetry(string objectAction, string objectTypeName = null, string objectTypeVersion = null);
    }
}
