/*
 * Declares asynchronous reads of marking codes, rules and values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.Marking;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IMarkingProvider
    {
        Task<IEnumerable<MarkingCodesClassificators>> GetCodesAsync(DateTime? date = null);
        Task<IEnumerable<RulesFields>> GetRulesAsync(string? filter = null);
        /// <summary>
        /// Values are requested for an instrument id array, with an optional date range and filter
        /// that all default to null.
        /// </summary>
        Task<IEnumerable<ValuesFieldsEx>> GetValuesAsync(TypedId[] instrumentTypedIds, DateTime? dateFrom = null, DateTime? dateTo = null, string filter = null);
    }
}
