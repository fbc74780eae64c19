/*
 * Pairs TryCreateRequest, which builds a GSpreadRequest from a CallInfo, with GetGSpread, which
 * returns the nested GSpreadProvider.GSpreadResult type.
 */
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Efir.DataHub.Models.Models.Indicator;
using BondCalculator.AccruedInterest.Models;
using Common;

namespace RennoTra.Providers
{
    public interface IGSpreadProvider
    {
        Task<GSpreadProvider.GSpreadResult> GetGSpread(GSpreadRequest request);
        bool TryCreateRequest(CallInfo call, out GSpreadRequest request);
    }
}
