/*
 * Extension methods that post-process bond timetable rows: coupons, calls, maturities, conversions
 * and defaults. WithRequestedCodesForConversions expands requested codes into tagged rows, pulling
 * in rows of instruments that convert into the requested one. FillUnknownCoupons fills missing
 * coupon values from an earlier known coupon. ZeroAfterRedemption drops coupons after a redemption
 * or default. FilterByDateField and FilterByCalcDate trim rows by date windows and call rules.
 * FillUnknownCoupons and UpdateEvents assign row fields in place, so the order in which callers
 * chain these methods changes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Efir.DataHub.Models.Models.Bond;

using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers.Calendars;

using BridaZo.Common;


namespace RennoTra.Providers
{
    static class TimeTableExtensions
    {
        #region Conversions

        /// <summary>
        /// For each distinct requested code, returns the rows of its fintool plus the rows of every
        /// fintool with a conversion into it. Each returned row is tagged with the request's Id and
        /// Type. Example: bond 5 has a conversion row with Convert2FinToolID "B", and "B" resolves
        /// to fintool 9. Requesting 9 yields the rows of 5 and 9. Requesting 5 yields only the rows
        /// of 5.
        /// </summary>
        public static IEnumerable<TimeTableFieldsEx>? WithRequestedCodesForConversions(
                  this IEnumerable<TimeTableFieldsEx>? dataNullable
                , (IDictionary<TypedId, SelectFintoolCacheFieldsEx?> Cache, IDictionary<TypedId, FindResult> Result) findResult
                , IEnumerable<TypedId> requestedCodes)
        {
            // With no requested codes the input comes back untouched, possibly null, and no rows
            // are tagged.
            if (requestedCodes.HasNothing())
            {
                return dataNullable;
            }

            // Null data is treated as empty, so each requested code still yields a placeholder
            // row.
            var data = dataNullable ?? Enumerable.Empty<TimeTableFieldsEx>();

            // Resolves the string codes in Convert2FinToolID through the cache, ignoring the code
            // type.
            var untyped = findResult.Cache.Untyped();
            // Conversion targets that cannot be resolved all land under key 0 of the lookup.
            var convertedFintoolids = data
                .Where(row => row.IsConversion())
                .GroupBy(
                    row => row.Convert2FinToolID
                    , (key, rows) => NewKeyValuePair(key, rows))
                .ToLookup(kv => GetFintoolId(kv.Item1), kv => kv.Item2);

            // Every row must have a FinToolID, because .Value on a null throws.
            var byFintoolId = data.ToLookup(row => row.FinToolID!.Value);

            // Distinct keeps a repeated requested code from producing duplicate rows.
            return requestedCodes.Distinct()
                .SelectMany<TypedId, TimeTableFieldsEx>(requestedCode => requestedCodeRows(requestedCode));

            IEnumerable<TimeTableFieldsEx> requestedCodeRows(TypedId requestedCode)
            {
                // A code absent from the cache gets a row with not-found error text. A code
                // present with a null entry gets an empty row with no error.
                if (!findResult.Cache.TryGetValue(requestedCode, out var requestedCodeRow))
                {
                    return requestedCode.NewItem<TimeTableFieldsEx>(errorDesc: FindResult.NotFound.GetErrorText(CacheType.Fintool), obj: null);
                }
                else if (requestedCodeRow == null)
                {
                    //не нашли код - одно пустое значение
                    return requestedCode.NewItem<TimeTableFieldsEx>(errorDesc: null, obj: null);
                }

                // Indexing a lookup with a missing key yields an empty sequence, so a fintool with
                // no conversions contributes only its own id.
                var rows = convertedFintoolids[requestedCodeRow.fintoolid!.Value].SelectMany(f => f)               // включенные в конвертацию
                    .Concat(new[] { requestedCodeRow.fintoolid!.Value })                                            // плюс сама бумага
                    .Distinct()
                    .SelectMany(fintoolid => byFintoolId[fintoolid])
                    .Select(row => row.With(clone => {
                            clone.RequestedCode = requestedCode.Id;
                            clone.RequestedType = requestedCode.Type;
                    }));

                // A resolved fintool with no timetable rows still yields one empty placeholder
                // row.
                return rows.HasAny() ? rows : requestedCode.NewItem<TimeTableFieldsEx>(errorDesc: null, obj: null);
            }

            // Returns 0 when the code is not cached, its entry is null, or it has no fintoolid.
            long GetFintoolId(string key)
            {
                return untyped.TryGetValue(new TypedId(key), out var row)
                        && row != null
                        && row.fintoolid != null
                    ? row.fintoolid!.Value
                    : 0;
            }

            (string, IEnumerable<long>) NewKeyValuePair(string key, IEnumerable<TimeTableFieldsEx> rows)
            {
                // Adds the conversion target's own fintoolid when it resolves, so the target's
                // rows are included too.
                var lst = untyped.TryGetValue(new TypedId(key), out var row)
                            && row != null && row.fintoolid.HasValue
                        ? new[] { row.fintoolid!.Value }
                        : Enumerable.Empty<long>();

                return (key
                      , rows.Select(row => row.FinToolID!.Value)
                            .Concat(lst));
            }
        }

        #endregion

        /// <summary>
        /// For each fintool, picks as template the last row in list order that is a coupon with a
        /// known value. In Rate mode that means a CouponRate or a Pay1Bond; otherwise only a
        /// Pay1Bond counts. Later coupons lacking Value receive the template's CouponRate into
        /// Value in Rate mode, or its Pay1Bond otherwise. Example: the Jan coupon has rate 7 and
        /// the Jul coupon has none, so Jul gets Value 7.
        /// </summary>
        public static IList<TimeTableFieldsEx> FillUnknownCoupons(this IList<TimeTableFieldsEx> list, UnknownCouponAction action)
        {
            if (action == UnknownCouponAction.None)
            {
                return list;
            }

            // Keys are the distinct non-null FinToolIDs. A fintool with no qualifying coupon maps
            // to null.
            var dict = list
                .Distinct(v => v.FinToolID)
                .NoNulls()
                .ToDictionary(
                    id => id
                  , id => list
                        .Where(v => v.FinToolID == id
                                && v.IsCoupon()
                                && ((action == UnknownCouponAction.Rate && v.CouponRate.HasValue)
                                        || v.Pay1Bond.HasValue))
                        .LastOrDefault());

            list.ForEach(v => {
                // Coupons are skipped whenever Value is set, even in Pay1Bond mode.
                if (!v.IsCoupon() || v.Value.HasValue)
                {
                    return;
                }

                var ptp = dict[v.FinToolID];
                // Only coupons strictly after the template's EventDate are filled. Earlier gaps
                // stay empty.
                if (ptp != null
                        && v.EventDate > ptp.EventDate)
                {
                    if (action == UnknownCouponAction.Rate)
                    {
                        v.Value = ptp.CouponRate;
                    }
                    else
                    {
                        v.Pay1Bond = ptp.Pay1Bond;
                    }
                }
            });

            return list;
        }

        /// <summary>
        /// Drops rows without a FinToolID and sorts by fintool, event date and pay date. For
        /// fintools with an early-redemption call or a standard default, removes coupons dated
        /// after the redemption found by FindRedemption.
        /// </summary>
        public static IList<TimeTableFieldsEx> ZeroAfterRedemption(this IList<TimeTableFieldsEx> data, bool isZeroAfterRedemption)
        {
            if (!isZeroAfterRedemption)
            {
                return data;
            }

            var ordered = data.Where(er => er.FinToolID != null)
                .OrderBy(er => er.FinToolID)
                .ThenBy(er => er.EventDate)
                .ThenBy(er => er.PayDate)
                .ToArray();

            // The cutoff is the EventDate of the first full maturity or standard default, not the
            // call's own date. Fintools where that date is missing keep all coupons.
            Dictionary<long, DateTime?> earlyRedemptions =
                    ordered.Where(v => v.IsEarlyRedemption() || v.IsStandardDefault())
                   .GroupBy(f => f.FinToolID!.Value, (fintoolId, values) => (fintoolId, FindRedemption(fintoolId, ordered)?.EventDate))
                   .NoNulls(v => v.Item2)
                   .ToDictionary(v => v.fintoolId, v => v.Item2);

            // The comparison is false when a coupon's EventDate is null, so such coupons are
            // removed for fintools that have a cutoff.
            return ordered.Where(
                v => !v.IsCoupon()
                    || (!earlyRedemptions.TryGetValue(v.FinToolID!.Value, out var date) || v.EventDate <= date)
                )
                .ToList();
        }

        /// <summary>
        /// PayDate mode compares PayDate against a window widened by 10 working days before the
        /// start and 14 after the end. PayOrFixDate mode keeps rows whose FixDate is in the
        /// original range or whose EventDate is in the range extended by 1 working day. Any other
        /// mode checks EventDate against the original range.
        /// </summary>
        public static IEnumerable<TimeTableFields> FilterByDateField(this IEnumerable<TimeTableFields> data
                , TimeTableDateField dateField, DateTime? startDate, DateTime? endDate, WorkingDays workingDays)
        {
            var (correctedStart, correctedEnd) = GetRange();

            return dateField switch
            {
                TimeTableDateField.PayDate => data.Where(row => (correctedStart == null || row.PayDate >= correctedStart) && (correctedEnd == null || row.PayDate <= correctedEnd))
              , TimeTableDateField.PayOrFixDate => data.Where(v => IsFitRange(v.FixDate, startDate, endDate) || IsFitRange(v.EventDate, correctedStart, correctedEnd))
              , _ => data.Where(v => IsFitRange(v.EventDate, startDate, endDate))
            };


            (DateTime? Start, DateTime? End) GetRange()
            {
                return dateField switch
                {
                    TimeTableDateField.PayDate => (AddWorkingDays(startDate, -10), AddWorkingDays(endDate, 14))
                  , TimeTableDateField.PayOrFixDate => (startDate, AddWorkingDays(endDate, 1))
                  , _ => (startDate, endDate)
                };
            }

            DateTime? AddWorkingDays(DateTime? date, int days)
            {
                // A null bound stays null and means the range is open on that side.
                return date == null ? (DateTime?)null : workingDays.AddDays(date.Value, days);
            }
        }

        public static bool HasConversions(this IEnumerable<TimeTableFields> rows)
        {
            return rows.Any(row => row.IsConversion());
        }

        /// <summary>
        /// Without a calcDate the rows are only copied to a list. Otherwise coupon values fixed
        /// after calcDate are cleared, and call rows are kept only if FilterCALL accepts them.
        /// </summary>
        public static IList<TimeTableFieldsEx> FilterByCalcDate(this IEnumerable<TimeTableFieldsEx> data
                          , DateTime? calcDate, WorkingDays workingDays)
        {
            if (!calcDate.HasValue)
            {
                return data.ToList();
            }

            return UpdateEvents(data, calcDate)
                .Where(row => !row.IsCall() || row.FilterCALL(calcDate, workingDays))
                .ToList();
        }

        static IEnumerable<TimeTableFieldsEx> UpdateEvents(this IEnumerable<TimeTableFieldsEx> data, DateTime? calcDate)
        {
            return data.ForEach(row => {
                // The comparison is false when RateDate is null, so coupons without a rate date
                // keep their values.
                if (row.IsCoupon() && row.RateDate > calcDate)
                {
                    row.Pay1Bond = null;
                    row.Value = null;
                }
            });
        }

        static readonly string[] _typeOps1 = new[] { "A", "O", "N", "V" };
        static readonly string[] _typeOps2 = new[] { "C", "L", "M" };

        static bool FilterCALL(this TimeTableFieldsEx row, DateTime? calcDate, WorkingDays workingDays)
        {
            return row.IsCall() && (row.TypeOp1Filter(calcDate, workingDays) || row.TypeOp2Filter(calcDate));
        }

        /// <summary>
        /// Accepts calls with an operation code in _typeOps1 whose RateDate is absent or before
        /// calcDate. Their EventDate must also be absent or later than calcDate's next working day,
        /// that is, calcDate falls before the working day preceding the event.
        /// </summary>
        static bool TypeOp1Filter(this TimeTableFields row, DateTime? calcDate, WorkingDays workingDays)
        {
            return _typeOps1.Contains(row.TypeOperation) //TypeOperation in ('A','O','N','V')
                        && (!row.RateDate.HasValue || calcDate > row.RateDate)
                        && (
                                // TimeTable.EventDate is null
                                !row.EventDate.HasValue
                                    // TimeTable.CalcDate < workingDays.GetPrevious(TimeTable.EventDate))
                                || calcDate < workingDays.GetPrevious(row.EventDate.Value)
                            );
        }

        /// <summary>
        /// A null RateDate or a null calcDate makes this false.
        /// </summary>
        static bool TypeOp2Filter(this TimeTableFields row, DateTime? calcDate)
        {
            return _typeOps2.Contains(row.TypeOperation) //TypeOperation in ('C','L','M')
                            // TimeTable.CalcDate <= RateDate
                            && (calcDate <= row.RateDate);
        }

        /// <summary>
        /// Operation code "O" is in _typeOps1 but still counts as early redemption here.
        /// </summary>
        static bool IsEarlyRedemption(this TimeTableFields row)
        {
            return row.IsCall() && row.TypeOperation != "A" && row.TypeOperation != "V" && row.TypeOperation != "N";
        }

        static bool IsFullRedemption(this TimeTableFields row)
        {
            return row.EventType == EventType.Maturity && (row.TypeOperation == "OM" || row.TypeOperation == "CM");
        }

        static bool IsConversion(this TimeTableFields row) => row.EventType == EventType.Conversion;
        static bool IsCoupon(this TimeTableFields row) => row.EventType == EventType.Coupon;

        /// <summary>
        /// Two nulls compare equal, so an "S" default with no DefaultDate and no EventDate matches.
        /// </summary>
        static bool IsStandardDefault(this TimeTableFields row)
        {
            // EventDate is null==DefaultDate is Null
            return row.DefaultType == "S" && row.DefaultDate == row.EventDate;
        }

        /// <summary>
        /// Returns the first match in enumeration order, or null when none matches.
        /// </summary>
        internal static TimeTableFields FindRedemption(long fintoolid, IEnumerable<TimeTableFields> values)
        {
            return values.FirstOrDefault(er => er.FinToolID == fintoolid && (er.IsFullRedemption() || er.IsStandardDefault()));
        }

        static bool IsCall(this TimeTableFields row) => row.EventType == EventType.Call;

        /// <summary>
        /// A null date always fits, and a null bound leaves that side unbounded. Example: Mar 5
        /// fits Mar 1 to Mar 31 and also fits Mar 1 with no end.
        /// </summary>
        internal static bool IsFitRange(DateTime? date, DateTime? dtStart, DateTime? dtEnd)
        {
            if (date.HasValue && (dtStart == null || date >= dtStart) && (dtEnd == null || date <= dtEnd))
            {
                return true;
            }

            return !date.HasValue;
        }

    }
}
