/*
 * Exposes an Excel worksheet function that returns one risk-group parameter of an instrument for a
 * calculation date. The arguments go first through PrepareCall, and any error it reports is
 * returned at once. An empty identifier gives a warning and an empty cell. Otherwise the arguments
 * become a typed request, and a custom instrument registered for the caller answers directly. All
 * other calls ask the risk-group provider asynchronously for that single parameter.
 * ConvertParamValue then turns the raw string into a number or date when the caller asked for one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Common;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    class EfirRiskGroupParamFunction : BaseFunction
    {
        /// <summary>
        /// Source of parameter values for the asynchronous branch; it is assigned only in the
        /// constructor.
        /// </summary>
        private readonly IRiskGroupParamsProvider _riskGroupParamProvider;

        public EfirRiskGroupParamFunction(FunctionRequirements requirements,
            IRiskGroupParamsProvider riskGroupParamProvider) : base(requirements)
        {
            _riskGroupParamProvider = riskGroupParamProvider;
        }

        [ExcelFunction(Description = "Значение одного из фундаментальных параметров инструмента, используемых при расчете группы риска", Category = "EFIR Functions", IsVolatile = false, IsMacroType = false, IsThreadSafe = true)]
        public object EfirRiskGroupParam(
            [ExcelArgument(Name = "Isin",
                 Description = "ISIN или RegCode инструмента")]
            string isin,
            [ExcelArgument(Name = "Calculation Date",
                 Description = "Дата, на которую вычисляется рыночный риск")]
            object calculationDate,
            [ExcelArgument(Name = "Param Name",
                 Description = "Название параметра")]
            string paramName,
            [ExcelArgument(Name = "Offer Enable",
                 Description = "(необязательный) Учитывать ли оферту при расчете")]
            [DefaultValue(false)]
            object offerEnable,
            [ExcelArgument(Name = "Convert To",
                 Description = "(необязательный) 'Number','Date' или 'String' (по умолчанию).")]
            [DefaultValue("String")]
            [AcceptableValues("Number", "Date", "String")]
#pragma warning disable 219
            object convertToType,
#pragma warning restore 219
            [ExcelArgument(Name = "Use Frozen Dates",
                Description = "(необязательный) Учитывать ли даты заморозки (Да - по умолчанию)")]
            [DefaultValue(true)]
            object useFrozenDates,
            [ExcelArgument(Name = "Edition",
                 Description = "(необязательный) Положение ЦБ: '387-П', '511-П', '4969-У'")]
            [DefaultValue(null)]
            [AcceptableValues("387-П", "4969-У", "511-П")]
            object edition
            )
        {
            // The reflected current method is passed along with every argument, in the same order
            // as the method's parameters.
            CallInfo prepared = PrepareCall(MethodBase.GetCurrentMethod(), isin, calculationDate, paramName, offerEnable,
                convertToType, useFrozenDates, edition);
            if (prepared.HasError)
            {
                return prepared.Error;
            }

            // An empty identifier is not treated as an error: a warning is recorded and the cell
            // gets an empty string, so no request is built.
            if (isin.IsNone())
            {
                InvalidInstrumentIdErrorAsWarning(prepared, isin, "Isin");
                return "";
            }

            // On failure the partly filled request is handed to ErrorReport, which produces the
            // value returned to the cell.
            if (!BaseParamsParser.TryCreateRequest(prepared, out EfirRiskGroupParamRequest request))
            {
                return ErrorReport(request);
            }

            // A custom instrument for this caller bypasses the provider, and it receives paramName
            // exactly as typed.
            CustomInstrument customInstrument = CustomInstrumentsProvider.GetCustomInstrument(isin, prepared.Caller);
            if (customInstrument != null)
            {
                return customInstrument.GetInstrumentParam(paramName);
            }

            // The lambda's return value, whether an error from GenericError or the converted
            // value, becomes the cell result through ReturnCallAsync.
            return ReturnCallAsync(prepared, async () =>
            {
                // The provider is asked for exactly one identifier and one parameter name, sent
                // upper-cased with the invariant culture. Only Item1 of the returned tuple is
                // read.
                IEnumerable<RiskGroupParamValueEx> riskParamValuesEx =
                    (await _riskGroupParamProvider.GetRiskParamsAsync(new[] { new TypedId(request.Isin) },
                        request.CalculationDate, new[] { request.ParamName.ToUpperInvariant() }, request.UseFrozenDates,
                        request.Edition)).Item1;

                // An error on any returned record fails the whole call, and the message quotes the
                // first record that has one.
                if (riskParamValuesEx.Any(p => p.Error.Is()))
                {
                    return GenericError(prepared,
                        $"Ошибка при получении риск-параметров для инструмента {isin}: {riskParamValuesEx.First(v => v.Error.Is()).Error}");
                }

                // Records are matched against request.ParamName as the user wrote it, not the
                // upper-cased form sent to the provider.
                RiskGroupParamValueEx riskParam = riskParamValuesEx.FirstOrDefault(v => v.Name.EqualsInvariant(request.ParamName));
                if (riskParam == null)
                {
                    return GenericError(prepared, $"У инструмента {isin} нет параметра {request.ParamName}.");

                }
                if (riskParam.Error != null && riskParam.Name.IsNone())
                {
                    return GenericError(prepared,
                        $"Ошибка при получении параметра {request.ParamName} инструмента: {riskParam.Error}");
                }

                // A null value is turned into an empty string so the cell shows nothing instead of
                // a null.
                return ConvertParamValue(riskParam.Value, request.ConvertToType) ?? string.Empty;

            });
        }



        /// <summary>
        /// Converts only non-empty strings, and only when a target type is given. Anything else
        /// comes back unchanged, as do an unknown target and a string that fails to parse. The
        /// target name is compared upper-cased, so English and Russian spellings in any case are
        /// accepted.
        /// </summary>
        private static object ConvertParamValue(object val, string convertTo)
        {
            if (!(val is string strValue) || string.IsNullOrEmpty(strValue) || string.IsNullOrEmpty(convertTo))
            {
                return val;
            }

            switch (convertTo.ToUpperInvariant())
            {
                case "NUMBER":
                case "ЧИСЛО":
                    // A new culture object is created on every call, so changing its separators
                    // affects no other code. The first attempt reads comma decimals with space
                    // grouping, so "1 234,5" gives 1234.5.
                    CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("ru-ru");
                    cultureInfo.NumberFormat.NumberDecimalSeparator = ",";
                    cultureInfo.NumberFormat.NumberGroupSeparator = " ";
                    if (decimal.TryParse(strValue,
                        NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign |
                        NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, cultureInfo, out decimal decimalValue))
                    {
                        return decimalValue;
                    }
                    // The second attempt switches to dot decimals with comma grouping, so
                    // "1,234.5" also gives 1234.5.
                    cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
                    cultureInfo.NumberFormat.NumberGroupSeparator = ",";
                    if (decimal.TryParse(strValue,
                        NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign |
                        NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, cultureInfo, out decimalValue))
                    {
                        return decimalValue;
                    }

                    // If neither format parses, the original string is returned rather than an
                    // error.
                    return val;

                case "DATE":
                case "ДАТА":
                    // Dates are parsed with BaseParamsParser.TryParse; on failure the original
                    // string is kept.
                    if (!BaseParamsParser.TryParse(strValue, out DateTime dateTimeValue))
                    {
                        return val;
                    }

                    return dateTimeValue;

                default:
                    return val;
            }
        }

        /// <summary>
        /// Typed form of the worksheet arguments, filled from the prepared call by
        /// BaseParamsParser.TryCreateRequest.
        /// </summary>
        private class EfirRiskGroupParamRequest : ExcelInvokeParams
        {
            public string Isin { get; set; }
            public DateTime CalculationDate { get; set; }
            public string ParamName { get; set; }
            public bool OfferEnable { get; set; }
            public string ConvertToType { get; set; }
            public bool UseFrozenDates { get; set; }
            public string Edition { get; set; }
        }
    }
}
