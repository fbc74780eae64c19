/*
 * Loads a bond's amortisation schedule from the risk API, but only when the fintool cache reports
 * that the instrument has amortisations. The schedule comes back as two parallel lists of payment
 * dates and principal parts. AmortisationInPeriod then totals the parts that fall inside a period.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.SystemEx;
using static DataHubAdapter.QueryResultExt;

namespace RennoTra.Providers
{
    public class AmortisationsProvider : IAmortisationsProvider
    {
        /// <summary>
        /// Dates[i] is paired with Parts[i], so both lists must have the same length for the
        /// pairing to hold.
        /// </summary>
        public class AmortisationsResult
        {
            public List<System.DateTime> Dates { get; set; }
            public List<decimal> Parts { get; set; }
            public string Error { get; set; }

            public decimal AmortisationInPeriod(System.DateTime from, System.DateTime to)
            {
                var result = default(decimal);
                // Missing or mismatched lists yield zero instead of throwing, so an empty result
                // from GetAmortisationsAsync sums to nothing.
                if (Dates == null || Parts == null || Dates.Count != Parts.Count)
                    return result;
                for (int i = 0; i < Dates.Count; i++)
                {
                    // The interval is open at from and closed at to: for dates d1<d2<d3 with from
                    // = d1 and to = d3, the parts at d2 and d3 are added and the part at d1 is
                    // not.
                    if (Dates[i] > from && Dates[i] <= to)
                        result += Parts[i];
                }
                return result;
            }
        }

        private readonly IAddInLogger _log;
        private readonly IRiskApi _riskApi;
        private readonly IFinToolCache _fintoolCache;

        public AmortisationsProvider(IRiskApi riskApi, IAddInLogger log,
            IFinToolCache fintoolCache)
        {
            _riskApi = riskApi;
            _log = log;
            _fintoolCache = fintoolCache;
        }

        public async Task<AmortisationsResult> GetAmortisationsAsync(string isin, System.DateTime calculationDate, string edition, bool isActual = true, bool offerEnable = false)
        {
            // An unknown instrument, or one without amortisations, gets an empty result with null
            // lists, not null; null is returned only when the API reports an error.
            if (!_fintoolCache.TryFindItem(isin, out var fintoolCacheFields) || !fintoolCacheFields.HasAmortisations())
            {
                return new AmortisationsResult();
            }
            var amortisationsResult = await _riskApi.AmortisationsAsync(new AmortisationsRequest
                {
                    isin = isin,
                    currentOnly = false,
                    date = calculationDate,
                    offerEnable = offerEnable,
                    edition = edition,
                    IsActual = isActual,
                })
                .ValueOrThrow();

            // A reported error is logged and returns null, so callers must tell null (failure)
            // apart from an empty result.
            if (!amortisationsResult.Error.IsNone())
            {
                _log.Error($"Ошибка загрузки амортизаций для '{isin}': {amortisationsResult.Error}");
                return null;
            }

            // The lists are copied into new instances, so callers own what they receive.
            return amortisationsResult.Dates == null || amortisationsResult.Parts == null
                ? new AmortisationsResult()
                : new AmortisationsResult
                {
                    Dates = new List<System.DateTime>(amortisationsResult.Dates),
                    Parts = new List<decimal>(amortisationsResult.Parts),
                    Error = amortisationsResult.Error,
                };
        }
    }
}
