/*
 * Turns raw FintoolDto fields into yes/no flags by exact comparison with numeric codes, the
 * perpetual group name and Russian coupon-type strings.
 */
using BridaZo.BondCalculator.Consts;
using BridaZo.BondCalculator.Models;

namespace BridaZo.BondCalculator.Extensions
{
    static partial class FintoolExtensions
    {
        public static bool AccruedIntCalcTypeIsRate(this FintoolDto fintool)
        {
            // A null AccruedIntCalcType is not equal to 1, so missing data reads as false;
            // HaveOffer behaves the same way.
            return fintool.AccruedIntCalcType == 1;
        }

        public static bool IsDiscounted(this FintoolDto fintool)
        {
            return fintool.CouponType == "Дисконт";
        }

        public static bool IsPerpetualBond(this FintoolDto fintool)
        {
            return fintool.MaturityGroup == MaturityGroup.Perpetual;
        }

        public static bool IsFixedRate(this FintoolDto fintool)
        {
            // Matching is exact and case-sensitive, so any other spelling or a null CouponType
            // gives false.
            return fintool.CouponType == "Постоянный" || fintool.CouponType == "Фиксированный";
        }

        public static bool HasOffer(this FintoolDto fintool)
        {
            return fintool.HaveOffer == 1;
        }
    }
}
