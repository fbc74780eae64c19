/*
 * Answers risk-parameter requests for commodity codes itself and hands every other code to a
 * wrapped IRiskGroupParamsProvider. Each distinct requested id is looked up with the dictionary
 * API's GetCommodityCode. Ids that resolve to a commodity with an EfirCode get values built
 * locally from that record, most of them fixed or empty. The rest go to the inner provider with
 * the same arguments. Local rows are tagged with FintoolType "Commodity" and placed before the
 * inner provider's rows. The second tuple item, the incorrect codes, comes only from the inner
 * provider. Clear is simply forwarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Dictionary;
using RennoTra.Models;

namespace RennoTra.Providers.Risk
{
    public class CommoditiesRiskGroupParamsProvider: IRiskGroupParamsProvider
    {
        private readonly IRiskGroupParamsProvider _riskGroupParamsProvider;
        private readonly IDictionaryApi _dictionaryApi;
        /// <summary>
        /// Parameter names the commodity path recognises. Any other requested name produces an
        /// error row for each commodity, and most listed names map to an empty value in
        /// GetParamValue.
        /// </summary>
        private readonly string[] _commodityParams = new[]
        {
            //codes
            "FINTOOLNUM",
            "CALCDATE",
            "ISMATCHED",

            //info
            "STATUS",
            "FINTOOLTYPE",
            "FINTOOLSHORTNAMERUS",
            "FINTOOLSHORTNAMEENG",
            "FINTOOLFULLNAMERUS",
            "FINTOOLFULLNAMEENG",

            //fintool risk header
            "BEGCIRCULATIONDATE",
            "ISSUECUR",
            "SENIORITY",
            "ISSUBORDINATED",
            "ISSUESEC",
            "RISKGROUPF0",
            "RISKGROUPF1",
            "ISSUECONVDATE1",
            "ISSUECONVDATE2",
            "ISSUECONVYIELD",
            "T_MIN",
            "ISSUEMTY",
            "ISSUEMTY",
            "ISSUEOFFER",
            "ISSUER",
            "ISSUERATE",
            "ISSUEDIVID",
            "EXPIRATIONDATE",
            "FULLGUARANT",
            "ISSUEGAR",
            "GUARANTEEDAMOUNTPCT",
            "ISSUELOMBARD",
            "ISSUEMBS",
            "LISTINGLEVEL",
            "ISMKTPRICE",
            "INCLUDEDININDEX",
            "MAX30DLOSS",
            "ISISSUECLEARINGCC",
            "ISSUEMBSFULL",
            "ISSUEHAVEFULLREGRESS",
            "ISSUEDEBTCOSTRATIO",
            "ISSUERAT-N-MDS",
            "ISSUERAT-I-MDS",
            "ISSUERAT-N-SP",
            "ISSUERAT-I-SP",
            "ISSUERAT-N-FITCH",
            "ISSUERAT-I-FITCH",
            "MAXISSUE_RATING",
            "ISSUERATINGRU_LVL",

            //issuer risk header
            "ISSUERJURISD",
            "ISSUERCUR",
            "ISSUEROECD",
            "ISSUERGOV",
            "ISSUERSTATE",
            "ISSUERSRF",
            "ISSUERIFO",
            "ISSUERIFOLIST",
            "ISSUERBANK",
            "ISSUERCIS",
            "ISSUERSTRATEGIC",
            "ISSUERMONOPOLY",
            "ISSUERTAKERISK",
            "ISSUERRATCRED-N-MDS",
            "ISSUERRATCRED-I-MDS",
            "ISSUERRATDEP-N-MDS",
            "ISSUERRATDEP-I-MDS",
            "ISSUERRATCORP-N-MDS",
            "ISSUERRATCORP-I-MDS",
            "ISSUERRATCRED-N-SP",
            "ISSUERRATCRED-I-SP",
            "ISSUERRATDEF-N-FITCH",
            "ISSUERRATDEF-I-FITCH",
            "MAXISSUERANYRATING",
            "MAXISSUERLTRATING",
            "ISSUERRATINGRU_LVL",

            //guarant risk header
            "GUARANTNAME",
            "GUARANTOKPO",
            "GUARANTINN",
            "GUARANTJURISD",
            "GUARANTOECD",
            "GUARANTGOV",
            "GUARANTSTATE",
            "GUARANTSRF",
            "GUARANTIFO",
            "GUARANTBANK",
            "GUARANTCIS",
            "GUARANTRATCRED-N-MDS",
            "GUARANTRATCRED-I-MDS",
            "GUARANTRATDEP-N-MDS",
            "GUARANTRATDEP-I-MDS",
            "GUARANTRATCORP-N-MDS",
            "GUARANTRATCORP-I-MDS",
            "GUARANTRATCRED-N-SP",
            "GUARANTRATCRED-I-SP",
            "GUARANTRATDEF-N-FITCH",
            "GUARANTRATDEF-I-FITCH",
            "MAXGUARANTLTRATING",
            "ISNEGOTIABILITY"
        };

        public CommoditiesRiskGroupParamsProvider(
            IRiskGroupParamsProvider riskGroupParamsProvider,
            IDictionaryApi dictionaryApi)
        {
            _riskGroupParamsProvider = riskGroupParamsProvider;
            _dictionaryApi = dictionaryApi;
        }

        public void Clear()
        {
            _riskGroupParamsProvider.Clear();
        }

        public async Task<(IEnumerable<RiskGroupParamValueEx>, IEnumerable<TypedId>)> GetRiskParamsAsync(
            IEnumerable<TypedId> typedIds, DateTime date, IEnumerable<string> paramNames, bool useFrozenDates, string marketRiskEdition, bool useCacheOnly = false)
        {
            // Distinct uses the same equality as ToDictionary, so repeated ids cannot make
            // ToDictionary throw on a duplicate key. GetCommodityCode is called synchronously once
            // per distinct id.
            var commoditiesDict = typedIds.Distinct().Select(code => (code, commodity: _dictionaryApi.GetCommodityCode(code.Id))).ToDictionary(kv => kv.code, kv => kv.commodity);
            var successfulRequests = commoditiesDict.Where(kv => kv.Value != null && kv.Value.EfirCode.HasAny()).ToDistinctDictionary(x=>x.Key, x=>x.Value);
            // With paramNames null, every listed parameter is used. Otherwise only the requested
            // names found in the list are kept, matched ignoring case and keeping the caller's
            // spelling. For example, {"status","FOO"} keeps "status".
            var commodityParamsNames = (paramNames ?? _commodityParams).Intersect(_commodityParams, StringComparer.InvariantCultureIgnoreCase);
            // With paramNames null, no name counts as incorrect. In the example above, "FOO" lands
            // here.
            var incorrectParamsNames = paramNames?.Except(_commodityParams, StringComparer.InvariantCultureIgnoreCase) ?? Enumerable.Empty<string>();

            // All recognised rows for every commodity come first, then the error rows. For
            // commodities A and B with {"status","FOO"}, the order is A-status, B-status, A-FOO
            // error, B-FOO error. Error rows keep the requested id as Id.
            var commoditiesRiskParams = successfulRequests
                .SelectMany(c => commodityParamsNames.Select(p => GetRiskParam(c.Key, c.Value, p, date)))
                .Concat(successfulRequests.SelectMany(c => incorrectParamsNames.Select(param => new RiskGroupParamValueEx
                {
                    Id = c.Key,
                    Name = param,
                    RequestedCode = c.Key.Id,
                    RequestedType = c.Key.Type,
                    Error = param.GetIncorrectParamErrorMessage()
                })));
            // Ids with no commodity record or an empty EfirCode make up the part left for the
            // inner provider.
            var incorrectTypeIds = commoditiesDict.Where(c => c.Value == null || c.Value.EfirCode.HasNothing()).Select(kv => kv.Key);

            // The inner provider gets the caller's original paramNames, not the filtered lists,
            // and every other argument unchanged.
            var (riskParams, incorrectCodes) = await _riskGroupParamsProvider.GetRiskParamsAsync(incorrectTypeIds, date, paramNames, useFrozenDates,  marketRiskEdition, useCacheOnly);

            // Only the locally built rows are tagged "Commodity"; rows from the inner provider
            // keep their own FintoolType.
            return (commoditiesRiskParams.ForEach(c => c.FintoolType = "Commodity").Concat(riskParams), incorrectCodes);
        }

        /// <summary>
        /// The row's Id is the commodity's UserCode, while the id and type the caller asked for are
        /// kept in RequestedCode and RequestedType.
        /// </summary>
        private static RiskGroupParamValueEx GetRiskParam(TypedId requestedCode, CommodityCodeFields commodity, string paramName, DateTime date)
        {
            return new RiskGroupParamValueEx
            {
                RequestedCode = requestedCode.Id,
                RequestedType = requestedCode.Type,
                Id = new TypedId(commodity.UserCode),
                Name = paramName,
                Value = GetParamValue(commodity, paramName, date)
            };
        }

        /// <summary>
        /// Matches the name after ToUpper, so "status" and "STATUS" behave alike. Full-name
        /// parameters return the short names. Unlisted names such as STATUS or ISSUER give an empty
        /// string.
        /// </summary>
        private static string GetParamValue(CommodityCodeFields commodity, string paramName, DateTime date)
        {
            switch (paramName.ToUpper())
            {
                case "FINTOOLSHORTNAMERUS":
                case "FINTOOLFULLNAMERUS":
                    return commodity.FinToolShortNameRus;

                case "FINTOOLSHORTNAMEENG":
                case "FINTOOLFULLNAMEENG":
                    return commodity.FinToolShortNameEng;

                case "FINTOOLTYPE":
                    return commodity.FintoolType;

                case "ISMATCHED":
                    return commodity == null ? string.Empty : "1";

                case "CALCDATE":
                    // Formatted as dd.MM.yyyy, so day 5 of month 3 becomes "05.03." followed by
                    // the four-digit year.
                    return $"{date:dd.MM.yyyy}";

                case "GUARANTEEDAMOUNTPCT":
                case "ISSUELOMBARD":
                case "ISSUEMBS":
                case "MAX30DLOSS":
                case "ISSUEMBSFULL":
                case "ISSUEHAVEFULLREGRESS":
                case "ISSUERSTRATEGIC":
                case "ISSUERMONOPOLY":
                case "ISSUERTAKERISK":
                    // These flag-style parameters report a fixed "0" for commodities instead of an
                    // empty value.
                    return "0";

                default:
                    return string.Empty;
            }
        }
    }
}
