using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Requests.V2.Archive;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Archive;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс методов объекта модуля <see cref="IArchiveApi"/>
    /// </summary>
    public interface IArchiveApi
    {
        /// <summary>
        /// Получить доходностей облигаций
        /// </summary>
        /// <param name="request">Доходностей облигаций по параметрам</param>
        /// <returns>Список параметров</returns>
        Task<IQueryResult<IEnumerable<BondYieldsFieldsEx>>> BondYieldsAsync(BondYieldsRequest request);
        /// <summary>
        /// Получить последнее значение курса валюты
        /// </summary>
        /// <param name="request">Запрос курса валюты</param>
        /// <returns>Ответ на запрос курса валюты</returns>
        Task<IQueryResult<CurrencyRateResponseEx>> CurrencyRateAsync(CurrencyRateRequest request);
        /// <summary>
        /// Получить запрошенную историю значений курса валюты
        /// </summary>
        /// <param name="request">Запрос истории курса валюты</param>
        /// <returns>История курса валюты</returns>
        Task<IQueryResult<IEnumerable<CurrencyRateHistoryFieldsEx>>> CurrencyRateHistoryAsync(CurrencyRateHistoryRequest request);
        /// <summary>
        /// Получить рыночные данные анализируемого инструмента
        /// </summary>
        /// <param name="request">Запрос рыночных данных по параметрам</param>
        /// <returns>Списки параметров</returns>
        Task<IQueryResult<IEnumerable<EndOfDayFieldsEx>>> EndOfDayAsync(EndOfDayRequestEx request);
        /// <summary>
        /// Получить исторических данные по статистике торгов
        /// </summary>
        /// <param name="request">Запрос исторических данных по статистике торгов</param>
        /// <returns>Ответ на запрос</returns>
        Task<IQueryResult<IEnumerable<HistoryFullFieldsEx>>> HistoryAsync(HistoryRequestEx request);
        /// <summary>
        /// Исторические данные по статистике торгов
        /// </summary>
        /// <param name="request">Запрос исторических данных по статистике биржевых торгов</param>
        /// <returns>Ответ на запрос</returns>
        Task<IQueryResult<IEnumerable<HistoryOfficialFullFieldsV2>>> HistoryOfficialAsync(HistoryRequestEx request);
        /// <summary>
        /// Получить исторические данные по группам инструментов и параметрам
        /// </summary>
        /// <param name="instruments">Идентификаторы рыночных инструментов</param>
        /// <param name="step">Строк в сводной таблице (целочисленное значение)</param>
        /// <param name="grouping">Режим группировки</param>
        /// <param name="timeSortDirection">Режим сортировки по времени</param>
        /// <param name="fields">Запрошенные параметры</param>
        /// <param name="filterByTime">Запрос за конкретную дату или диапазон</param>
        /// <param name="dateFrom">Дата (диапазон) от</param>
        /// <param name="dateTo">Дата (диапазон) до</param>
        /// <returns>Списки параметров по инструментам на запрошенную дату</returns>
        Task<IQueryResult<IEnumerable<MultiHistoryGroupEx>>> MultiHistoryAsync(string[] instruments, string step,
            GroupingType grouping, ListSortDirection timeSortDirection, string[] fields, FilterByTime filterByTime,
            DateTime dateFrom, DateTime dateTo);
        /// <summary>
        /// Получить итоговые данные по анализируемым инструментам и заданным торговым площадкам
        /// </summary>
        /// <param name="idIss">Идентификаторы выпусков ценных бумаг</param>
        /// <param name="otherIds">Код ИСИН</param>
        /// <param name="tradeSites">Коды источников торгов</param>
        /// <param name="boardIds">Коды режимов торгов</param>
        /// <param name="dateFrom">Дата сводки от</param>
        /// <param name="dateTo">Дата сводки до</param>
        /// <param name="fields">Запрошенные параметры</param>
        /// <param name="official">Показатели офф.источника (опциональный, без префикса)</param>
        /// <returns>Итоговые данные по анализируемым инструментам</returns>
        Task<IQueryResult<IEnumerable<EndOfDayOnExchangeFieldsEx>>> EndOfDayOnExchangesAsync(long[] idIss = null, string[] otherIds = null,
            int[] tradeSites = null, string[] boardIds = null, DateTime? dateFrom = null, DateTime? dateTo = null, string[] fields = null, bool official = false);
        /// <summary>
        /// Получить текущие котировки инструментов с ММВБ - текущий торговый день без итогов
        /// </summary>
        /// <param name="engine">Код механизма</param>
        /// <param name="market">Код рынка</param>
        /// <param name="boardIds">Коды режимов торгов</param>
        /// <param name="fintoolIds">Идентификаторы инструмента</param>
        /// <param name="instrumentCodes">Идентификаторы инструментов</param>
        /// <returns>Значения текущих котировок на ММВБ</returns>
        Task<IQueryResult<IEnumerable<HistoryOfficialFullFieldsEx>>> MoexCurrentSnapshotAsync(string engine, string market, string[] boardIds = null, long[] fintoolIds = null, string[] instrumentCodes = null);
    }
}
