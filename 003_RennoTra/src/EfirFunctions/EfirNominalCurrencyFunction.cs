/*
 * Exposes an Excel worksheet function that returns an instrument's nominal currency, and a static
 * helper that preloads the matching cache entry. The worksheet path warns and returns #VALUE! for
 * a missing identifier, returns early for custom instruments, then builds a typed request from the
 * call arguments and defaults its date to today. Next it calls the nominal-currency provider
 * synchronously inside ReturnCall. Only a non-null result with an empty error yields the currency
 * string. PutToCache stores a NominalCurrencyAsync result built from a MarketRiskDataFields row
 * under a key made from isin, date and edition.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Caches;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    /// <summary>Валюта номинала</summary>
    internal class EfirNominalCurrencyFunction : BaseFunction
    {
        /// <summary>
        /// Asynchronous provider of the nominal currency; it is assigned once in the constructor.
        /// </summary>
        private readonly INominalCurrencyProvider _nominalCurrencyProvider;

        public EfirNominalCurrencyFunction(FunctionRequirements requirements, INominalCurrencyProvider nominalCurrencyProvider) 
            : base(requirements)
        {
            _nominalCurrencyProvider = nominalCurrencyProvider;
        }

        /// <summary>
        /// Метод вызывается из Excel при выполнении формулы
        /// </summary>
        /// <param name="isin">Isin или RegCode инструмента, код индекса</param>
        /// <param name="calculationDate">Дата, на которую вычисляется рыночный риск. По умолчанию - DateTime.Today</param>
        /// <param name="edition">Положение ЦБ: '387-П', '511-П', '4969-У'</param>
        [ExcelFunction(
            Description = "Валюта номинала",
            Category = "EFIR Functions",
            IsVolatile = false,
            IsMacroType = false,
            IsThreadSafe = true)]
        // ReSharper disable once UnusedMember.Global
        public object EfirNominalCurrency(
            [ExcelArgument(
                Name = "Isin",
                Description = "ISIN или RegCode инструмента, код индекса")]
            string isin,
            [ExcelArgument(
                Name = "Calculation Date",
                Description = "Дата, на которую вычисляется рыночный риск")]
            [DefaultValue(null)]
            object calculationDate,
            [ExcelArgument(Name = "Edition", Description = "(необязательный) Положение ЦБ: '387-П', '511-П', '4969-У'")]
            [DefaultValue(null)]
            [AcceptableValues("387-П", "511-П", "4969-У")]
            object edition)
        {
            var method = MethodBase.GetCurrentMethod();
            // This check runs before PrepareCall, and a missing identifier gives #VALUE! rather
            // than a risk flag.
            if (BaseParamsParser.IsMissing(isin))
            {
                GenericWarning(method, "Аргумент Isin не указан");
                return ExcelError.ExcelErrorValue;
            }

            // Any error found while preparing the raw arguments is returned unchanged.
            CallInfo callInfo = PrepareCall(method, isin, calculationDate, edition);
            if (callInfo.HasError)
            {
                return callInfo.Error;
            }
            
            // если это кастомный инструмент
            var customInstrument = CustomInstrumentsProvider.GetCustomInstrument(isin, callInfo.Caller);
            // A custom instrument with an empty or null NominalCurrency yields #VALUE! instead of
            // falling back to the provider.
            if (customInstrument != null)
            {
                if (!string.IsNullOrEmpty(customInstrument.NominalCurrency))
                {
                    return customInstrument.NominalCurrency;
                }

                return ExcelError.ExcelErrorValue;
            }

            // Fills EfirNominalCurrencyRequest from the call arguments, whose property names match
            // the argument names; when that fails, the partly filled request is passed to
            // ErrorReport.
            if (!BaseParamsParser.TryCreateRequest(callInfo, out EfirNominalCurrencyRequest request))
            {
                return ErrorReport(request);
            }

            // CalculationDate is nullable, so an omitted date arrives as null and is replaced by
            // today here.
            request.CalculationDate = request.CalculationDate ?? DateTime.Today.ToUnspecified();

            var output = ReturnCall(callInfo, () =>
            {
                // Task.Run(...).Result blocks the calling thread until the asynchronous provider
                // finishes. The identifier is wrapped in TypedId from the raw argument, not taken
                // from request.Isin.
                var result = Task.Run(() => _nominalCurrencyProvider.GetNominalCurrencyAsync(
                    new TypedId(isin),
                    request.CalculationDate, request.Edition)).Result;
                // Success needs both a result and an empty error string; a non-empty currency with
                // an error is still treated as a failure.
                if (result != null && string.IsNullOrEmpty(result.Error))
                {
                    return result.Currency;
                }
                
                // When result is null the message ends with an empty error part, because
                // result?.Error gives null.
                return GenericError(callInfo, $"Ошибка при получении валюты номинала для '{isin}': {result?.Error}");
            });

            return output;
        }

        /// <summary>
        /// A null nominalcurrency is stored as an empty string, and the row's error is kept
        /// alongside it.
        /// </summary>
        internal static void PutToCache(IMemoryCache cache, string isin, DateTime date, string edition, MarketRiskDataFields row)
        {
            var qResult = new NominalCurrencyResponseEx { Currency = row.nominalcurrency ?? "", Error = row.error };
            // The key pairs the RiskApi method name NominalCurrencyAsync with a request built from
            // isin, date and edition.
            var key = CacheService.MakeKey<RiskApi>(
                nameof(IRiskApi.NominalCurrencyAsync), NominalCurrencyRequest(isin, date, edition));
            cache.Add(key, QueryResult.FromResult(qResult));
        }

        private static NominalCurrencyRequest NominalCurrencyRequest(string isin, DateTime date, string edition)
            => new NominalCurrencyRequest { isin = isin, date = date, edition = edition};
        
        /// <summary>
        /// Класс, моделирующий запрос к серверу.
        /// Имена свойств класса совпадают с именами аргументов вызова запроса.
        /// </summary>
        private class EfirNominalCurrencyRequest : ExcelInvokeParams
        {
            // ReSharper disable once UnusedAutoPropertyAccessor.Local
            public string Isin { get; set; }

            // ReSharper disable once UnusedAutoPropertyAccessor.Local
            public DateTime? CalculationDate { get; set; }

            // ReSharper disable once UnusedAutoPropertyAccessor.Local
            public string Edition { get; set; }
        }
    }
}
