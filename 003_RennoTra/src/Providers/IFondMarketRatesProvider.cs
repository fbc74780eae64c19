/*
 * Fetches market rate data either as an ITableDefinition built from a FondMarketRatesRequest or as
 * typed NccMarketRiskFieldsEx records.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using RennoTra.Models;
using Common;
using Common.TableExtensions;
using Newtonsoft.Json;
using RennoTra.LocalStorage;

namespace RennoTra.Providers
{
    public interface IFondMarketRatesProvider
    {
        Task<ITableDefinition> GetFondMarketRates(FondMarketRatesRequest request);
        /// <summary>
        /// The bool result says whether a request was built from the CallInfo; callers check it
        /// before passing the out request to GetFondMarketRates.
        /// </summary>
        bool TryCreateRequest(CallInfo call, out FondMarketRatesRequest request);
        Task<IEnumerable<NccMarketRiskFieldsEx>> GetNccMarketRiskAsync(DateTime date, object array);

        /// <summary>
        /// Defaults are quantity 0, range TradingSession and depth 90, so passing only the ids and
        /// date uses those values.
        /// </summary>
        Task<IEnumerable<NccMarketRiskFieldsEx>> GetFondMarketRatesAsync(TypedId[] instrumentTypedIds,
            DateTime date, int quantity = 0, RiskRange range = RiskRange.TradingSession, int depth = 90);
    }

}
