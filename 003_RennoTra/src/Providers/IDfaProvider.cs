using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Dfa;
using RennoTra.Models;
using RennoTra.Models.DhModelsExtensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Интерфейс провайдера dfa (Данные, выведенные на наш фронт (единая таблица))
    /// </summary>
    public interface IDfaProvider
    {
        /// <summary>
        /// Получить классификацию фин. инструмента
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<DfaClassificationFullFields>> GetClassificationAsync();

        /// <summary>
        /// Функция GetCommonData
        /// </summary>
        /// <param name="typeIds">Идентификаторы типа данных</param>
        /// <returns></returns>
        Task<IEnumerable<DfaCommonDataFields>> GetCommonDataAsync(int[] typeIds);

        /// <summary>
        /// Коды инструментов
        /// </summary>
        /// <param name="dateFrom">Дата начала периода выгрузки данных</param>
        /// <param name="dateTo">Дата окончания</param>
        /// <returns></returns>
        Task<IEnumerable<FintoolCodesFields>> GetFintoolClassificationCodesAsync(DateTime? dateFrom, DateTime? dateTo);

        /// <summary>
        /// Категоризация
        /// </summary>
        Task<IEnumerable<ClassificationColumnDefinition>> GetCommonCategoriesAsync();

        /// <summary>
        /// Категории
        /// </summary>
        Task<IEnumerable<DfaCategoryFields>> GetCategoriesDictionaryAsync();

        /// <summary>
        /// Вывод категорий для перечня инструментов
        /// </summary>
        /// <param name="fintoolIds">Код инструмента</param>
        /// <param name="typeGroupIds">Код группы типа категории</param>
        Task<IEnumerable<ItemCategory>> GetCategoriesAsync(long[] fintoolIds, int[] typeGroupIds);

        /// <summary>
        /// Календарь
        /// </summary>
        /// <param name="instrumentTypedIds">Объединенный код инструмента (коды финтулов с типом "DFA-код Инструмента-1.0")</param>
        /// <param name="eventTypes">Коды типов событий (<see cref="TimeTableRequest.EventTypes "/>)</param>
        /// <param name="dateFrom">Начальная дата</param>
        /// <param name="dateTo">Конечная дата</param>
        /// <param name="isShowDefault">Выводить ли дефолтные выплаты(да - без дефолтных выплат, нет - с дефолтными выплатами)</param>
        Task<IEnumerable<DfaTimeTableFieldsEx>> GetCalendarAsync(TypedId[] instrumentTypedIds, string[] eventTypes = null, DateTime? dateFrom = null, DateTime? dateTo = null, bool isShowDefault = false);

        /// <summary>
        /// Дефолтные события
        /// </summary>
        /// <param name="instrumentTypedIds">Объединенный код инструмента (коды финтулов с типом "DFA-код Инструмента-1.0")</param>
        /// <param name="dateFrom">Начальная дата</param>
        /// <param name="dateTo">Конечная дата</param>
        Task<IEnumerable<DfaDefaultEventsFieldsEx>> GetDefaultEventsAsync(TypedId[] instrumentTypedIds = null, DateTime? dateFrom = null, DateTime? dateTo = null);

        /// <summary>
        /// Справочник значений аукционов
        /// </summary>
        /// <param name="dateFrom">Дата начала периода выгрузки данных</param>
        /// <param name="dateTo">Дата окончания периода выгрузки данных</param>
        Task<IEnumerable<DfaAuctionDataFieldsEx>> GetAuctionDataAsync(DateTime dateFrom, DateTime? dateTo = null);

        /// <summary>
        /// Данные по облигации
        /// </summary>
        /// <param name="instrumentTypedIds">Объединенный код инструмента (коды финтулов с типом "DFA-код Инструмента-1.0")</param>
        /// <param name="date">Дата, по умолчанию текущий день</param>
        /// <param name="showFuturePeriods">Признак отображения будущих периодов, по умолчанию false</param>
        Task<IEnumerable<DfaFloaterDataFieldsEx>> GetFloaterDataAsync(TypedId[] instrumentTypedIds, DateTime? date = null, bool showFuturePeriods = false);

        /// <summary>
        /// Проверка кодов
        /// </summary>
        Task<IEnumerable<CheckObjectResultInstrument>> CheckDfaIds(TypedId[] instrumentTypedIds);

        /// <summary>
        /// Получить финансовые инструменты по роли организатора, заемщика, гаранта.
        /// </summary>
        /// <param name="companyTypedIds">ТипизированноеИД компаний, по которым будут отобраны финансовые инструменты.</param>
        /// <param name="roleIds">ИсчерпывающийПеречень ролей организаторов из справочника, финансовые инструменты по которым нужно получить.
        /// Организатор – это компания, которая организовывает выпуск ценных бумаг, поручитель и т.д.</param>
        /// <param name="date">Дата, на которую отбирать финансовые инструменты.</param>
        Task<IEnumerable<DfaFintoolByCompanyOrganizersFieldsEx>> GetFintoolByRoleAsync(
            TypedId[] companyTypedIds, TypedId[] roleIds = null, DateTime? date = null);

        /// <summary>
        /// Получить информацию о компании по роли в кпорпоративных действиях
        /// </summary>
        /// <param name="instrumentTypedIds">ТипИД финансовых инструментов, сгенерированных корпоративными действиями, по которым будут отобраны компании, связанные с корп. действием.</param>
        /// <param name="roleIds">ИсчерпывающийПеречень ролей связанных компаний из справочника, информацию о которых нужно получить.
        /// Связанная компания – это компания, которая инициирует корпоративное действие или имеет какое-либо отношение к нему.
        /// Роль связанной компании указывает характер отношений этой компании с корпоративным действием.</param>
        /// <param name="date">Дата, на которую отбирать компании</param>
        Task<IEnumerable<DfaCompanyByFintoolOrganizersFieldsEx>> GetCompanyByRoleAsync(TypedId[] instrumentTypedIds, TypedId[] roleIds = null, DateTime? date = null);

        /// <summary>
        /// Документы по выпуску финансового инструмента.
        /// </summary>
        /// <param name="instrumentTypedIds">Тип-ИД инструментов</param>
        Task<IEnumerable<DfaEmissionDocsFieldsEx>> GetEmissionDocsAsync(TypedId[] instrumentTypedIds);
    }
}
