/*
 * Excel worksheet function that returns a capital-adequacy risk ratio for one instrument. The base
 * class parses and validates the arguments, and the instrument is checked against the fin-tool
 * cache. The remaining work runs inside ReturnCall: it loads the capital-adequacy data, then the
 * nominal currency, then the GuaranteedAmountPct risk parameter, and combines them in the data
 * object's GetRiskRatio. Both async providers are waited on synchronously, so the call blocks
 * until each one answers, and a failure at any step ends it with an Excel error and a message.
 */
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using Efir.DataHub.Models.Models.Risk;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using BridaZo.Common.CapitalAdequacy;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common;

namespace RennoTra.EfirFunctions
{
    internal class CapitalAdequacyRiskRatioFunction : BaseFunction
    {
        /// <summary>
        /// Supplies the capital-adequacy data object whose GetRiskRatio produces the final value.
        /// </summary>
        private readonly ICapitalAdequacyParamProvider _provider;
        private readonly INominalCurrencyProvider _nominalCurrencyProvider;
        private readonly IFinToolCache _finToolCache;
        private readonly IRiskGroupParamsProvider _riskGroupParamsProvider;

        public CapitalAdequacyRiskRatioFunction(
            FunctionRequirements requirements,
            ICapitalAdequacyParamProvider provider,
            INominalCurrencyProvider nominalCurrencyProvider,
            IFinToolCache finToolCache,
            IRiskGroupParamsProvider riskGroupParamsProvider)
            : base(requirements)
        {
            _provider = provider;
            _nominalCurrencyProvider = nominalCurrencyProvider;
            _finToolCache = finToolCache;
            _riskGroupParamsProvider = riskGroupParamsProvider;
        }

        [ExcelFunction(
            Description = "Коэффициент риска по 199-И",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false,
            IsThreadSafe = true)]
        public object CapitalAdequacyRiskRatio(
            [RennoTraArgument(
                    Name = "Isin",
                    Description = "ISIN инструмента")]
            string isin,
            [RennoTraArgument(Type = typeof(DateTime),
                    Name = "Calculation Date",
                    Description = "Дата, на которую вычисляется рыночный риск")]
            object calculationDate,
            [RennoTraArgument(
                    Type = typeof(double),
                    Name = "RUB Funding Rate",
                    Description = "Коэффициент фондирования в рублях")]
            object rubFundingRate,
            [RennoTraArgument(
                    Name = "Edition",
                    Description = "(необязательный) Положение ЦБ: '387-П', '511-П', '4969-У'",
                    Default = null,
                    Acceptable = new object[] { "387-П", "4969-У", "511-П" })]
            object marketRiskEdition,
            [RennoTraArgument(
                    Name = "Use Frozen Dates",
                    Description = "(необязательный) Учитывать ли даты заморозки (Да - по умолчанию)",
                    Default = true)]
            object useFrozenDates,
            [RennoTraArgument(
                Type = typeof(DateTime?),
                Name = "Open Position Date",
                Description = "(необязательный) Дата открытия позиции",
                Default = null)]
            object openPositionDate,
            [RennoTraArgument(
                   Name = "Bank Norm Edition",
                   Description = "(необязательный) Редакция инструкции 199-И ЦБ РФ: 139-И, 180-И, 180-И/2018, 180-И/2019",
                   Default = null,
                   Acceptable = new object[] { "180-И", "180-И/2018", "180-И/2019"})]
            object bankNormEdition)
        {
            // Parses the arguments against their RennoTraArgument attributes; later ArgValue calls
            // read the parsed values back by parameter name through nameof.
            var prepared = PrepareParsedCall(
                MethodBase.GetCurrentMethod(),
                isin, calculationDate, rubFundingRate, marketRiskEdition, useFrozenDates, openPositionDate,
                bankNormEdition);

            if (prepared.HasError)
            {
                return ErrorReport(prepared);
            }

            if (isin.IsNone())
            {
                return GenericError(prepared, "Аргумент \"ISIN инструмента\" не указан");
            }

            // An ISIN not found in the fin-tool cache only adds a warning, and the cell gets an
            // empty string instead of an Excel error; no provider is called.
            if (!_finToolCache.FindItems(new[] { new TypedId(isin) }).Item1.Any())
            {
                InvalidInstrumentIdErrorAsWarning(prepared, isin, "Isin");
                return string.Empty;
            }

            return ReturnCall(prepared, () =>
            {
                // The open position date is optional and stays null when omitted; it goes both to
                // the data request and to GetRiskRatio.
                var openPositionDateArg = prepared.ArgValue<DateTime?>(nameof(openPositionDate));

                var reqCalculationDate = prepared.ArgValue<DateTime>(nameof(calculationDate));
                var bUseFrozenDates = prepared.ArgValue<bool>(nameof(useFrozenDates));
                // Editions are parsed straight from the raw arguments with null as the fallback,
                // so an omitted edition reaches every provider call as null.
                var editions = new Editions()
                {
                    MarketRisk = marketRiskEdition.Parse<string>(null),
                    BankNorm = bankNormEdition.Parse<string>(null)
                };

                var getData = _provider.GetCapitalAdequacy(
                    isin, reqCalculationDate, bUseFrozenDates, editions, openPositionDateArg);

                // A failure comes back as a response with its error text set.
                if (getData == null || !String.IsNullOrEmpty(getData.Error))
                {
                    return GenericError(prepared, getData?.Error);
                }

                var getCurrency = _nominalCurrencyProvider;
                // Task.Run puts the async call on the thread pool and .Result blocks this thread
                // until the currency arrives; a null response or a set error yields #VALUE! with
                // the message stored on the call.
                var task1 = Task.Run(async () => await getCurrency.GetNominalCurrencyAsync(
                   new TypedId(isin), reqCalculationDate, editions.MarketRisk));

                var result1 = task1.Result;
                if (result1 == null || !result1.Error.IsNone())
                {
                    prepared.SetError("Ошибка при получении валюты номинала': " + result1?.Error);
                    return ExcelError.ExcelErrorValue;
                }

                // The funding rate argument is used only for rouble-nominated instruments: for a
                // USD nominal the ratio gets null whatever was entered.
                double? fundingRubRate = result1.Currency == "RUB"
                    ? (double?)prepared.ArgValue<double>(nameof(rubFundingRate))
                    : null;

                var riskGroupParamsProvider = this._riskGroupParamsProvider;

                // Asks for one parameter of this single ISIN with the same date, frozen-date flag
                // and market-risk edition as the other requests.
                var task2 = Task.Run(async () => await riskGroupParamsProvider.GetRiskParamsAsync(
                   new TypedId[] { new TypedId(isin) },
                   reqCalculationDate,
                   new[] { "GuaranteedAmountPct" }, // ultimate hardcode
                   bUseFrozenDates,
                   editions.MarketRisk));

                // Item1 holds the per-instrument results; only the first is used, since one ISIN
                // was requested.
                var result2 = task2.Result.Item1?.FirstOrDefault();

                if (result2 == null || result2.Error != null)
                    GenericError(prepared, "Ошибка при получении параметра инструмента: " + result2?.Error);

                // When no row came back the percentage is 0.0; otherwise its Value is parsed with
                // 0.0 as the fallback, so the ratio is still computed.
                double guaranteedAmountPct = result2?.Value.Parse(0.0) ?? 0.0;
                return getData.GetRiskRatio(guaranteedAmountPct, openPositionDateArg, fundingRubRate);
            });
        }
    }
}
