/*
 * A single async call that maps an EquityRiskRateRequest to an EquityRiskRateResponse, with all
 * inputs carried by the request.
 */
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public interface IEquityRiskRateProvider
    {
        Task<EquityRiskRateResponse> EquityRiskRateAsync(EquityRiskRateRequest request);
    }
}
