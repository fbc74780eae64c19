/*
 * Answers risk-parameter requests for ids the equity-index provider resolves to an index by
 * building a fixed set of descriptive values locally, and passes the other ids to the wrapped
 * provider. Index rows come from the index record and the request date. Requested names outside
 * that set become error rows. Index results are tagged "Index" and placed before the inner
 * provider's rows; the second tuple element comes only from the inner provider.
 */
using RennoTra.Models;
using Efir.DataHub.Models.Models.Indicator;
using DataHubAdapter;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace RennoTra.Providers
{
    public class IndexesRiskGroupParamsProvider : IRiskGroupParamsProvider
    {
        public IndexesRiskGroupParamsProvider(IRiskGroupParamsProvider provider, IEquityIndexesProvider indexesProvider, IIndexesCache indexesCache)
        {
            _riskGroupParamsProvider = provider;
            _indexesProvider = indexesProvider;
            _indexesCache = indexesCache;
        }

        public void Clear() => _riskGroupParamsProvider.Clear();

        public async Task<(IEnumerable<RiskGroupParamValueEx>, IEnumerable<TypedId>)> GetRiskParamsAsync(
            IEnumerable<TypedId> typedIds, DateTime date, IEnumerable<string> paramNames, bool useFrozenDates, string marketRiskEdition, bool useCacheOnly = false)
        {
            // Ids that map to a null value are not indexes and are later forwarded to the inner
            // provider.
            var indexesMap = _indexesProvider.SelectItemsDictionary(typedIds);
            var indexes = indexesMap.Where(r => r.Value != null);

            // With null paramNames all seven index names are used; matching ignores case and keeps
            // the caller's spelling, which GetValue handles through ToUpper.
            var indexesParamsNames = (paramNames ?? _indexesParams).Intersect(_indexesParams, StringComparer.InvariantCultureIgnoreCase);
            // Null paramNames yields no error rows, since every name is then valid.
            var incorrectParamsNames = paramNames?.Except(_indexesParams, StringComparer.InvariantCultureIgnoreCase) ?? Enumerable.Empty<string>();
            // DistinctBy keeps one value set per fintool id, with Id rebuilt from the ISIN; error
            // rows keep the requested key and are not deduplicated.
            var indexesRiskParams = indexes
                .DistinctBy(r => r.Value.fintoolid)
                .SelectMany(index => indexesParamsNames
                    .Select(paramName => new RiskGroupParamValueEx
                    {
                        Id = new TypedId(index.Value.isincode),
                        FintoolId = index.Value.fintoolid ?? 0L,
                        Name = paramName,
                        Value = GetValue(index.Value, paramName, date)
                    }))
                .Concat(indexes
                    .SelectMany(v => incorrectParamsNames.Select(param => new RiskGroupParamValueEx
                    {
                        Id = v.Key,
                        FintoolId = v.Value.fintoolid ?? 0L,
                        Name = param,
                        Error = RiskGroupParamsExt.GetIncorrectParamErrorMessage(param)
                    })))
                .UpdateRequestedCodesDistinct(_indexesCache, indexes.Select(r => r.Key));

            var etfTypedIds = indexesMap
                .Where(kv => kv.Value == null)
                .Select(kv => kv.Key);
            // Only non-index ids reach the inner provider, with the same names and flags.
            var parameters = await _riskGroupParamsProvider.GetRiskParamsAsync(etfTypedIds, date, paramNames, useFrozenDates, marketRiskEdition, useCacheOnly);

            return (
                indexesRiskParams.ForEach(c => c.FintoolType = "Index").Concat(parameters.Item1), 
                parameters.Item2
            );
        }

        /// <summary>
        /// CALCDATE formats the request date as dd.MM.yyyy, ISMATCHED is constant "1", and unknown
        /// names give an empty string.
        /// </summary>
        private string GetValue(ListFields index, string paramName, DateTime date) => paramName.ToUpper() switch
        {
            "FINTOOLSHORTNAMERUS" => index.nickname,
            "FINTOOLFULLNAMERUS" => index.fullname,
            "FINTOOLSHORTNAMEENG" => index.enickname,
            "FINTOOLFULLNAMEENG" => index.enickname,
            "FINTOOLTYPE" => "Фондовый индекс",
            "ISMATCHED" => "1",
            "CALCDATE" => $"{date:dd.MM.yyyy}",
            _ => string.Empty
        };

        private readonly IRiskGroupParamsProvider _riskGroupParamsProvider;
        private readonly IEquityIndexesProvider _indexesProvider;
        private readonly IIndexesCache _indexesCache;

        /// <summary>
        /// Names listed here are answered locally, so a new entry also needs a GetValue case or it
        /// returns empty.
        /// </summary>
        private readonly string[] _indexesParams = { "FINTOOLSHORTNAMERUS", "FINTOOLFULLNAMERUS", "FINTOOLSHORTNAMEENG", "FINTOOLFULLNAMEENG", "FINTOOLTYPE", "ISMATCHED", "CALCDATE" };
    }
}
