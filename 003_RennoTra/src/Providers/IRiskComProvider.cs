/*
 * Declares asynchronous risk calculations and lookups for instruments or companies identified by
 * TypedId. These cover credit risk, portfolio risk measures computed from a raw object array,
 * risk-group parameters, investment class, capital adequacy and fiduciary boundaries.
 * ParseRiskPortfolioAsync yields IRiskData from a CSV file, the same element type that
 * CalculateCreditRiskAsync takes as an array.
 */
namespace RennoTra.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using RennoTra.Models;
    using Efir.DataHub.Models;
    using Efir.DataHub.Models.Requests.V2.Risk;
    using BridaZo.Common.CreditRisk;
    using BridaZo.Common.Models;

    public interface IRiskComProvider
    {
        /// <summary>
        /// Returns an optional overall value together with group results; defaultProb 0.1917,
        /// recovery 0.35 and groupsCalculation 0 apply unless the caller passes other values.
        /// </summary>
        Task<(double?, IEnumerable<CreditRisk710PGroup>)> CalculateCreditRiskAsync(IRiskData[] riskData, double quantile, double defaultProb = 0.1917, double recovery = 0.35,
                                                                        int groupsCalculation = 0);

        Task<IEnumerable<RiskGroupParamValueEx>> GetRiskParamsAsync(TypedId[] typedIds, DateTime date, IEnumerable<string> riskParams, bool useFrozenDates, string edition, bool useCacheOnly);

        Task<IEnumerable<IRiskData>> ParseRiskPortfolioAsync(string csvFileName, bool hasHeader, Dictionary<object, object> mapping);

        Task<IEnumerable<CorpInvestClassFieldsEx>> CorpInvestClassAsync(TypedId[] companiesTypedIds, DateTime date, DateTime? actualDate = null,
            CreditQuality creditQuality = CreditQuality.Investment, bool isConsider214FZ = true);

        Task<IEnumerable<PortfolioRiskMeasures>> CalulateVarEsAsync(object[,] sourceArray, DateTime date, double alpha, int tVar);

        Task<IEnumerable<RuleHlaFieldsEx>> GetRuleHlaAsync(TypedId[] instrumentIds, DateTime? date, RuleHlaSourceName sourceName);

        /// <summary>
        /// Only instrumentIds is required; funding and useFrozenDates default to true,
        /// creditQuality defaults to 1, and the other flags default to false.
        /// </summary>
        Task<IEnumerable<CapitalAdequacyFinalizedFieldsEx>> GetCapitalAdequacyFinalizedAsync(TypedId[] instrumentIds, DateTime? date = null,
            bool funding = true, bool useFrozenDates = true, DateTime? positionOpenDate = null, bool coveredBy646p = false, bool reorgPart = false, bool hasMarketRisk511p = false,
            bool hasRisk647p = false, bool non2732uDepos = false, bool notDerecognizedSecurities = false, int creditQuality = 1, bool hasDefault = false,
            bool isBlocked = false, bool isSecuredDebt = false, bool isExceededInvestLimit = false);

        Task<IEnumerable<FiduciaryBoundariesFieldsEx>> GetFiduciaryBoundariesAsync(IEnumerable<TypedId> instrumentTypedIds, DateTime date);
    }
}
