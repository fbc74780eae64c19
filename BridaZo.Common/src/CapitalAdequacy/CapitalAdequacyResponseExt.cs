/*
 * Picks a credit-risk rule from a capital adequacy response by funding currency and guarantee, and
 * blends the risk ratios of several rules into one weighted coefficient. GetCapitalAdequacy
 * chooses one of four rule types through a local function, swaps in a fixed rule for one dated
 * case, and wraps the rule plus response fields in a CapitalAdequacyResult. GetRiskRatio calls
 * GetCapitalAdequacy two or four times and weights the resulting CreditRiskRatio values by the
 * guaranteed share and, when given, the rouble funding share. The integer rule type stored on
 * CARule is read as the RuleType enum through CARuleExt.
 */
using System;
using System.Linq;
using Efir.DataHub.Models.Models.Risk;

namespace BridaZo.Common.CapitalAdequacy
{
    public static class CapitalAdequacyResponseExt
    {
        #region Consts

        /// <summary>
        /// Rule code that, together with IdDoc and the position date, makes GetRule replace the
        /// matched rule.
        /// </summary>
        private const string PKV = "ПКв";
        /// <summary>
        /// Only positions opened strictly before this date get the replacement rule.
        /// </summary>
        private static readonly DateTime StartDateOf180I = new DateTime(2016, 5, 1);
        /// <summary>
        /// IdDoc value for which the replacement applies.
        /// </summary>
        private const long BankNorm180I = 2;

        #endregion

        #region Public methods

        /// <summary>
        /// Расчет коэффициента взвешенного риска
        /// </summary>
        /// <param name="positionOpenDate">Дата открытия позиции</param>
        public static CapitalAdequacyResult GetCapitalAdequacy(this CapitalAdequacyResponse capitalAdequacy, bool fundingFlag,
            bool forGuaranteed, DateTime? positionOpenDate = null)
        {
            // Returns null when Rules is null or empty; otherwise the first rule of the wanted
            // type. fundingFlag chooses the Rub types over the NotRub ones, and forGuaranteed
            // chooses Garant over NoGarant. For example, false and true select GarantNotRub (2).
            CARule GetRule()
            {
                if (capitalAdequacy.Rules?.Any() != true) return null;
                var rule = fundingFlag
                    ? forGuaranteed
                        ? capitalAdequacy.Rules.FirstOrDefault(r => r.GetRuleType() == RuleType.GarantRub)
                        : capitalAdequacy.Rules.FirstOrDefault(r => r.GetRuleType() == RuleType.NoGarantRub)
                    : forGuaranteed
                        ? capitalAdequacy.Rules.FirstOrDefault(r => r.GetRuleType() == RuleType.GarantNotRub)
                        : capitalAdequacy.Rules.FirstOrDefault(r => r.GetRuleType() == RuleType.NoGarantNotRub);
                // A null positionOpenDate never triggers this. The replacement keeps the matched
                // RuleType and RuleTypeName but carries ratio 1.5 and code 8815.
                if (capitalAdequacy.IdDoc == BankNorm180I && rule?.Rule == PKV && positionOpenDate != null &&  positionOpenDate < StartDateOf180I)
                    return new CARule
                    {
                        RuleType = rule.RuleType,
                        RuleTypeName = rule.RuleTypeName,
                        Rule = "ПК",
                        RiskGroup = "ПК",
                        CreditRiskRatio = 1.5m,
                        Reason = "код 8815",
                        Code = "8815"
                    };
                return rule;
            }

            // The check runs before GetRule is first called on the next line, so a null response
            // fails here rather than inside the local function.
            if (capitalAdequacy == null) throw new ArgumentNullException(nameof(capitalAdequacy));

            // With no matching rule, the placeholder has RuleType -1, which the result exposes as
            // RuleType.NoRule, and an unset CreditRiskRatio.
            var rule = GetRule() ?? new CARule { RuleType = -1 };
            return new CapitalAdequacyResult(capitalAdequacy, rule);
        }

        /// <summary>
        /// Функция расчета коэффициента НДР
        /// </summary>
        /// <param name="guaranteedAmountPct">Доля гарантированного обеспечения в стоимости позиции вознаграждения, в долях единицы</param>
        /// <param name="rubFundingRate">Доля рублевого финансирования позиции вознаграждения, в долях единицы</param>
        public static double GetRiskRatio(this CapitalAdequacyResponse capitalAdequacy, double guaranteedAmountPct, DateTime? openPositionDate,
            double? rubFundingRate)
        {
            // The input is a percent turned into a fraction and capped at 1: 40 becomes 0.4 and
            // 150 becomes 1.
            var garantedAmountPct = Math.Min(guaranteedAmountPct / 100.0, 1);
            // A missing rule or ratio counts as 0 in the blend.
            var noFundingGaranted = GetCapitalAdequacy(capitalAdequacy, false, true, openPositionDate).CreditRiskRatio ?? 0;
            var noFundingNotGaranted = GetCapitalAdequacy(capitalAdequacy, false, false, openPositionDate).CreditRiskRatio ?? 0;

            // Without a funding share, only the non-rouble rules are mixed. With a share of 0.4
            // and ratios 0.2 and 1.0 the result is 0.4·0.2 + 0.6·1.0 = 0.68.
            if (rubFundingRate == null)
                return garantedAmountPct * Convert.ToDouble(noFundingGaranted) +
                       (1 - garantedAmountPct) * Convert.ToDouble(noFundingNotGaranted);

            // Unlike guaranteedAmountPct, this is already a fraction and is only capped at 1.
            var rubFunding = Math.Min(rubFundingRate.Value, 1);
            var fundingGaranted = GetCapitalAdequacy(capitalAdequacy, true, true, openPositionDate).CreditRiskRatio ?? 0;
            var fundingNotGaranted = GetCapitalAdequacy(capitalAdequacy, true, false, openPositionDate).CreditRiskRatio ?? 0;

            // The rouble share weights the rouble mix and the rest weights the non-rouble mix.
            // With a share of 0.5 and mixes of 0.5 and 0.68, the result is 0.59.
            return rubFunding * (garantedAmountPct * Convert.ToDouble(fundingGaranted) + (1 - garantedAmountPct) * Convert.ToDouble(fundingNotGaranted)) +
                   (1 - rubFunding) * (garantedAmountPct * Convert.ToDouble(noFundingGaranted) + (1 - garantedAmountPct) * Convert.ToDouble(noFundingNotGaranted));
        }

        #endregion
    }

    /// <summary>
    /// Flattens the response identity, the repo discount and every rule field into one object. The
    /// constructor is internal, so results come from GetCapitalAdequacy.
    /// </summary>
    public class CapitalAdequacyResult : CARule
    {
        internal CapitalAdequacyResult(CapitalAdequacyResponse response, CARule rule)
        {
            IdDoc = response.IdDoc;
            DocShortName = response.DocShortName;
            RepoDiscount = response.RepoDiscount;

            Code = rule.Code;
            CreditRiskRatio = rule.CreditRiskRatio;
            Reason = rule.Reason;
            RiskGroup = rule.RiskGroup;
            Rule = rule.Rule;
            RuleTypeName = rule.RuleTypeName;
            // Writes the base integer directly because this class hides RuleType behind an enum
            // property.
            base.RuleType = rule.RuleType;
        }

        public long? IdDoc { get; set; }
        public string DocShortName { get; set; }
        public decimal? RepoDiscount { get; set; }

        /// <summary>
        /// Enum view over the base integer: reads convert through GetRuleType and writes cast back
        /// to int.
        /// </summary>
        public new RuleType RuleType { get => base.RuleType.GetRuleType(); set => base.RuleType = (int)value; }
    }

    internal static class CARuleExt
    {
        /// <summary>
        /// A null rule reads as 0, which is GarantRub.
        /// </summary>
        public static RuleType GetRuleType(this CARule rule) => (rule?.RuleType ?? 0).GetRuleType();
        /// <summary>
        /// Enum.ToObject does not validate, so an integer outside -1..3 gives an unnamed RuleType
        /// value instead of an exception.
        /// </summary>
        public static RuleType GetRuleType(this int rule) => (RuleType)Enum.ToObject(typeof(RuleType), rule);
    }

    public enum RuleType
    {
        NoRule = -1,
        GarantRub = 0,
        NoGarantRub = 1,
        GarantNotRub = 2,
        NoGarantNotRub = 3
    }
}
