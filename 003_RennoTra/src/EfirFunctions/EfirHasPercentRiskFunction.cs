/*
 * Exposes an Excel worksheet function that reports whether an instrument carries percent risk, and
 * a static helper that preloads risk-flag cache entries. The worksheet function checks the
 * identifier before PrepareCall, then tries custom instruments, validates the date, and asks the
 * risk provider for type "percent" with the parsed edition. PutToCache takes one
 * MarketRiskDataFields row and stores three InstrumentHasRiskAsync results, for percent, commodity
 * and fond risk. The percent and commodity entries use the given edition and the fond entry uses
 * null. All three are keyed through CacheService.MakeKey for RiskApi.
 */
using System;
using System.Reflection;
using Common;
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using BridaZo.Common.RateForRiskGroup;

namespace RennoTra.EfirFunctions
{
    // ReSharper disable once UnusedType.Global
    /// <summary>
    /// Excel-функция "EfirHasPercentRiskFunction" - возвращает признак наличия у инструмента процентного риска.
    /// </summary>
    internal class EfirHasPercentRiskFunction : BaseFunction
    {
        /// <summary>
        /// Provider used when the identifier is not a custom instrument.
        /// </summary>
        private readonly IRiskProvider _riskProvider;

        public EfirHasPercentRiskFunction(FunctionRequirements requirements, IRiskProvider riskProvider)
            : base(requirements)
        {
            _riskProvider = riskProvider;
        }

        /// <summary>
        /// Основной метод, вызываемый из Excel при выполнении функции. Параметры и возвращаемое значение используются в Excel-формуле 
        /// </summary>
        /// <param name="isin">ISIN или RegCode инструмента</param>
        /// <param name="calculationDate">Дата, на которую вычисляется рыночный риск</param>
        /// <param name="edition">Положение ЦБ: '387-П' или '511-П'</param>
        [ExcelFunction(
            Description = "Имеет ли инструмент процентный риск",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false,
            IsThreadSafe = true)]
        // ReSharper disable once UnusedMember.Global
        public object EfirHasPercentRisk(
            [ExcelArgument(Name = "Isin", Description = "ISIN или RegCode инструмента")] string isin,
            [ExcelArgument(Name = "Calculation Date", Description = "Дата, на которую вычисляется рыночный риск")] object calculationDate,
            [ExcelArgument(Name = "Edition", Description = "(необязательный) Положение ЦБ: '387-П' или '511-П'")] object edition)
        {
            var method = MethodBase.GetCurrentMethod();
            // This check comes before PrepareCall, so a missing identifier returns 0 and warns
            // against the method rather than against a prepared call.
            if (BaseParamsParser.IsMissing(isin))
            {
                GenericWarning(method, "Аргумент Isin не указан");
                return 0;
            }
            
            // Any error found while preparing the three raw arguments is returned to the cell
            // unchanged.
            CallInfo callInfo = PrepareCall(method, isin, calculationDate, edition);
            if (callInfo.HasError)
            {
                return callInfo.Error;
            }

            // The parsed edition goes only to the provider request below.
            string reqEdition = BaseParamsParser.Parse<string>(edition);

            // A custom instrument supplies its own flag, and the date is then never validated.
            var customInstrument = CustomInstrumentsProvider.GetCustomInstrument(isin, callInfo.Caller);
            if (customInstrument != null)
            {
                return customInstrument.EfirHasPercentRisk();
            }
            
            // Only a date that is present but unparsable is an error; an omitted date falls
            // through to today below.
            if (!BaseParamsParser.TryParse(calculationDate, out DateTime reqCalculationDate) && !BaseParamsParser.IsMissing(calculationDate))
            {
                return InvalidArgumentError(callInfo, "Calculation Date", calculationDate);
            }

            if (BaseParamsParser.IsMissing(calculationDate))
            {
                reqCalculationDate = DateTime.Today.ToUnspecified();
            }
            
            // The risk type string "percent" selects which flag the provider returns.
            var output = ReturnCall(callInfo, 
                () => _riskProvider.GetRiskAvailability(callInfo, isin, reqCalculationDate, "percent", reqEdition));

            // A PercentRiskType result becomes its integer value; every other output, including
            // errors, is returned as is.
            switch (output)
            {
                case PercentRiskType r: return Convert.ToInt32(r);
                default: return output;
            }
        }
        
        /// <summary>
        /// Writes three results derived from one row, so the row's error text is repeated in each
        /// entry.
        /// </summary>
        internal static void PutToCache(IMemoryCache cache, string isin, DateTime date, string edition, MarketRiskDataFields row)
        {
            // ReSharper disable once VariableCanBeNotNullable
            void PutToCache(string riskType, string edtn, HasRiskResponse data)
            {
                // The key combines the RiskApi method name InstrumentHasRiskAsync with a request
                // holding the outer isin and date and the given risk type and edition, so each
                // risk type/edition pair gets its own entry.
                var key = CacheService.MakeKey<RiskApi>(
                    nameof(IRiskApi.InstrumentHasRiskAsync), new InstrumentHasRiskRequest { isin = isin, date = date, riskType = riskType, edition = edtn });
                cache.Add(key, new QueryResult<HasRiskResponse>(data));
            }

            // A null haspercentrisk is stored as 0.
            PutToCache("percent", edition, HasRiskResponse(row.haspercentrisk ?? 0, row.error));
            // The commodity flag is cast to int?, so a null value reaches HasRiskResponse and is
            // stored as 0.
            PutToCache("commodity", edition, HasRiskResponse((int?)row.hascommodityrisk, row.error));
            // The fond entry is keyed with a null edition, whatever edition the caller passed.
            PutToCache("fond", null, HasRiskResponse((int?)row.hasfondrisk, row.error));
        }

        /// <summary>
        /// Maps a null flag to 0, so every cached response carries a number. For example, a null
        /// hascommodityrisk gives HasRiskValue 0 together with the row's error.
        /// </summary>
        private static HasRiskResponse HasRiskResponse(int? hasRiskValue, string error)
            => new HasRiskResponse { HasRiskValue = hasRiskValue ?? 0, Error = error ,};
    }
}
