/*
 * Exposes an Excel worksheet function that returns the weighting coefficient of an instrument for
 * equity-risk calculation, and a static helper that preloads that coefficient into the cache. The
 * worksheet path parses the identifier and an optional edition restricted to three accepted
 * values. It then returns early for custom instruments and otherwise calls the rate provider
 * synchronously inside ReturnCall. PutToCache stores an EquityRiskRateAsync result built from a
 * MarketRiskDataFields row, but only for rows flagged as having fond risk. Neither the request nor
 * the cache key contains a date.
 */
using System.Reflection;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Helpers;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;

namespace RennoTra.EfirFunctions
{
    // ReSharper disable once UnusedType.Global
    /// <summary>
    /// Excel-функция "EfirRateForEquityRisk" - возвращает весовой коэффициент инструмента для расчета фондового риска.
    /// </summary>
    internal class EfirRateForEquityRiskFunction : BaseFunction
    {
        /// <summary>
        /// Asynchronous source of equity-risk rates for non-custom instruments.
        /// </summary>
        private readonly IEquityRiskRateProvider _equityRiskRateProvider;

        public EfirRateForEquityRiskFunction(FunctionRequirements requirements, IEquityRiskRateProvider equityRiskRateProvider)
            : base(requirements)
        {
            _equityRiskRateProvider = equityRiskRateProvider;
        }

        /// <summary>
        /// Основной метод, вызываемый из Excel при выполнении функции. Параметры и возвращаемое значение используются в Excel-формуле 
        /// </summary>
        /// <param name="isin">ISIN или RegCode инструмента, nickname индекса</param>
        [ExcelFunction(
            Description = "Весовой коэффициент инструмента для расчета фондового риска инструмента",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false,
            IsThreadSafe = true)]
        // ReSharper disable once UnusedMember.Global
        public object EfirRateForEquityRisk(
            [RennoTraArgument(Name = "Isin", Description = "ISIN или RegCode инструмента, nickname индекса")] string isin,
            [RennoTraArgument(
                Name = "Edition", 
                Description = "(необязательный) Положение ЦБ: '387-П', '511-П' или '4969-У'", 
                Default = null, 
                Acceptable = new object[] {"387-П", "4969-У", "511-П" })] 
            string edition = null)
        {
            // Both arguments are parsed against their attribute declarations; edition defaults to
            // null when omitted.
            var callInfo = PrepareParsedCall(MethodBase.GetCurrentMethod(), new[] { isin, edition });
            if (callInfo.HasError)
            {
                return ErrorReport(callInfo);
            }

            // A custom instrument returns its own coefficient and bypasses the provider and the
            // edition.
            var customInstrument = CustomInstrumentsProvider.GetCustomInstrument(isin, callInfo.Caller);
            if (customInstrument != null)
            {
                return customInstrument.EfirRateForEquityRisk();
            }

            var output = ReturnCall(callInfo, () =>
            {
                // The asynchronous provider call is run on the thread pool and awaited by blocking
                // on Result.
                var result = Task.Run(() => _equityRiskRateProvider.EquityRiskRateAsync(
                    EquityRiskRateRequest(isin, edition))).Result;
                // Only a non-null result whose Error is None yields the rate; otherwise the
                // message includes the error text, or nothing when result is null.
                if (result != null && result.Error.IsNone())
                {
                    return result.RiskRate;
                }
                
                return GenericError(callInfo, $"Ошибка при получении коэффициента фондового риска для '{isin}': {result?.Error}");
            });

            return output;
        }

        internal static void PutToCache(IMemoryCache cache, string isin, string edition, MarketRiskDataFields data)
        {
            // Rows whose hasfondrisk is anything other than 1, including null, store nothing, so
            // those requests are not preloaded.
            if (data.hasfondrisk != 1)
            {
                return;
            }

            // The key pairs the RiskApi method name EquityRiskRateAsync with a request holding
            // only isin and edition.
            var key = CacheService.MakeKey<DataHubAdapter.GenericAdapters.RiskApi>(
                nameof(IRiskApi.EquityRiskRateAsync), EquityRiskRateRequest(isin, edition));
            // A null equityriskrate is stored as zero, and the row's error text is kept with it.
            cache.Add(key, new DataHubAdapter.QueryResult<EquityRiskRateResponse>(
                new EquityRiskRateResponse { RiskRate = data.equityriskrate ?? decimal.Zero, Error = data.error,}));
        }

        /// <summary>
        /// Shared by the worksheet call and PutToCache, so both build the request from the same two
        /// values.
        /// </summary>
        private static EquityRiskRateRequest EquityRiskRateRequest(string isin, string edition)
            => new EquityRiskRateRequest
            {
                isin = isin,
                edition = edition,
            };
    }
}
