using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Models;
using DateOptionsRequest = Efir.DataHub.Models.Requests.V2.Bond.DateOptionsRequest;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс методов объекта облигации
    /// </summary>
    public interface IBondApi
    {
        /// <summary>
        /// Данные по аукционам
        /// </summary>
        /// <param name="beginDate">С</param>
        /// <param name="endDate">По</param>
        /// <returns>Данные по аукционам</returns>
        Task<IQueryResult<IEnumerable<AuctionDataFieldsEx>>> AuctionDataAsync(DateTime beginDate, DateTime? endDate);

        /// <summary>
        /// Расчет параметров облигации
        /// </summary>
        /// <param name="request">Запрос расчетов параметров облигации</param>
        /// <returns>Ответ расчетов параметров облигации</returns>
        Task<IQueryResult<IEnumerable<TResponse>>> CalculateBondExAsync<TResponse>(CalculateBondExRequestExt request)
            where TResponse : CalculateBondExFields, new();
        
        /// <summary>
        /// Расчет параметров облигаций
        /// </summary>
        /// <param name="request">Запрос расчетов параметров облигации</param>
        /// <returns>Ответ расчетов параметров облигаций</returns>
        Task<IQueryResult<IEnumerable<TResponse>>> CalculateBondMultiAsync<TResponse>(CalculateBondMultiRequest request) 
            where TResponse : CalculateBondMultiResponse, new();

        /// <summary>
        /// Получить данные о Covenant-условиях облигации
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Данные о Covenant-условиях облигации</returns>
        Task<IQueryResult<IEnumerable<CovenantsInfoFieldsEx>>> CovenantInfoAsync(CovenantRequest request);

        /// <summary>
        /// Получить данные о Covenant-условиях облигаций по каждому запросу; первая ошибка - ошибка всего пакета
        /// </summary>
        Task<IQueryResult<IEnumerable<CovenantsInfoFieldsEx>>> CovenantsInfoAsync(IEnumerable<CovenantRequest> requests);

        /// <summary>
        /// Пустые строки параметров дат для кодов, не найденных в кэше, с описанием причины
        /// </summary>
        Task<IEnumerable<RennoTra.Models.DateParamsTableFieldsEx>> DateOptionsTableEmptyAsync(IEnumerable<KeyValuePair<TypedId, RennoTra.Caches.FindResult>> notFound);

        /// <summary>
        /// Опционы на дату
        /// </summary>
        /// <typeparam name="TRequest">Запрос</typeparam>
        /// <typeparam name="TResponse">Ответ</typeparam>
        /// <param name="request">Запрос для получения опционов на дату</param>
        /// <returns>Опционы на дату</returns>
        Task<IQueryResult<TResponse>> DateOptionsAsync<TRequest, TResponse>(TRequest request)
            where TRequest : DateOptionsRequest, new()
            where TResponse : DateOptionsResponse, new();

        /// <summary>
        /// Поля опционов на дату
        /// </summary>
        /// <returns>Поля опционов на дату</returns>
        Task<IQueryResult<IEnumerable<DateOptionsFieldsFields>>> DateOptionsFieldsAsync();

        /// <summary>
        /// Опционы на дату в табличном формате
        /// </summary>
        /// <param name="request">Запрос для получения опционов на дату</param>
        /// <returns>Опционы на дату</returns>
        Task<IQueryResult<IEnumerable<RennoTra.Models.DateParamsTableFieldsEx>>> DateOptionsTableAsync(DateOptionsTableRequestEx request);

        /// <summary>
        /// Дефолты инструментов
        /// </summary>
        /// <param name="ids">Идентификаторы инструментов</param>
        /// <param name="startDate">Дата с</param>
        /// <param name="endDate">Дата по</param>
        /// <returns>Дефолты инструментов</returns>
        Task<IQueryResult<IEnumerable<RennoTra.Models.DefaultsTableFieldsEx>>> DefaultsTableAsync(IEnumerable<string> ids = null, DateTime? startDate = null, DateTime? endDate = null);

        /// <summary>
        /// Решения о выпуске облигаций
        /// </summary>
        /// <returns>Решения о выпуске облигаций</returns>
        Task<IQueryResult<IEnumerable<EmissionDocsFields>>> EmissionDocsAsync(string filter);

        /// <summary>
        /// Биржевые программы
        /// </summary>
        /// <param name="filter">Поиск по поясняющему</param>
        /// <returns>Биржевые программы</returns>
        Task<IQueryResult<IEnumerable<ProgramsFields>>> ProgramsAsync(string filter = null);

        /// <summary>
        /// Список параметров кривой бескупонной доходности ОФЗ за дату
        /// </summary>
        /// <returns>Список параметров кривой бескупонной доходности ОФЗ за дату</returns>
        Task<IQueryResult<IEnumerable<RennoTra.Models.GCurveOFZResponseEx>>> GCurveOfzAsync(IEnumerable<DateTime> dates);

        /// <summary>
        /// Данные для расчета доходностей плавающих купонов облигаций
        /// </summary>
        /// <param name="fintoolIds">Идентификаторы инструментов</param>
        /// <param name="date">Дата купона</param>
        /// <param name="showFuturePeriods">Показывать купоны на два года вперед</param>
        /// <returns>Данные для расчета доходностей плавающих купонов облигаций</returns>
        Task<IQueryResult<IEnumerable<FloaterDataFields>>> FloaterDataAsync(IEnumerable<long> fintoolIds, DateTime? date, bool showFuturePeriods);

        /// <summary>
        /// График платежей
        /// </summary>
        /// <param name="fintoolIds">Идентификаторы инструментов</param>
        /// <param name="codes">ИСИН коды инструментов</param>
        /// <param name="cashFlowDate">Дата выплаты</param>
        /// <param name="eventTypes">Виды событий (погашение, выплата, дефолт, обеспечение)</param>
        /// <param name="isShowDefault">Отображать записи по дефолту без платежа (только по облигациям)</param>
        /// <param name="zeroPaymentAfterDefault">Отображать записи по дефолту при запросе выплат после проведения дефолта (в том числе проведение defyavlenie_vtd есть выплаты)</param>
        /// <returns>График платежей</returns>
        Task<IQueryResult<IEnumerable<RennoTra.Models.CashFlowCalendarFieldsEx>>> CashFlowCalendarAsync(IEnumerable<long> fintoolIds = null, IEnumerable<string> codes = null,
            DateTime? cashFlowDate = null, string[] eventTypes = null, bool isShowDefault = true, bool zeroPaymentAfterDefault = true);

        /// <summary>
        /// Гаранты и поручители юридического лица
        /// </summary>
        /// <param name="fintoolIds">Идентификатор инструмента</param>
        /// <param name="date">Дата, на которую нужно сделать расчет гарантов</param>
        /// <returns>Гаранты и поручители юридического лица</returns>
        Task<IQueryResult<IEnumerable<RennoTra.Models.OfferorsGuarantsFieldsEx>>> OfferorsGuarantsAsync(IEnumerable<long> fintoolIds, DateTime? date = null);

        /// <summary>
        /// Covenant-условия облигации
        /// </summary>
        /// <param name="fintoolIds">Идентификатор инструмента</param>
        /// <param name="filter">Возможные названия параметров Covenant-условия для фильтрации</param>
        /// <returns>Covenant-условия облигации</returns>
        Task<IQueryResult<IEnumerable<CovenantsFields>>> CovenantsAsync(IEnumerable<long> fintoolIds, string filter = null);

        /// <summary>
        /// Оферты
        /// </summary>
        /// <param name="fintoolIds">Идентификаторы инструментов</param>
        /// <param name="filter">Тип оферт</param>
        /// <returns>Оферты</returns>
        Task<IQueryResult<IEnumerable<RennoTra.Models.OffersFieldsEx>>> OffersAsync(IEnumerable<long> fintoolIds, string filter = null);

        /// <summary>
        /// Поиск аналогов
        /// </summary>
        /// <param name="request">Запрос поиска по параметрам</param>
        /// <returns>Аналоги по запросу</returns>
        Task<IQueryResult<IEnumerable<SearchAnalogResponse>>> SearchAnalogsAsync(SearchAnalogRequest request);
    }
}
