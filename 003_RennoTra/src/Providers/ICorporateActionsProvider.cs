using Efir.DataHub.Models.Models.CorporateAction;
using RennoTra.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Класс получения справочников корпоративных действий
    /// </summary>
    public interface ICorporateActionsProvider
    {
        /// <summary>
        /// Получение справочника типов корпоративных действий
        /// </summary>
        /// <returns>Справочник типов корпоративных действий</returns>
        Task<CAKindCollection> GetActionKindsAsync();

        /// <summary>
        /// Получение справочника полей корпоративных действий
        /// </summary>
        /// <returns>Cправочник полей корпоративных действий</returns>
        Task<IEnumerable<ActionField>> GetActionFieldsAsync();
    }
}
