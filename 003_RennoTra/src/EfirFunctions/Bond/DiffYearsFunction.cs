/*
 * Excel function that gives the time between two dates in basis years under a chosen day-count
 * basis. It checks and parses its arguments into a DiffYearsRequest and passes them to
 * DiffYearsCalculator.
 */
using Common;
using RennoTra.Providers;
using System;

namespace RennoTra.EfirFunctions.Bond
{
    class DiffYearsFunction : BaseFunction
    {
        public DiffYearsFunction(FunctionRequirements requirements) : base(requirements)
        {
        }

        [ExcelDna.Integration.ExcelFunction(
            Description = "Рассчитывает срок до погашения в базисных годах",
            Category = "EFIR Functions",
            IsVolatile = false)]
        public object DiffYears(
            [RennoTraArgument(Name = "Date First",
                Description = "Начальная дата",
                Type = typeof(DateTime))]
                object dateFirst,
            [RennoTraArgument(Name = "Date Last",
                Description = "Конечная дата",
                Type = typeof(DateTime))]
                object dateLast,
            [RennoTraArgument(Name = "Basis",
                Description = "Базис",
                Acceptable = new object[] { "30/360", "30E/360", "30/360 German", "act/act", "act/360", "act/366", "act/365", "act/365L", "act/act ISDA", "NL/365" })]
                object basis,
            [RennoTraArgument(Name = "Coupon Period",
                Description = "Купонный период",
                Type = typeof(Int32?),
                Default = null)]
                object couponPeriod)
        {
            // The values are passed in the declared parameter order next to this method's
            // metadata, so the parameter list and this array must change together.
            var prepared = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(), [dateFirst, dateLast, basis, couponPeriod]);

            if (prepared.HasError)
                return prepared.Error;

            if (!BaseParamsParser.TryCreateRequest(prepared, out DiffYearsRequest request))
                return ErrorReport(request);

            // Both the calculator's result and any failure are handed back through ReturnCall.
            return ReturnCall(prepared, request, () => DiffYearsCalculator.GetDiffYears(request.DateFirst, request.DateLast, request.Basis, request.CouponPeriod));
        }

        class DiffYearsRequest : global::Common.ExcelInvokeParams
        {
            public DateTime DateFirst { get; set; }

            public DateTime DateLast { get; set; }

            public String Basis { get; set; }

            /// <summary>
            /// Stays null when the optional Coupon Period argument is left out.
            /// </summary>
            public int? CouponPeriod { get; set; }
        }
    }
}
