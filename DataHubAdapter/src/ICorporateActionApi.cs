using System.Threading;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.CorporateAction;
using Efir.DataHub.Models.Requests.V2.CorporateAction;
using System.Collections.Generic;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс методов объекта "Корпоративные действия"
    /// </summary>
    public interface ICorporateActionApi
    {
        /// <summary>
        /// Список корпоративных действий 
        /// </summary>
        /// <param name="request">Параметры списка корпоративных действий</param>
        /// <param name="token">Токен отмены</param>
        /// <returns>Список корпоративных действий </returns>
        Task<IQueryResult<IEnumerable<ActionsFields>>> ActionsAsync(ActionsRequest request, CancellationToken? token = default);

        /// <summary>
        /// Корпоративные действия с токеном отмены по умолчанию (с ожиданием ответа)
        /// </summary>
        IQueryResult<IEnumerable<ActionsFields>> GetActionsDefault(ActionsRequest request);

        /// <summary>
        /// Список показателей по корпорантивному действию 
        /// </summary>
        /// <param name="request">Параметры списка показателей</param>
        /// <returns>Список показателей по корпорантивному действию</returns>
        Task<IQueryResult<ActionFieldsResponse>> FieldsAsync(FieldsRequest request);

        /// <summary>
        /// Группы корпоративных действий
        /// </summary>
        /// <returns>Группы корпоративных действий</returns>
        Task<IQueryResult<IEnumerable<KindGroupsFields>>> KindGroupsAsync();

        /// <summary>
        /// Виды корпоративных действий
        /// </summary>
        /// <returns>Виды корпоративных действий</returns>
        Task<IQueryResult<IEnumerable<KindsFields>>> KindsAsync();
    }
}
