/*
 * Fetches risk-group parameter values for identifiers at a date and returns them alongside a
 * second TypedId sequence; Clear takes no arguments and returns nothing.
 */
namespace RennoTra.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using RennoTra.Models;

    public interface IRiskGroupParamsProvider
    {
        Task<(IEnumerable<RiskGroupParamValueEx>, IEnumerable<TypedId>)> GetRiskParamsAsync(
            IEnumerable<TypedId> ids,
            DateTime date,
            IEnumerable<string> paramNames,
            bool useFrozenDates,
            string marketRiskEdition,
            bool useCacheOnly = false);

        void Clear();
    }
}
