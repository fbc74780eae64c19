using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Efir.DataHub.Models.Models.Sppi;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// Contract for contractual cash-flow testing of securities; criteria and parameter lists take
    /// no arguments.
    /// </summary>
    public interface ISppiV2Api
    {
        /// <summary> Получить список ковенантов </summary>
        Task<IQueryResult<IEnumerable<CovenantV2Fields>>> CovenantListAsync(string filter);

        /// <summary> Получить список критериев </summary>
        Task<IQueryResult<IEnumerable<CriterionV2Fields>>> CriteriaListAsync();

        /// <summary> Получить список параметров</summary>
        Task<IQueryResult<IEnumerable<ParamV2Fields>>> ParamListAsync();

        /// <summary> Выполняет тестирование бумаг от 13.01.2014 </summary>
        Task<IQueryResult<IEnumerable<TestingV2FieldsEx>>> TestingAsync(IEnumerable<long> fintoolIds,
            DateTime calcDate, DateTime? actualDate, IEnumerable<int> testCriteriaIds);

        /// <summary> Выгружает значения показателей апробации бумаг от 13.01.2014 </summary>
        Task<IQueryResult<IEnumerable<ParamValueFieldsEx>>> ParamsValueAsync(IEnumerable<long> fintoolIds,
            DateTime calcDate, DateTime? actualDate);
    }
}
