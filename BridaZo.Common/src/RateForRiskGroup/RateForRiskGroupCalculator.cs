/*
 * Maps risk groups to decimal rates. GetRateForGroupLess7 is a fixed table. GetRateForGroup7
 * blends the three low-risk coefficients by the share of amortisation payments due within 6
 * months, within 6 to 24 months, and after 24 months of the calculation date. Those shares are
 * normalised by GetNomalizationBase, the sum of every payment after that date.
 * GetRateByPercentRiskType picks a rate from a securitisation group and a simple or complex type.
 * A null return means no rate applies or the input was unusable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.Common.RateForRiskGroup
{
    public static class RateForRiskGroupCalculator
    {
        /// <summary>
        /// Month offsets from the calculation date that split future flows into the three buckets.
        /// </summary>
        private const int LowRiskSubGroup1_6Months = 6;
        private const int LowRiskSubGroup2_24Months = 24;

        /// <summary>
        /// Per-bucket weights in GetRateForGroup7. GetRateForGroupLess7 also returns each one alone
        /// for the matching low-risk group.
        /// </summary>
        private static readonly decimal LowRiskSubGroup1Coeff = .0025m;
        private static readonly decimal LowRiskSubGroup2Coeff = .01m;
        private static readonly decimal LowRiskSubGroup3Coeff = .016m;

        public static decimal? GetRateForGroupLess7(RiskGroup group)
        {
            switch (group)
            {
                case RiskGroup.LowLess6Months:
                    return LowRiskSubGroup1Coeff;
                case RiskGroup.Low6to24Months:
                    return LowRiskSubGroup2Coeff;
                case RiskGroup.LowMore24Months:
                    return LowRiskSubGroup3Coeff;
                case RiskGroup.Medium:
                    return .08m;
                case RiskGroup.High:
                    return .12m;
                // These groups get a zero rate, which differs from the null returned for a group
                // not listed.
                case RiskGroup.GoldAndCurrencies:
                case RiskGroup.Unapplyable:
                case RiskGroup.InvalidGroup:
                case RiskGroup.NoRisk:
                    return 0m;
                default:
                    return null;
            }
        }
        /// <summary>
        /// The tuple holds parallel sequences of payment dates and amounts, paired by position.
        /// </summary>
        public static decimal? GetRateForGroup7(this (IEnumerable<DateTime>, IEnumerable<decimal>) amortisationData, DateTime calcDate)
        {
            var baseValue = amortisationData.GetNomalizationBase(calcDate);
            
            if (baseValue == null)
            {
                return null;
            }

            decimal flowSum;

            // A zero base, such as when no payment falls after calcDate, returns the first
            // coefficient without bucketing.
            if (baseValue == 0)
            {
                return LowRiskSubGroup1Coeff;
            }

            var arr = amortisationData.Item1.Zip(amortisationData.Item2, (d, p) => (d, p)).ToArray();

            var tuple = (calcDate, calcDate.AddMonths(LowRiskSubGroup1_6Months), calcDate.AddMonths(LowRiskSubGroup2_24Months));

            // The first bucket excludes calcDate and the 6-month date. The second includes both
            // the 6- and 24-month dates, and the third is strictly after 24 months. Example: base
            // 100 split 20/30/50 gives 0.0025*0.2+0.01*0.3+0.016*0.5 = 0.0115.
            flowSum = arr.Where(v => v.Item1 > tuple.Item1 && v.Item1 < tuple.Item2).Sum(v => v.p);
            var baseValue1 = baseValue == null ? null : flowSum / baseValue;

            flowSum = arr.Where(v => v.Item1 >= tuple.Item2 && v.Item1 <= tuple.Item3).Sum(v => v.p);
            var baseValue2 = baseValue == null ? null : flowSum / baseValue;

            flowSum = arr.Where(v => v.Item1 > tuple.Item3).Sum(v => v.p);
            var baseValue3 = baseValue == null ? null : flowSum / baseValue;

            var param1 = baseValue1 == null ? null : LowRiskSubGroup1Coeff * baseValue1;
            var param2 = baseValue2 == null ? null : LowRiskSubGroup2Coeff * baseValue2;
            var param3 = baseValue3 == null ? null : LowRiskSubGroup3Coeff * baseValue3;

            return param1 == null || param2 == null || param3 == null
                ? null
                : param1 + param2 + param3;
        }

        public static decimal? GetNomalizationBase(this (IEnumerable<DateTime>, IEnumerable<decimal>) amortisationData, DateTime calcDate)
        {
            var (d, p) = amortisationData;
            // Count enumerates both sequences, and unequal lengths return null before zipping.
            if (!d.HasAny() || !p.HasAny() || d.Count() != p.Count())
            {
                return null;
            }

            // A payment dated exactly on calcDate is left out of the base.
            return d.Zip(p, (d, p) => (d, p))
                .Where(v => v.d > calcDate)
                .Sum(v => v.p);
        }

        /// <summary>
        /// Only the five securitisation groups have rates. Those groups with any other
        /// percentRiskType break out to the final null, and every other group returns null from
        /// default.
        /// </summary>
        public static decimal? GetRateByPercentRiskType(RiskGroup group, PercentRiskType percentRiskType)
        {
            switch (group)
            {
                case RiskGroup.LowSecuritisation:
                    if (percentRiskType == PercentRiskType.SimpleSecuritization)
                    {
                        return .016m;
                    }
                    else if (percentRiskType == PercentRiskType.ComplexSecuritization)
                    {
                        return .032m;
                    }
                    break;
                case RiskGroup.BelowMediumSecuritisation:
                    if (percentRiskType == PercentRiskType.SimpleSecuritization)
                    {
                        return .04m;
                    }
                    else if (percentRiskType == PercentRiskType.ComplexSecuritization)
                    {
                        return .08m;
                    }
                    break;
                case RiskGroup.MediumSecuritisation:
                    if (percentRiskType == PercentRiskType.SimpleSecuritization)
                    {
                        return .08m;
                    }
                    else if (percentRiskType == PercentRiskType.ComplexSecuritization)
                    {
                        return .18m;
                    }
                    break;
                case RiskGroup.AboveMediumSecuritisation:
                    if (percentRiskType == PercentRiskType.SimpleSecuritization)
                    {
                        return .28m;
                    }
                    else if (percentRiskType == PercentRiskType.ComplexSecuritization)
                    {
                        return .52m;
                    }
                    break;
                case RiskGroup.HighSecuritisation:
                    if (percentRiskType == PercentRiskType.SimpleSecuritization)
                    {
                        // Both types share the same rate for the highest securitisation group.
                        return 1m;
                    }
                    else if (percentRiskType == PercentRiskType.ComplexSecuritization)
                    {
                        return 1m;
                    }
                    break;
                default:
                    return null;
            }
            return null;
        }
    }
}
