/*
 * Declares async reference lists of analysts, emitents, market makers, price consensus and
 * securities, none of which take filters. It also declares a target-price lookup for a set of
 * instruments.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Forecast;
using RennoTra.LocalStorage;
using Common;

namespace RennoTra.Providers
{
    public interface IForecastComProvider
    {
        Task<IEnumerable<AnalystsFields>> GetAnalystsAsync();
        Task<IEnumerable<EmitentsFields>> GetEmitentsAsync();
        Task<IEnumerable<MarketMakersFields>> GetMarketMakersAsync();
        Task<IEnumerable<PriceConsensusFields>> GetPriceConsensusAsync();
        Task<IEnumerable<SecuritiesFields>> GetSecuritiesAsync();

        /// <summary>
        /// marketMakers is optional and defaults to null, so callers can leave it out and supply
        /// only instrumentTypedIds.
        /// </summary>
        Task<IEnumerable<TargetPricesFieldsEx>> GetTargetPricesAsync(TypedId[] instrumentTypedIds, 
            TypedId[] marketMakers = null);
    }
}
