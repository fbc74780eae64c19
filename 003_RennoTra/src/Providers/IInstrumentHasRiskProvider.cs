/*
 * Declares one asynchronous call that turns an InstrumentHasRiskRequest into a HasRiskResponse.
 */
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;

namespace RennoTra.Providers
{
    public interface IInstrumentHasRiskProvider
    {
        Task<HasRiskResponse> GetInstrumentHasRiskAsync(InstrumentHasRiskRequest request);
    }
}
