using Common.TableExtensions;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Провайдер для работы с параметрами даты облигации
    /// </summary>
    public interface IBondDateParamsProvider
    {
        /// <summary>
        /// Параметры даты облигаций
        /// </summary>
        /// <param name="instrumentTypedIds">Код значения инструмента</param>
        /// <param name="date">Дата</param>
        Task<IEnumerable<DateParamsTableFieldsEx>> GetBondDateParamsAsync(TypedId[] instrumentTypedIds, DateTime? date = null);

        /// <summary>
        /// Возвращает параметры даты облигаций
        /// </summary>
        Task<ITableDefinition> GetTableAsync(ParamsRequest request);
    }
}
