using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;
using RennoTra.Models;

namespace RennoTra
{
    /// <summary>
    /// COM contract for Moscow Exchange data; defaults given by DefaultParameterValue let VBA leave
    /// trailing arguments out.
    /// </summary>
    [ComVisible(true)]
    [Guid("92B46730-D9E4-40AA-9E92-B6403C15D9CD")]
    public interface IMoexComApi
    {
        /// <summary>
        /// Shared telemetry object used by templates.
        /// </summary>
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// Возвращает официальные итоги торгов
        /// </summary>
        [Description("Возвращает официальные итоги торгов")]
        ITableResult GetMoexTradeHistory(string engine, string market,
            [Optional][DefaultParameterValue(null)] object boards,
            [Optional][DefaultParameterValue(null)] object dateFrom,
            [Optional][DefaultParameterValue(null)] object dateTo,
            [Optional][DefaultParameterValue(2)] object tradingSession);

        /// <summary>
        /// Официальные итоги Мосбиржи по инструментам
        /// </summary>
        [Description("Официальные итоги Мосбиржи по инструментам")]
        ITableResult GetMoexOfficialResult(object instrumentTypedIds,
            object boardId, object dateFrom, object dateTo = null, TradingSession session = TradingSession.All);

        /// <summary>
        /// Возвращает срез текущего состояния торгов из основных режимов торгов по акциям, облигациям, фьючерсам, валюте и индексам
        /// </summary>
        [Description("Возвращает срез текущего состояния торгов из основных режимов торгов по акциям, облигациям, фьючерсам, валюте и индексам")]
        ITableResult GetCurrentSnapshot(string engine, string market, object instrumentIds,
            object boardIds = null);

        /// <summary>
        /// Возвращает справочник Базовых Активов ПФИ Мосбиржи
        /// </summary>
        [Description("Возвращает справочник Базовых Активов ПФИ Мосбиржи")]
        ITableResult DerivativeBaseAssets([Optional][DefaultParameterValue(null)] object dateFrom,
                                                [Optional][DefaultParameterValue(null)] object dateTo,
                                                [Optional][DefaultParameterValue(0)] object derivativeType);

        /// <summary>
        /// Возвращает справочник фьючерсов Мосбиржи
        /// </summary>
        [Description("Возвращает справочник фьючерсов Мосбиржи")]
        ITableResult GetFuturesList(object expirationDateMin = null, object expirationDateMax = null, object baseAssets = null);

        /// <summary>
        /// Возвращает справочник опционов Мосбиржи
        /// </summary>
        [Description("Возвращает справочник опционов Мосбиржи")]
        ITableResult GetOptionsList([Optional][DefaultParameterValue(null)] object startDate,
            [Optional][DefaultParameterValue(null)] object endDate,
            [Optional][DefaultParameterValue(0)] object baseAssetsCategory, object baseAssets = null);

        /// <summary>
        /// Возвращает параметры производных финансовых инструментов.
        /// </summary>
        [Description("Возвращает параметры производных финансовых инструментов.")]
        ITableResult GetPfiParams(object instrumentCodes, object date,
            [Optional][DefaultParameterValue(0)] object moexPriceType);

        /// <summary>
        /// Возвращает расчетные параметры опционов на заданную дату
        /// </summary>
        [Description("Возвращает расчетные параметры опционов на заданную дату")]
        ITableResult GetOptionValues(object optionCodes, object date);

        /// <summary>
        /// Возвращает параметры опционов
        /// </summary>
        [Description("Возвращает параметры опционов")]
        ITableResult GetOptionParams(object optionCodes, object calcDate = null);

        /// <summary>
        /// Возвращает статистические параметры по ключевым срокам срочного рынка, НКЦ
        /// </summary>
        [Description("Возвращает статистические параметры по ключевым срокам срочного рынка, НКЦ")]
        ITableResult GetNccStatParamsFutures(object instrumentTypedIds = null, object startDate = null, object endDate = null);

        /// <summary>
        /// Возвращает краткое описание ценных бумаг фондового рынка
        /// </summary>
        [Description("Возвращает краткое описание ценных бумаг фондового рынка")]
        ITableResult GetStocks(object instrumentTypedIds = null, object primaryBoardIds = null, object isTraded = null, object instrumentTypes = null, object instrumentBoardGroupIds = null);

        /// <summary>
        /// Возвращает описание режимов торгов (boards) ценных бумаг фондового рынка
        /// </summary>
        [Description("Возвращает описание режимов торгов (boards) ценных бумаг фондового рынка")]
        ITableResult GetStockBoards(object instrumentTypedIds = null, object isPrimary = null, object listedFrom = null, object listedTo = null, object isTraded = null, object currencyIds = null);

        /// <summary>
        /// Значения динамических риск-параметров для оценки рыночных рисков по заданным инструментам
        /// </summary>
        [Description("Значения динамических риск-параметров для оценки рыночных рисков по заданным инструментам")]
        ITableResult GetNccMarketRisk(object date, object array);

        /// <summary>
        /// Рыночные риски по заданным инструментам (НКЦ)
        /// </summary>
        [Description("Рыночные риски по заданным инструментам (НКЦ)")]
        ITableResult GetFondMarketRates(object instrumentTypedIds, object date, int quantity = 0, int range = 3, int depth = 90);

        /// <summary>
        /// Валидирует код ПФИ
        /// </summary>
        [Description("Валидирует код ПФИ")]
        int ValidatePfiCode(string code);
    }
}
