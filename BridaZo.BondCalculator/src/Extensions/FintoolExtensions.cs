/*
 * Classifies instruments by their FinTypeGroupID, casting it to the FinTypeGroup enum and
 * comparing it against fixed sets of groups. IsFin15Fintool combines the single-type checks.
 * CanShowOfferData adds IsPerpetualBond, which looks at the maturity and call or put dates instead
 * of the group. The FintoolDto checks in the other part of this partial class share the same names
 * but test strings and flags.
 */
using Efir.DataHub.Common.Enums;
using Efir.DataHub.Common.Models.FintoolAndEmitents;

namespace BridaZo.BondCalculator.Extensions
{
    /// <summary>
    /// Classifies instruments by their FinTypeGroupID; most checks return false for a null
    /// instrument.
    /// </summary>
    public static partial class FintoolExtensions
    {
        public static bool AccruedIntCalcTypeIsRate(this IFintool fintool)
        {
            // Compares the field with the integer value of AccruedIntCalcType.Rate. The instrument
            // is read without a null-conditional, so it must not be null.
            return fintool.AccruedIntCalcType == (int)AccruedIntCalcType.Rate;
        }

        public static bool IsDiscounted(this IFintool fintool)
        {
            // A null instrument or a null group code gives a null group, which matches none of the
            // listed groups, so the result is false. COBO counts as discounted alongside the four
            // discounted bond groups.
            var finType = (FinTypeGroup?)fintool?.FinTypeGroupID;

            return finType == FinTypeGroup.DiscountedGovernmentBond
                   || finType == FinTypeGroup.DiscountedCorporateBond
                   || finType == FinTypeGroup.DiscountedRegionalBond
                   || finType == FinTypeGroup.DiscountedInnerCityBond
                   || finType == FinTypeGroup.COBO;
        }

        public static bool IsFixedRate(this IFintool fintool)
        {
            var finType = (FinTypeGroup?)fintool?.FinTypeGroupID;

            // CanShowOfferData repeats these six groups in its own list, so a group added here is
            // not picked up there unless it is added there too.
            return finType == FinTypeGroup.FixedRateGovernmentBond
                   || finType == FinTypeGroup.FixedRateImportBond
                   || finType == FinTypeGroup.FixedRateMetallicBond
                   || finType == FinTypeGroup.MunicipalBond
                   || finType == FinTypeGroup.FixedRateRegionalBond
                   || finType == FinTypeGroup.FixedRateCorporateBond;
        }

        public static bool IsFRN(this IFintool fintool)
        {
            var finType = (FinTypeGroup?)fintool?.FinTypeGroupID;

            return finType == FinTypeGroup.FRNImportBond
                   || finType == FinTypeGroup.FRNGovernmentBond
                   || finType == FinTypeGroup.FRNMetallicBond
                   || finType == FinTypeGroup.FRNRegionalBond
                   || finType == FinTypeGroup.FRNCorporateBond;
        }

        public static bool IsOFZIN(this IFintool fintool)
        {
            var finType = (FinTypeGroup?)fintool?.FinTypeGroupID;

            // Only the government and regional OFZIN groups count.
            return finType == FinTypeGroup.OFZINGovernmentBond
                   || finType == FinTypeGroup.OFZINRegionalBond;
        }

        public static bool IsGovernmentBond(this IFintool fintool)
        {
            var finType = (FinTypeGroup?)fintool?.FinTypeGroupID;

            // Matches the general government group and each of its four specific subtypes. For
            // example, an OFZIN government bond is true here and also in IsOFZIN.
            return finType == FinTypeGroup.GovernmentBond
                   || finType == FinTypeGroup.FRNGovernmentBond
                   || finType == FinTypeGroup.FixedRateGovernmentBond
                   || finType == FinTypeGroup.DiscountedGovernmentBond
                   || finType == FinTypeGroup.OFZINGovernmentBond;
        }

        /// <summary>
        /// Fixed-rate, floating-rate and OFZIN groups combined.
        /// </summary>
        public static bool IsFin15Fintool(this IFintool fintool)
        {
            // Each of the three checks returns false for a null instrument, so the combined check
            // does too.
            return IsFixedRate(fintool)
                   || IsFRN(fintool)
                   || IsOFZIN(fintool);
        }

        /// <summary>
        /// Unlike the other checks, this one dereferences the instrument without a null check; it
        /// is true when there is no maturity date but a call or put date is present.
        /// </summary>
        public static bool IsPerpetualBond(this IFintool fintool)
        {
            // A maturity string that is empty or only whitespace counts as no maturity date.
            var hasMat = !string.IsNullOrWhiteSpace(fintool.MtyDate);
            var isCallPut = fintool.CstCallDate != null || fintool.CstPutDate != null;

            return !hasMat && isCallPut;
        }

        /// <summary>
        /// Fixed-rate groups, or any bond that IsPerpetualBond reports as true.
        /// </summary>
        public static bool CanShowOfferData(this IFintool fintool)
        {
            var finType = (FinTypeGroup?)fintool?.FinTypeGroupID;

            // Because || short-circuits, IsPerpetualBond runs only when the group is not one of
            // these six.
            return finType == FinTypeGroup.FixedRateGovernmentBond
                   || finType == FinTypeGroup.FixedRateImportBond
                   || finType == FinTypeGroup.FixedRateMetallicBond
                   || finType == FinTypeGroup.MunicipalBond
                   || finType == FinTypeGroup.FixedRateRegionalBond
                   || finType == FinTypeGroup.FixedRateCorporateBond
                   || fintool.IsPerpetualBond();
        }

        /// <summary>
        /// Same groups as IsFRN.
        /// </summary>
        public static bool CanShowRateClcData(this IFintool fintool)
        {
            var finType = (FinTypeGroup?)fintool?.FinTypeGroupID;

            // This list repeats IsFRN's groups instead of calling IsFRN, so a change to one needs
            // the same change in the other.
            return finType == FinTypeGroup.FRNImportBond
                   || finType == FinTypeGroup.FRNGovernmentBond
                   || finType == FinTypeGroup.FRNMetallicBond
                   || finType == FinTypeGroup.FRNRegionalBond
                   || finType == FinTypeGroup.FRNCorporateBond;
        }
    }
}
