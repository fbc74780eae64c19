/*
 * Declares an asynchronous market risk lookup that returns MarketRiskDataFields keyed by string
 * code, plus a Clear method taking no arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using RennoTra.Caches;

namespace RennoTra.Providers
{
    public interface IMarketRiskDataProvider
    {
        Task<IDictionary<string, MarketRiskDataFields>> GetMarketRiskDataAsync(IEnumerable<string> codes, System.DateTime calcDate, bool useFrozenDates, Editions editions);
        void Clear();
    }
}
