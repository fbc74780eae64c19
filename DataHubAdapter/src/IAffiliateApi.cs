using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Affiliates;
using System.Threading.Tasks;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс методов объекта связанности
    /// </summary>
    public interface IAffiliateApi
    {
        /// <summary>
        /// Список объекта связанности
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Список объекта связанности</returns>
        Task<IQueryResult<IEnumerable<ListFields>>> ListAsync(ListRequestEx request);

        /// <summary>
        /// Виды объектов связанности
        /// </summary>
        /// <returns>Пары "код вида объекта связанности - вид объект связанности"</returns>
        Task<IQueryResult<IEnumerable<TypesFields>>> TypesAsync();

        /// <summary>
        /// Структура отчетности объекта связанности
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Структура отчетности объекта связанности</returns>
        Task<IQueryResult<IEnumerable<ReportsFields>>> ReportsAsync(ReportsRequestEx request);

        /// <summary>
        /// Состав и структура групп лиц
        /// </summary>
        /// <param name="groupIds">Перечень ID группы связанности</param>
        /// <param name="actualDate">Дата актуальности структуры</param>
        /// <param name="resultTypeId">ID типа выборки</param>
        /// <returns>Состав и структура групп лиц</returns>
        Task<IQueryResult<IEnumerable<UniversalCompanyGroupsMembersFields>>> CompanyGroupsAsync(IEnumerable<int> groupIds, DateTime? actualDate = null, CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.InGroupsOnDate);

        /// <summary>
        /// Участники групп лиц
        /// </summary>
        /// <param name="memberInns">Перечень ИНН участников группы лиц</param>
        /// <param name="actualDate">Дата актуальности структуры</param>
        /// <param name="resultTypeId">ID типа выборки</param>
        /// <returns>Участники групп лиц</returns>
        Task<IQueryResult<IEnumerable<UniversalCompanyGroupsMembersFields>>> CompanyGroupMembersAsync(IEnumerable<string> memberInns, DateTime? actualDate = null, CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.InGroupsOnDate);

        /// <summary>
        /// Цепочки связанных лиц
        /// </summary>
        /// <param name="memberInns">Перечень ИНН участников группы лиц</param>
        /// <param name="actualDate">Дата актуальности структуры</param>
        /// <param name="stopWhen">Остановить поиск на</param>
        /// <param name="minSharePart">Минимальный % участия акционера в уставном капитале</param>
        /// <param name="useManagementRelations">Учитывать связи по управлению</param>
        /// <param name="resultTypeId">ID типа выборки</param>
        /// <returns>Цепочки связанных лиц</returns>
        Task<IQueryResult<IEnumerable<Efir.DataHub.Models.Models.Emitent.CompanyGroupsChainsFieldsBase>>> CompanyGroupChainsAsync(IEnumerable<string> memberInns,
            DateTime? actualDate = null, StopWhen? stopWhen = StopWhen.NoMore, int? minSharePart = 20,
            bool useManagementRelations = true, CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.InGroupsOnDate);

        /// <summary>
        /// Список типов связей в группе лиц
        /// </summary>
        /// <param name="actualDate">Дата актуальности структуры</param>
        /// <param name="resultTypeId">ID типа выборки</param>
        /// <returns>Связи в группе лиц</returns>
        Task<IQueryResult<IEnumerable<CompanyGroupRelationsFields>>> CompanyGroupRelationsAsync(DateTime? actualDate = null, CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.InGroupsOnDate);
    }
}
