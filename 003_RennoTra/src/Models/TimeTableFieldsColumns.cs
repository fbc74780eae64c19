/*
 * Decides whether a timetable column applies to a given instrument type. Three static sets built
 * with ToHashSetInvariant list hidden columns, share-only columns and bond-only columns, and
 * DbColumn is looked up in them on every call.
 */
namespace RennoTra.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using Efir.DataHub.Models;

    public class TimeTableFieldsColumns : BaseColumns
    {
        /// <summary>
        /// Columns that are rejected whatever the instrument type.
        /// </summary>
        private static readonly HashSet<string> _hiddenFields = new[]
        {
            "BeginConvDate",
            "BeginPeriod",
            "BegOrder",
            "Coefficient",
            "CouponPeriod",
            "CouponRate",
            "EndConvDate",
            "EndOrder",
            "EndPeriod",
            "MtyDate",
            "MtyPart",
            "OfferDate",
            "TypeEvent",
        }.ToHashSetInvariant();

        private static readonly HashSet<string> _sharesFields = new[]
        {
            "declared_pay_date_nominee",
            "dividend_currency",
            "ex_dividend_date",
            "Pay1Security",
            "ProtocolDate",
            "RecomendFixDate",
            "RecomendPay1Security",
            "RecomendPayDate",
            "RecomendPayDateNominee",
            "RecomendRateDate",
        }.ToHashSetInvariant();

        private static readonly HashSet<string> _bondsFields = new[]
        {
            "BuyBackPrice",
            "DefaultDate",
            "DefaultID",
            "DefaultType",
            "Pay1Bond",
            "Pay1Bond_frac",
            "RealPayDate",
        }.ToHashSetInvariant();

        /// <summary>
        /// Returns Bond when DbColumn is in the bond set, otherwise Share when it is in the share
        /// set, otherwise null for a column that belongs to neither; a name present in both sets
        /// would count as Bond.
        /// </summary>
        private FintoolType? FintoolType
        {
            get
            {
                var isBondField = _bondsFields.Contains(DbColumn);
                var isShareField = _sharesFields.Contains(DbColumn);

                return isBondField || isShareField
                    ? isBondField ? RennoTra.Models.FintoolType.Bond : RennoTra.Models.FintoolType.Share
                    : (FintoolType?)null;
            }
        }

        /// <summary>
        /// A column tagged with another type is rejected, an untagged column passes for any type,
        /// and a hidden column is always rejected. Example: "DefaultDate" gives false with Share
        /// and true with Bond.
        /// </summary>
        public bool IsCorrectField(FintoolType fintoolType)
        {
            if (this.FintoolType != fintoolType && this.FintoolType != null)
            {
                return false;
            }

            return !_hiddenFields.Contains(DbColumn);
        }
    }
}
