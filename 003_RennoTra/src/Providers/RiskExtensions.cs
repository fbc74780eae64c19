/*
 * Returns a copy of a risk request with a different isin, so the request passed in keeps its own
 * value. InstrumentHasRiskProvider uses this to swap in an index ISIN.
 */
using System;
using Efir.DataHub.Models.Requests.V2.Risk;

namespace RennoTra.Providers
{
    internal static class RiskExtensions
    {
        public static InstrumentHasRiskRequest WithIsin(this InstrumentHasRiskRequest request, string isin)
        {
            var req = request.CreateShallowClone();
            req.isin = isin;
            return req;
        }

        public static EquityRiskRateRequest WithIsin(this EquityRiskRateRequest request, string isin)
        {
            var req = request.CreateShallowClone();
            req.isin = isin;
            return req;
        }
    }
}
