/*
 * Requests an equity risk rate. If the request's isin resolves to an equity index, the request is
 * sent with that index's isincode instead. Otherwise it goes unchanged. Only the query result's
 * Value is returned.
 */
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Indicator;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;

namespace RennoTra.Providers
{
    public class EquityRiskRateProvider : IEquityRiskRateProvider
    {
        private readonly IRiskApi _riskApi;
        private readonly IEquityIndexesProvider _equityIndexesProvider;
        public EquityRiskRateProvider(IRiskApi riskApi, IEquityIndexesProvider equityIndexesProvider)
        {
            _riskApi = riskApi;
            _equityIndexesProvider = equityIndexesProvider;
        }

        public async Task<EquityRiskRateResponse> EquityRiskRateAsync(EquityRiskRateRequest request)
        {
            // The { } pattern matches any non-null index and binds it for the substitution.
            if (_equityIndexesProvider.GetIndex(new System.TypedId(request.isin)) is { } index)
                return (await _riskApi.EquityRiskRateAsync(request.WithIsin(index.isincode))).Value;
            else
                return (await _riskApi.EquityRiskRateAsync(request)).Value;
        }
    }
}
