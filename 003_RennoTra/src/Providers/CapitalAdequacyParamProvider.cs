/*
 * Gets capital adequacy parameters for an instrument from the risk API and can also prefill a
 * memory cache from a market risk row. The request for the live call and the request inside the
 * cache key are both built by the same private helper. This keeps a prefilled entry's key
 * identical to the one a matching request would produce. Failures are reported through the
 * response's Error text rather than by exceptions.
 */
using System.Threading.Tasks;
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Log;

namespace RennoTra.Providers
{
    public class CapitalAdequacyParamProvider : ICapitalAdequacyParamProvider
    {
        private readonly IRiskApi _riskApi;
        private readonly IAddInLogger _log;

        public CapitalAdequacyParamProvider(IRiskApi riskApi, IAddInLogger log)
        {
            _riskApi = riskApi;
            _log = log;
        }

        public CapitalAdequacyResponse GetCapitalAdequacy(string isin, System.DateTime date, bool useFrozenDates,
            Editions editions, System.DateTime? positionOpenDate)
        {
            // Builds the request from the separate arguments and delegates to the request-based
            // overload.
            return this.GetCapitalAdequacy(CapitalAdequacyParamsRequest(isin, date, useFrozenDates, editions, positionOpenDate));
        }

        public CapitalAdequacyResponse GetCapitalAdequacy(CapitalAdequacyParamsRequest request)
        {
            // The async call runs on the thread pool and Result blocks the caller until it
            // completes.
            var result = Task.Run(async () => await _riskApi.CapitalAdequacyParamsAsync(request)).Result;
            // Success requires both a successful query and an empty Error from the server.
            if (result.Success && string.IsNullOrEmpty(result.Value.Error))
                return result.Value;

            // The message names the request id and date, and the server's error text is appended
            // when present; it is logged and returned in Error, so callers must check Error
            // instead of catching exceptions.
            var error = $"Ошибка при получении свойств достаточности капитала {request.id} на дату {request.date}";
            if (result.Value?.Error != null)
                error += $": {result.Value.Error}";
            _log.Error(error);
            return new CapitalAdequacyResponse { Error = error };
        }

        /// <summary>
        /// Maps a market risk row into a response and stores it under the key a matching
        /// GetCapitalAdequacy request would use; rules are built only when the row carries no
        /// error.
        /// </summary>
        public static void PutToCache(IMemoryCache cache, string id,
            System.DateTime date, bool? useFrozenDates, MarketRiskDataFields row, Editions editions, System.DateTime? positionOpenDate)
        {
            var epr = new CapitalAdequacyResponse
            {
                IdDoc = row.ca_doc_id,
                DocShortName = row.ca_doc_shortname,
                RepoDiscount = (decimal?)row.repodiscount139,
                Error = row.error,
                Rules = string.IsNullOrEmpty(row.error) ? CapitalAdequacyRules(row) : null,
            };

            // The key is made from the API method name and a request built by the same helper as
            // the live call, so the same id, date, flags, editions and open date produce the same
            // key.
            var key = CacheService.MakeKey<RiskApi>(nameof(IRiskApi.CapitalAdequacyParamsAsync),
                CapitalAdequacyParamsRequest(id, date, useFrozenDates, editions, positionOpenDate), null);
            cache.Add(key, new QueryResult<CapitalAdequacyResponse>(epr), null);
        }

        /// <summary>
        /// Editions are turned into name-value pairs and sent as cbrInstructions.
        /// </summary>
        private static CapitalAdequacyParamsRequest CapitalAdequacyParamsRequest(string id, System.DateTime date, bool? useFrozenDates, Editions editions,
            System.DateTime? positionOpenDate)
        {
            return new CapitalAdequacyParamsRequest { id = id, date = date, useFrozenDates = useFrozenDates, cbrInstructions = editions.ToNameValuePairs(), positionOpenDate = positionOpenDate };
        }

        /// <summary>
        /// Produces exactly four rules, RuleType 0 to 3, from the column groups f1g1, f1g0, f0g1
        /// and f0g0. The names tie g1/g0 to GARANT/NOGARANT and f1/f0 to RUB/NOTRUB.
        /// </summary>
        private static System.Collections.Generic.List<CARule> CapitalAdequacyRules(MarketRiskDataFields row)
        {
            var rules = new System.Collections.Generic.List<CARule>();
            rules.Add(new CARule
            {
                RuleType = 0,
                RuleTypeName = "GARANT_RUB",
                Rule = row.ca_qualifier_f1g1,
                CreditRiskRatio = (decimal?)row.ca_credit_risk_f1g1,
                RiskGroup = row.ca_risk_group_f1g1,
                Reason = row.ca_reason_f1g1,
                Code = row.ca_code_f1g1
            });
            rules.Add(new CARule
            {
                RuleType = 1,
                RuleTypeName = "NOGARANT_RUB",
                Rule = row.ca_qualifier_f1g0,
                CreditRiskRatio = (decimal?)row.ca_credit_risk_f1g0,
                RiskGroup = row.ca_risk_group_f1g0,
                Reason = row.ca_reason_f1g0,
                Code = row.ca_code_f1g0
            });
            rules.Add(new CARule
            {
                RuleType = 2,
                RuleTypeName = "GARANT_NOTRUB",
                Rule = row.ca_qualifier_f0g1,
                CreditRiskRatio = (decimal?)row.ca_credit_risk_f0g1,
                RiskGroup = row.ca_risk_group_f0g1,
                Reason = row.ca_reason_f0g1,
                Code = row.ca_code_f0g1
            });
            rules.Add(new CARule
            {
                RuleType = 3,
                RuleTypeName = "NOGARANT_NOTRUB",
                Rule = row.ca_qualifier_f0g0,
                CreditRiskRatio = (decimal?)row.ca_credit_risk_f0g0,
                RiskGroup = row.ca_risk_group_f0g0,
                Reason = row.ca_reason_f0g0,
                Code = row.ca_code_f0g0
            });
            return rules;
        }
    }
}
