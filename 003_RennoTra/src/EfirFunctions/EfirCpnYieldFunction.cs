/*
 * Excel worksheet function returning an instrument's coupon yield. A custom instrument found for
 * the calling context takes precedence. Otherwise the calculation date is parsed and the
 * coupon-yield provider is asked, and a missing result is turned into an Excel error with a
 * message.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Common;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using RennoTra.ElrolorFunctions;

namespace RennoTra.EfirFunctions
{
    internal class EfirCpnYieldFunction : BaseFunction
    {
        private readonly ICouponYieldProvider _couponYieldProvider;

        public EfirCpnYieldFunction(FunctionRequirements requirements, ICouponYieldProvider couponYieldProvider)
            : base(requirements)
        {
            _couponYieldProvider = couponYieldProvider;
        }
        
        [ExcelFunction(
            Description = "Купонная доходность инструмента",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false,
            IsThreadSafe = true)]
        public object EfirCpnYield(
            [ExcelArgument(
                Name = "ID", 
                Description = "Идентификатор инструмента")]
                string id,
            [ExcelArgument(
                Name = "Calculation Date", 
                Description = "Дата, на которую вычисляется рыночный риск")]
                object calculationDate,
            [ExcelArgument(
                Name = "Edition", 
                Description = "(необязательный) Положение ЦБ: '387-П' или '511-П'")]
                [DefaultValue(null)] object edition)
        {
            var info = MethodBase.GetCurrentMethod();
            
            // An omitted ID yields an empty cell with a warning, before any argument preparation
            // runs.
            if (id.IsMissing())
            {
                GenericWarning(info, "Аргумент ID не указан");
                return "";
            }

            var context = PrepareCall(info, id, calculationDate, edition);
            // Preparation errors are returned as the prepared Excel error value itself, not
            // through ErrorReport.
            if (context.HasError)
                return context.Error;

            // Custom instruments are looked up with the calling context and answer even without a
            // valid calculation date, because the date is parsed only afterwards.
            var customInstrument = Providers.CustomInstrumentsProvider.GetCustomInstrument(id, context.Caller);

            if (customInstrument != null)
            {
                return customInstrument.GetCouponYield();
            }

            if (!calculationDate.TryParse(out DateTime d))
            {
                return InvalidArgumentError(context, "Calculation Date", calculationDate);
            }
            // Edition falls back to null when omitted; the provider returns a nullable value that
            // stays empty when no yield is known.
            var result = _couponYieldProvider.GetCouponYield(id, d, edition.Parse(default(string)));
            
            if (!result.HasValue)
            {
                return GenericError(context, $"Не удалось получить купонную доходность инструмента {id}");
            }

            return result.Value;
        }


    }
}
