/*
 * Exposes an Excel worksheet function that reports whether an instrument carries fondовый (equity)
 * risk. The call follows the same order as the other risk-flag functions: PrepareCall, a
 * missing-identifier check, a custom instrument lookup by identifier and calling cell, date
 * validation, and finally the risk provider queried with the type "fond". There is no edition
 * argument, and the provider receives an empty string in its place.
 */
using System;
using System.Reflection;
using Common;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using BridaZo.Common.RateForRiskGroup;

namespace RennoTra.EfirFunctions
{
    // ReSharper disable once UnusedType.Global
    /// <summary>
    /// Excel-функция "EfirHasFondRiskFunction" - возвращает признак наличия у инструмента фондового риска.
    /// </summary>
    internal class EfirHasFondRiskFunction : BaseFunction
    {
        /// <summary>
        /// Provider queried for non-custom instruments; it is assigned only in the constructor.
        /// </summary>
        private readonly IRiskProvider _riskProvider;

        public EfirHasFondRiskFunction(FunctionRequirements requirements, IRiskProvider riskProvider)
            : base(requirements)
        {
            _riskProvider = riskProvider;
        }

        /// <summary>
        /// Основной метод, вызываемый из Excel при выполнении функции. Параметры и возвращаемое значение используются в Excel-формуле 
        /// </summary>
        /// <param name="isin">ISIN или RegCode инструмента</param>
        /// <param name="calculationDate">Дата, на которую вычисляется рыночный риск</param>
        [ExcelFunction(
            Description = "Имеет ли инструмент фондовый риск",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false,
            IsThreadSafe = true)]
        // ReSharper disable once UnusedMember.Global
        public object EfirHasFondRisk(
            [ExcelArgument(Name = "Isin", Description = "ISIN или RegCode инструмента")] string isin,
            [ExcelArgument(Name = "Calculation Date", Description = "Дата, на которую вычисляется рыночный риск")]
            object calculationDate)
        {
            var method = MethodBase.GetCurrentMethod();
            // PrepareCall gets both raw arguments; any error it finds is returned directly to the
            // cell.
            CallInfo callInfo = PrepareCall(method, isin, calculationDate);
            if (callInfo.HasError)
            {
                return callInfo.Error;
            }

            // A missing identifier only warns and returns PercentRiskType.None without converting
            // it to an integer.
            if (BaseParamsParser.IsMissing(isin))
            {
                GenericWarning(callInfo, "Аргумент Isin не указан");
                return PercentRiskType.None;
            }

            // Custom instruments return early, before the date is checked.
            var customInstrument = CustomInstrumentsProvider.GetCustomInstrument(isin, callInfo.Caller);
            if (customInstrument != null)
            {
                return customInstrument.EfirHasFondRisk();
            }

            // Rejects only a date that was supplied but cannot be parsed; an absent date is
            // handled by the next block.
            if (!BaseParamsParser.TryParse(calculationDate, out DateTime reqCalculationDate) && !BaseParamsParser.IsMissing(calculationDate))
            {
                return InvalidArgumentError(callInfo, "Calculation Date", calculationDate);
            }

            // Missing date means today's date is used.
            if (BaseParamsParser.IsMissing(calculationDate))
            {
                reqCalculationDate = DateTime.Today.ToUnspecified();
            }
            
            // An empty edition string is passed because this function takes no edition argument.
            var output = ReturnCall(callInfo, 
                () => _riskProvider.GetRiskAvailability(callInfo, isin, reqCalculationDate, "fond", ""));
            
            // A PercentRiskType answer is turned into its integer value; errors and other results
            // are returned unchanged through the default branch.
            switch (output)
            {
                case PercentRiskType r: return Convert.ToInt32(r);
                default: return output;
            }
        }
    }
}
