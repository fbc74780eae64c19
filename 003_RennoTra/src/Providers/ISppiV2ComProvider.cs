/*
 * Declares the asynchronous SPPI v2 contract. It covers reference lists of parameters, criteria
 * and covenants, and per-instrument parameter values and testing results as of a calculation date.
 */
using Efir.DataHub.Models.Models.Sppi;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public interface ISppiV2ComProvider
    {
        Task<IEnumerable<ParamV2Fields>> GetParamsListAsync();
        Task<IEnumerable<CriterionV2Fields>> GetCriteriaListAsync();
        Task<IEnumerable<ParamValueFieldsEx>> GetParamsValueAsync(TypedId[] instrumentTypedIds, DateTime calcDate, DateTime? actualDate = null);
        /// <summary>
        /// actualDate and testCriteriaIds are optional and default to null. The interface leaves
        /// their null meaning to the implementation.
        /// </summary>
        Task<IEnumerable<TestingV2FieldsEx>> GetTestingResultAsync(TypedId[] instrumentTypedIds, DateTime calcDate, DateTime? actualDate = null, int[] testCriteriaIds = null);
        Task<IEnumerable<CovenantV2Fields>> GetCovenantListAsync(string filter);
    }
}
