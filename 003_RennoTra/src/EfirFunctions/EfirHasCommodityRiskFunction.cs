/*
 * Exposes an Excel worksheet function that reports whether an instrument carries commodity risk. A
 * call passes through PrepareCall and a missing-identifier check, then through a lookup of custom
 * instruments by identifier and calling cell, and only when none matches does it reach the
 * injected risk provider with the risk type "commodity". An omitted calculation date falls back to
 * today. An enum answer from the provider is turned into its integer value before it goes back to
 * the sheet.
 */
using System;
using System.Reflection;
using Common;
using RennoTra.Helpers;
using RennoTra.Providers;
using ExcelDna.Integration;
using BridaZo.Common.RateForRiskGroup;

namespace RennoTra.EfirFunctions
{
    // ReSharper disable once UnusedType.Global
    /// <summary>
    /// Excel-функция "EfirHasCommodityRisk" - возвращает признак наличия у инструмента товарного риска.
    /// </summary>
    internal class EfirHasCommodityRiskFunction : BaseFunction
    {
        /// <summary>
        /// Source of the risk-availability answer for instruments that are not custom; it is set
        /// once in the constructor.
        /// </summary>
        private readonly IRiskProvider _riskProvider;

        public EfirHasCommodityRiskFunction(FunctionRequirements requirements, IRiskProvider riskProvider)
            : base(requirements)
        {
            _riskProvider = riskProvider;
        }

        /// <summary>
        /// Основной метод, вызываемый из Excel при выполнении функции. Параметры и возвращаемое значение используются в Excel-формуле 
        /// </summary>
        /// <param name="isin">Isin или RegCode инструмента</param>
        /// <param name="calculationDate">Дата, на которую вычисляется рыночный риск</param>
        /// <param name="edition">Положение ЦБ: '387-П' или '511-П'</param>
        [ExcelFunction(
            Description = "Имеет ли инструмент товарный риск",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false,
            IsThreadSafe = true)]
        // ReSharper disable once UnusedMember.Global
        public object EfirHasCommodityRisk(
            [ExcelArgument(Name = "Isin", Description = "ISIN или RegCode инструмента")] string isin,
            [ExcelArgument(Name = "Calculation Date", Description = "Дата, на которую вычисляется рыночный риск")] object calculationDate,
            [ExcelArgument(Name = "Edition", Description = "(необязательный) Положение ЦБ: '387-П' или '511-П'")] object edition)
        {
            var method = MethodBase.GetCurrentMethod();
            // All three raw arguments go to PrepareCall; when it reports an error, that error is
            // returned to Excel unchanged and nothing else runs.
            CallInfo callInfo = PrepareCall(method, isin, calculationDate, edition);
            if (callInfo.HasError)
            {
                return callInfo.Error;
            }

            // A missing identifier produces a warning and returns the enum value
            // PercentRiskType.None itself, without the integer conversion applied at the end.
            if (BaseParamsParser.IsMissing(isin))
            {
                GenericWarning(callInfo, "Аргумент Isin не указан");
                return PercentRiskType.None;
            }

            // The edition is parsed up front but is used only in the provider request; custom
            // instruments ignore it.
            string reqEdition = BaseParamsParser.Parse<string>(edition);

            // A custom instrument answers for itself, so the date argument is not validated on
            // this path.
            var customInstrument = CustomInstrumentsProvider.GetCustomInstrument(isin, callInfo.Caller);
            if (customInstrument != null)
            {
                return customInstrument.EfirHasCommodityRisk();
            }
            
            // A date counts as invalid only when it is present and fails to parse; an omitted date
            // also fails TryParse but passes this check.
            if (!BaseParamsParser.TryParse(calculationDate, out DateTime reqCalculationDate) && !BaseParamsParser.IsMissing(calculationDate))
            {
                return InvalidArgumentError(callInfo, "Calculation Date", calculationDate);
            }

            // Covers the omitted case, where TryParse left reqCalculationDate at its default
            // value.
            if (BaseParamsParser.IsMissing(calculationDate))
            {
                reqCalculationDate = DateTime.Today.ToUnspecified();
            }

            // ReturnCall wraps the provider call for this callInfo; the lambda captures the
            // identifier, date and edition prepared above.
            var output = ReturnCall(callInfo, 
                () => _riskProvider.GetRiskAvailability(callInfo, isin, reqCalculationDate, "commodity", reqEdition));

            // ExcelError values pass through untouched. A PercentRiskType becomes its underlying
            // integer, so an enum member whose value is 1 reaches the cell as 1. Anything else is
            // returned as is.
            switch (output)
            {
                case ExcelError _: return output;
                case PercentRiskType r: return Convert.ToInt32(r);
                default: return output;
            }
        }
    }
}
