/*
 * Answers whether an instrument carries a given risk type by checking three sources in turn.
 * Commodity codes from the dictionary API are answered locally from their flags. Equity indexes
 * are forwarded to the risk API under the index's own ISIN. Any other code goes to the risk API
 * unchanged.
 */
using System;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;

namespace RennoTra.Providers
{
    public class InstrumentHasRiskProvider : IInstrumentHasRiskProvider
    {
        private readonly IDictionaryApi _commodities;
        private readonly IRiskApi _riskApi;
        private readonly IEquityIndexesProvider _equityIndexesProvider;

        public InstrumentHasRiskProvider(IDictionaryApi commodities, IRiskApi riskApi, IEquityIndexesProvider indexes)
        {
            _commodities = commodities;
            _riskApi = riskApi;
            _equityIndexesProvider = indexes;
        }

        public async Task<HasRiskResponse> GetInstrumentHasRiskAsync(InstrumentHasRiskRequest request)
        {
            var commodity = _commodities.GetCommodityCode(request.isin);
            if (commodity != null)
            {
                // The risk type is upper-cased before matching, so "fond" matches FOND. PERCENT is
                // true for any nonzero PercentRiskType, so 2 yields true. Any other text yields
                // false rather than falling through to the API, and riskType must not be null
                // here.
                return new HasRiskResponse()
                {
                    HasRisk = request.riskType.ToUpperInvariant() switch
                    {
                        "PERCENT" => commodity.PercentRiskType != 0,
                        "FOND" => commodity.HasFondRisk,
                        "COMMODITY" => commodity.HasCommodityRisk,
                        _ => false
                    }
                };
            }

            var index = _equityIndexesProvider.GetIndex(new TypedId(request.isin));
            if (index != null)
            {
                // WithIsin gives the API a request carrying the index's isincode while the
                // caller's request keeps its original isin.
                return (await _riskApi.InstrumentHasRiskAsync(request.WithIsin(index.isincode)))
                    .Value;
            }

            return (await _riskApi.InstrumentHasRiskAsync(request))
                .Value;
        }
    }
}
