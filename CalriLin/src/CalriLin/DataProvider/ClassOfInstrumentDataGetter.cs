/*
 * Classifies one instrument by ISIN on a date. It takes the first match from the instrument cache
 * and fetches the issuer IFO and legal-form risk parameters for that date. It reshapes them into
 * RiskGroupParamsFields and passes both to ClassOfInstrumentCalculator. An ISIN the cache does not
 * know yields null before any risk request is made.
 */
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace CalriLin.DataProvider
{
    [ComVisible(false)]
    public class ClassOfInstrumentDataGetter
    {
        private static readonly string[] _params = { "issuerIFO", "issuerLegalForm" };
        private readonly IRiskGroupParamsProvider _provider;
        private readonly IFinToolCache _finToolCache;

        public ClassOfInstrumentDataGetter(IRiskGroupParamsProvider provider, IFinToolCache finToolCache)
        {
            _provider = provider;
            _finToolCache = finToolCache;
        }
        public string GetClassOfInstrument(string isin, DateTime date)
        {
            var instruments = _finToolCache.FindItems(new[] { new TypedId(isin) }).Item1;
            if (instruments.HasNothing())
            {
                return null;
            }
            var riskGroupParams = GetRiskData(isin, date);
            // If the lookup returns several records, only the first one is used.
            var param = instruments.Values.First().GetParametersByData(riskGroupParams);
            return param.GetClassOfInstrumentByParams();
        }

        private IEnumerable<RiskGroupParamsFields> GetRiskData(string isin, DateTime date)
        {
            // A null ISIN gives null parameters, which leaves IsIfo and IsFgup null in the
            // calculator.
            if (isin == null)
            {
                return null;
            }

            // Blocks on the async provider; frozen dates are off and no edition is given.
            return Task.Run(async () => await _provider.GetRiskParamsAsync(new[] { new TypedId(isin) }, date,
                        _params, false, null)).Result
                    .Item1
                    .Select(p => new RiskGroupParamsFields { param = p.Value?.ToString(), param_name = p.Name, Error = p.Error });



        }
    }
}
