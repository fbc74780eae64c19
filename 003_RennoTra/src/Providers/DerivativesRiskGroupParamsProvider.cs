/*
 * Answers risk-group parameter requests for futures and options from market-risk data and passes
 * the other ids on to a wrapped provider. Ids that are neither typed FINTOOLID nor numeric are
 * looked up in upper case. Entries that are futures or options each yield one value per supported
 * name and one error per unsupported name, all marked "Derivative". The ids not matched to a
 * derivative go to the wrapped provider. Its values follow the derivative ones, and its invalid
 * ids are the ones returned.
 */
using RennoTra.Models;
using Efir.DataHub.Models.Models.Risk;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models;
using static DataHubAdapter.MarketRiskDataFieldsExtensions;
using DataHubAdapter;

namespace RennoTra.Providers
{
    public class DerivativesRiskGroupParamsProvider : IRiskGroupParamsProvider
    {
        readonly IMarketRiskDataProvider _marketRiskDataProvider;
        readonly IRiskGroupParamsProvider _riskGroupParamsProvider;

        /// <summary>
        /// Supported names, used as the default set when paramNames is null. ISSUEMTY appears
        /// twice, but Intersect and Except yield each name once, so no value is duplicated.
        /// </summary>
        readonly string[] _derivativesParams = new[]
        {
            "FINTOOLNUM",
            "CALCDATE",
            "ISMATCHED",
            "STATUS",
            "FINTOOLTYPE",
            "FINTOOLSHORTNAMERUS",
            "FINTOOLSHORTNAMEENG",
            "FINTOOLFULLNAMERUS",
            "FINTOOLFULLNAMEENG",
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

        public DerivativesRiskGroupParamsProvider(
            IMarketRiskDataProvider marketRiskDataProvider,
            IRiskGroupParamsProvider riskGroupParamsProvider)
        {
            _marketRiskDataProvider = marketRiskDataProvider;
            _riskGroupParamsProvider = riskGroupParamsProvider;
        }


        /// <summary>
        /// There is no local cache, so only the wrapped provider is cleared.
        /// </summary>
        public void Clear()
        {
            _riskGroupParamsProvider.Clear();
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
            // Deduplicating first keeps the lookup and the downstream id list from repeating an
            // id.
            typedIds = TypedIdExt.Distinct(typedIds);


            // Ids typed FINTOOLID or parseable as a long, such as "12345", are not looked up here
            // and can only be answered downstream. The other ids are upper-cased before the
            // lookup. The result is keyed by that upper-cased code, which becomes RequestedCode
            // and the typed id below.
            var dataByFintoolId = await _marketRiskDataProvider.GetMarketRiskDataAsync(
                typedIds.Where(id => !id.Type.EqualsInvariant("FINTOOLID") && !long.TryParse(id.Id, out var fintoolId)).Select(id => id.Id.ToUpperInvariant()),
                date,
                useFrozenDates,
                new Editions() { MarketRisk = marketRiskEdition });

            // Instruments found in the market-risk data that are neither futures nor options are
            // dropped. They are not matched in derivativesIds, so the wrapped provider still
            // receives them.
            var derivatives = dataByFintoolId
                .Where(data => data.Value.IsFuture() || data.Value.IsOption());

            // A null list means every derivative parameter; otherwise only the supported requested
            // names, compared case-insensitively.
            var derivativesParamsNames = (paramNames ?? _derivativesParams)
                .Intersect(_derivativesParams, StringComparer.InvariantCultureIgnoreCase);
            // Unsupported names are reported only when an explicit list was given.
            var incorrectParamsNames = paramNames?
                .Except(_derivativesParams, StringComparer.InvariantCultureIgnoreCase) ??
                Enumerable.Empty<string>();

            // One derivative asked for three supported names and one unknown name gives four
            // entries: three values and one error carrying the requested code.
            var derivativesRiskParams = derivatives
                .SelectMany(data => derivativesParamsNames
                    .Select(name => GetRiskParamValue(data.Key, data.Value, name, date)))
                .Concat(derivatives.SelectMany(d => incorrectParamsNames
                    .Select(param => new RiskGroupParamValueEx()
                    {
                        Id = new TypedId(d.Key),
                        RequestedCode = d.Key,
                        Name = param,
                        Error = RiskGroupParamsExt.GetIncorrectParamErrorMessage(param)
                    })
                ))
                .ForEach(c => c.FintoolType = "Derivative");

            // Here ids are compared with both the instrument's own id and the requested code, so
            // a derivative requested under another code does not go downstream.
            var derivativesIds = typedIds.Where(id =>
                !derivatives.Any(data => data.Value.id.EqualsInvariant(id.Id) ||
                    data.Key.EqualsInvariant(id.Id.ToUpperInvariant())));

            // The wrapped provider gets the remaining ids and the caller's original paramNames, so
            // unsupported names are judged again by its own rules.
            var (riskParams, invalidIds) = await _riskGroupParamsProvider.GetRiskParamsAsync(
                derivativesIds,
                date,
                paramNames,
                useFrozenDates,
                marketRiskEdition,
                useCacheOnly);

            // The derivative values come first, and invalid ids are reported only by the wrapped
            // provider. An id looked up here but not found is therefore judged downstream.
            return (derivativesRiskParams.Concat(riskParams), invalidIds);
        }

        RiskGroupParamValueEx GetRiskParamValue(string requestedCode, MarketRiskDataFields data,
            string paramName, DateTime date)
        {
            // FintoolId is always 0 for derivatives. The instrument's own id becomes the typed id,
            // and the lookup code is kept in RequestedCode.
            return new RiskGroupParamValueEx()
            {
                Id = new TypedId(data.id),
                FintoolId = 0,
                Name = paramName,
                Value = GetParamValue(data, paramName, date),
                RequestedCode = requestedCode
            };
        }

        string GetParamValue(MarketRiskDataFields data, string paramName, DateTime date)
        {
            // Many supported names, such as FINTOOLNUM, STATUS or the rating fields, have no case
            // and return an empty string.
            switch (paramName.ToUpper())
            {
                case "FINTOOLSHORTNAMERUS":
                    return data.fintoolshortnamerus;
                case "FINTOOLFULLNAMERUS":
                    return data.fintoolfullnamerus;
                case "FINTOOLTYPE":
                    return data.fintooltype;
                case "ISMATCHED":
                    return $"{data.ismatched}";
                // CALCDATE echoes the requested date rather than a field of the data, as two-digit
                // day, two-digit month and four-digit year separated by dots.
                case "CALCDATE":
                    return $"{date:dd.MM.yyyy}";
                case "EXPIRATIONDATE":
                    return $"{data.expirationdate:dd.MM.yyyy}";
                // These flags are reported as "0" for every derivative, whatever the market-risk
                // data holds.
                case "GUARANTEEDAMOUNTPCT":
                case "ISSUELOMBARD":
                case "ISSUEMBS":
                case "MAX30DLOSS":
                case "ISSUEMBSFULL":
                case "ISSUEHAVEFULLREGRESS":
                case "ISSUERSTRATEGIC":
                case "ISSUERMONOPOLY":
                case "ISSUERTAKERISK":
                    return "0";
                default:
                    return string.Empty;
            }
        }
    }
}
