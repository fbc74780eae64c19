/*
 * Answers risk-group parameter requests for currencies and hands every other requested id to a
 * wrapped provider. The currency cache splits the incoming ids into found currencies and
 * unresolved codes. Each currency gets one value per supported parameter name and one error entry
 * per unsupported name. The unresolved codes go to the wrapped provider, and its results are
 * appended after the currency values. The ids it reports as invalid are returned as they are.
 */
using DataHubAdapter;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Caches;
using RennoTra.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static RennoTra.Models.RequestedCodeExtensions;

namespace RennoTra.Providers
{
    public class CurrenciesRiskGroupParamsProvider : IRiskGroupParamsProvider
    {
        readonly IRiskGroupParamsProvider _provider;
        readonly ICurrenciesCache _currenciesCache;

        /// <summary>
        /// Parameter names this provider can answer for a currency. The list is also the default
        /// set when the caller passes null, and it is matched case-insensitively.
        /// </summary>
        readonly string[] _currencyParams = new[]
        {
            "CALCDATE",
            "FINTOOLSHORTNAMERUS",
            "FINTOOLSHORTNAMEENG",
            "FINTOOLFULLNAMERUS",
            "FINTOOLFULLNAMEENG",
            "FINTOOLTYPE",
            "FINTOOLNUM",
            "ISSUECUR",
            "ISSUERCUR",
            "ISSUER",
            "ISSUBORDINATED",
            "ISMATCHED"
        };

        public CurrenciesRiskGroupParamsProvider(
            IRiskGroupParamsProvider provider,
            ICurrenciesCache currenciesCache)
        {
            _provider = provider;
            _currenciesCache = currenciesCache;
        }

        /// <summary>
        /// Holds no state of its own, so clearing is delegated to the wrapped provider.
        /// </summary>
        public void Clear()
        {
            _provider.Clear();
        }

        public async Task<(IEnumerable<RiskGroupParamValueEx>, IEnumerable<TypedId>)>
            GetRiskParamsAsync(
                IEnumerable<TypedId> typedIds,
                DateTime date,
                IEnumerable<string> paramNames,
                bool useFrozenDates,
                string marketRiskEdition,
                bool useCacheOnly = false)
        {
            // invalidCodes are the ids that did not resolve to a currency; only their keys are
            // forwarded to the wrapped provider.
            var (currencies, invalidCodes) = _currenciesCache.FindItems(typedIds);

            // A null list asks for every currency parameter. Intersect also removes duplicates, so
            // "calcdate" and "CALCDATE" give a single value.
            var currencyParamsNames = (paramNames ?? _currencyParams)
                .Intersect(_currencyParams, StringComparer.InvariantCultureIgnoreCase);
            // Error entries are produced only for an explicit list; with null paramNames this is
            // empty.
            var incorrectParamsNames = paramNames?
                .Except(_currencyParams, StringComparer.InvariantCultureIgnoreCase) ??
                Enumerable.Empty<string>();

            // Currency id to fintool id, with a missing fintoolid stored as 0. It is used by the
            // last step of the chain below.
            var fintoolIdById = currencies.Values
                .ToDistinctDictionary<CurrenciesFieldsEx, long, long>(
                    key => key.id,
                    value => value.fintoolid ?? 0);

            // The reverse map, fintool id to currency id. It is used by the first ForEach below.
            var idByFintoolId = currencies.Values
                .ToDistinctDictionary(
                    key => key.fintoolid ?? 0,
                    value => value.id);

            var currenciesRiskParams = currencies.Values
                .SelectMany(currency => currencyParamsNames
                    .Select(name => GetRiskParamValue(currency, name)))
                .ForEach(r => r.FintoolId = idByFintoolId.GetValueOrDefault(r.FintoolId))
                .Concat(currencies.SelectMany(c => incorrectParamsNames
                    .Select(param => new RiskGroupParamValueEx()
                    {
                        Id = c.Key,
                        Name = param,
                        FintoolId = c.Value.GetPrimaryId(),
                        Error = RiskGroupParamsExt.GetIncorrectParamErrorMessage(param)
                    })
                ))
                .UpdateRequestedCodesDistinct(_currenciesCache, currencies.Keys)
                .ForEach(c => c.FintoolType = "Currency")
                .ForEach(r => r.FintoolId = fintoolIdById.GetValueOrDefault(r.FintoolId));

            // Only codes not found among currencies reach the wrapped provider, with the caller's
            // original paramNames.
            var (riskParams, invalidIds) = await _provider.GetRiskParamsAsync(
                invalidCodes.Keys,
                date,
                paramNames,
                useFrozenDates,
                marketRiskEdition,
                useCacheOnly);

            // CorrectParamsValuesTypes runs over the combined sequence, covering both currency
            // values and the wrapped provider's values.
            return (currenciesRiskParams.Concat(riskParams).CorrectParamsValuesTypes(), invalidIds);
        }

        internal static RiskGroupParamValueEx GetRiskParamValue(
            CurrenciesWithKkvFields currency,
            string paramName)
        {
            // The value is keyed by the currency code typed as "CODE", and a null fintoolid
            // becomes 0.
            return new RiskGroupParamValueEx()
            {
                Id = new TypedId(currency.code, "CODE"),
                FintoolId = currency.fintoolid.HasValue ? currency.fintoolid.Value : 0,
                Name = paramName,
                Value = GetParamValue(currency, paramName)
            };
        }


        internal static string GetParamValue(
            CurrenciesWithKkvFields currency, 
            string paramName)
        {
            // Listed names without a case here, such as CALCDATE, FINTOOLNUM, ISSUECUR or ISSUER,
            // return an empty string. FINTOOLTYPE and ISMATCHED are fixed constants for every
            // currency.
            switch (paramName.ToUpper())
            {
                case "FINTOOLSHORTNAMERUS":
                    return currency.name_rus;
                case "FINTOOLFULLNAMERUS":
                    return currency.full_name_rus;
                case "FINTOOLSHORTNAMEENG":
                    return currency.name_eng;
                case "FINTOOLFULLNAMEENG":
                    return currency.full_name_eng;
                case "FINTOOLTYPE":
                    return "Поставка денежных средств";
                case "ISMATCHED":
                    return "1";
                default:
                    return string.Empty;
            }
        }
    }
}
