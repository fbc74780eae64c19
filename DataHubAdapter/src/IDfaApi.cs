using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Dfa;
using Efir.DataHub.Models.Requests.V2.Dfa;
using RennoTra.Models;
using RennoTra.Models.DhModelsExtensions;
using CommonClassificationRequest = DataHubAdapter.CommonClassificationRequest;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс методов объекта модуля "Структурированные финансовые инструменты"
    /// </summary>
    public interface IDfaApi
    {
        /// <summary>
        /// Классификация ценной бумаги от бекенда
        /// </summary>
        /// <param name="filter">Фильтр запроса</param>
        /// <returns>Классификация ценной бумаги</returns>
        Task<IQueryResult<IEnumerable<ClassificationFields>>> ClassificationAsync(string filter = null);

        /// <summary>
        /// Классификация ценной бумаги
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Классификация ценной бумаги</returns>
        Task<IQueryResult<IEnumerable<CommonClassificationFields>>> CommonClassificationAsync(CommonClassificationRequest request);

        /// <summary>
        /// Общая таблица структурированных финансовых инструментов
        /// </summary>
        /// <param name="types">Список типов оценки  инструментов</param>
        /// <param name="filter">Фильтр запроса</param>
        /// <returns>Общая таблица структурированных финансовых инструментов</returns>
        Task<IQueryResult<IEnumerable<DfaCommonDataFields>>> CommonDataAsync(int[] types = null, string filter = null);

        /// <summary>
        /// Общая таблица структурированных финансовых инструментов с пагинацией
        /// </summary>
        /// <param name="request">Описывает запрос DataHub пользователя</param>
        /// <param name="token">Токен отмены</param>
        /// <returns>Общая таблица структурированных финансовых инструментов</returns>
        Task<IQueryResult<IEnumerable<DfaCommonDataFields>>> CommonDataPagingAsync(DfaCommonDataCacheRequest request, CancellationToken? token = null);

        /// <summary>
        /// Общая таблица структурированных финансовых инструментов с информацией именно об обновленных параметрах
        /// </summary>
        /// <param name="updateDate">Дата обновления</param>
        /// <returns>Общая таблица структурированных финансовых инструментов</returns>
        Task<IQueryResult<IEnumerable<DfaCommonDataFields>>> CommonDataCacheAsync(DateTime? updateDate);

        /// <summary>
        /// Поиск по кодам ценных бумаг
        /// </summary>
        /// <param name="dateFrom">Дата "с"</param>
        /// <param name="dateTo">Дата "по"</param>
        /// <param name="filter">Фильтр запроса</param>
        /// <returns>Коды ценных бумаг </returns>
        Task<IQueryResult<IEnumerable<FintoolCodesFields>>> FintoolCodesAsync(DateTime dateFrom, DateTime? dateTo = null, string filter = null);

        /// <summary>
        /// Получить типы ценных бумаг
        /// </summary>
        /// <returns>Типы ценных бумаг</returns>
        Task<IQueryResult<IEnumerable<TypeGroupsFields>>> TypeGroupsAsync();

        /// <summary>
        /// Типы ценных бумаг
        /// </summary>
        /// <returns>Типы ценных бумаг</returns>
        Task<IQueryResult<IEnumerable<TypesFields>>> TypesAsync();

        /// <summary>
        /// Событийный календарь дат
        /// </summary>
        /// <param name="fintoolIds">Идентификаторы инструментов</param>
        /// <param name="eventTypes">Виды событий (погашение, выплата, дефолт, обеспечение)</param>
        /// <param name="startDate">Дата с</param>
        /// <param name="endDate">Дата по</param>
        /// <param name="isShowDefault">Отображать записи по дефолту без платежа (только по облигациям)</param>
        /// <returns>Событийный календарь дат</returns>
        Task<IQueryResult<IEnumerable<DfaTimeTableFieldsEx>>> CalendarAsync(long[] fintoolIds, string[] eventTypes,
            DateTime? startDate = null, DateTime? endDate = null, bool isShowDefault = false);

        /// <summary>
        /// Данные о дефолте
        /// </summary>
        /// <param name="primaryIds">Идентификаторы инструментов</param>
        /// <param name="dateFrom">Дата с</param>
        /// <param name="dateTo">Дата по</param>
        /// <returns>Данные о дефолте</returns>
        Task<IQueryResult<IEnumerable<DfaDefaultEventsFieldsEx>>> DefaultEventsAsync(long[] primaryIds, DateTime dateFrom, DateTime dateTo);

        /// <summary>
        /// Получить объекты финансовых инструментов
        /// </summary>
        /// <returns>Объекты финансовых инструментов</returns>
        Task<IQueryResult<IEnumerable<EmitentsFields>>> EmitentsAsync();

        /// <summary>
        /// Роли организаций
        /// </summary>
        /// <returns>Роли организаций</returns>
        Task<IQueryResult<IEnumerable<ListOrgRolesFields>>> OrgRolesAsync();

        /// <summary>
        /// Данные по аукционам
        /// </summary>
        /// <param name="beginDate">С</param>
        /// <param name="endDate">По</param>
        /// <returns>Данные по аукционам</returns>
        Task<IQueryResult<IEnumerable<DfaAuctionDataFieldsEx>>> AuctionDataAsync(DateTime beginDate, DateTime? endDate);

        /// <summary>
        /// Данные для расчета доходностей плавающих купонов инструментов
        /// </summary>
        /// <param name="fintoolIds">Идентификаторы инструментов</param>
        /// <param name="date">Дата купона</param>
        /// <param name="showFuturePeriods">Показывать купоны на два года вперед</param>
        /// <returns>Данные для расчета доходностей плавающих купонов инструментов</returns>
        Task<IQueryResult<IEnumerable<FloaterDataFields>>> FloaterDataAsync(long[] fintoolIds, DateTime? date, bool showFuturePeriods = false);

        /// <summary>
        /// Организаторы по компаниям
        /// </summary>
        /// <param name="fininstIds">Идентификаторы компаний</param>
        /// <param name="roleIds">Идентификаторы ролей организаций</param>
        /// <param name="date">Дата сделки</param>
        /// <returns>Организаторы по компаниям</returns>
        Task<IQueryResult<IEnumerable<DfaFintoolByCompanyOrganizersFieldsEx>>> OrganizersByCompaniesAsync(long[] fininstIds, long[] roleIds = null, DateTime? date = null);

        /// <summary>
        /// Организаторы на компании по инструментам
        /// </summary>
        /// <param name="fintoolIds">Идентификаторы инструментов</param>
        /// <param name="roleIds">Идентификаторы ролей организаций</param>
        /// <param name="date">Дата сделки</param>
        /// <returns>Организаторы по инструментам</returns>
        Task<IQueryResult<IEnumerable<DfaCompanyByFintoolOrganizersFieldsEx>>> OrganizersByFintoolsAsync(long[] fintoolIds, long[] roleIds = null, DateTime? date = null);

        /// <summary>
        /// Решения о выпуске
        /// </summary>
        /// <param name="fintoolIds">Идентификаторы инструментов</param>
        /// <returns>Решения о выпуске</returns>
        Task<IQueryResult<IEnumerable<DfaEmissionDocsFieldsEx>>> EmissionDocsAsync(long[] fintoolIds);
    }
}
