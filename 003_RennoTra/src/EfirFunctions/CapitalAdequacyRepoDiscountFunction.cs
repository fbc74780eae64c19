/*
 * Provides an Excel function that returns the repo discount for an instrument on a date and picks
 * one of two sources by that date. After parsing, custom instruments return an empty string and
 * unknown identifiers return an error. The cache hit also supplies the isincode that both sources
 * receive. Earlier dates are delegated to CapitalAdequacyParamFunction with REPO_DISCOUNT, while
 * later dates call the risk API asynchronously. BankNormEdition is parsed but never read.
 */
using System;
using System.Reflection;
using Common;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using System.Linq;

namespace RennoTra.EfirFunctions
{
    /// <summary>
    /// Дисконт для расчета риска по операциям РЕПО
    /// </summary>
    internal class CapitalAdequacyRepoDiscountFunction : BaseFunction
    {
        private readonly IFinToolCache _fintoolCache;
        private readonly IRiskApi _riskApi;
        /// <summary>
        /// This injected instance of the other function serves dates before the switch date through
        /// its classification-rule path.
        /// </summary>
        private readonly CapitalAdequacyParamFunction _capitalAdequacyParamFunction;

        public CapitalAdequacyRepoDiscountFunction(
            FunctionRequirements requirements, 
            IFinToolCache fintoolCache,
            IRiskApi riskApi,
            CapitalAdequacyParamFunction capitalAdequacyParamFunction) 
            : base(requirements)
        {
            _fintoolCache = fintoolCache;
            _riskApi = riskApi;
            _capitalAdequacyParamFunction = capitalAdequacyParamFunction;
        }

        [ExcelFunction(Description = "Дисконт для расчета риска по операциям РЕПО", Category = "EFIR Functions", IsVolatile = false, IsThreadSafe = true)]
        public object CapitalAdequacyRepoDiscount(
            [RennoTraArgument(Name = "Isin", Description = "Код инструмента")]
            object typedId,
            [RennoTraArgument(Name = "Date", Description = "Дата расчета")]
            object date,
            [RennoTraArgument(Name = "Use Frozen Dates", Description = "(необязательный) Использовать ли даты заморозки рейтингов, по умолчанию ИСТИНА. Для дат с 18.08.2025 принудительно используется значение ЛОЖЬ", Default = true)]
            object useFrozenDates,
            [RennoTraArgument(Name = "Bank Norm Edition", Description = "Устарел, не влияет на результат", Default = null)] 
            object bankNormEdition
        )
        {
            var callInfo = PrepareCall(MethodInfo.GetCurrentMethod(),
                typedId,
                date,
                useFrozenDates,
                bankNormEdition);

            if (callInfo.HasError)
                return callInfo.Error;

            if (!BaseParamsParser.TryCreateRequest(callInfo, out CapitalAdequacyRepoDiscountRequest request))
                return ErrorReport(request);

            if (CustomInstrumentsProvider.GetCustomInstrument(request.TypedId.Id, callInfo.Caller) != null)
                return String.Empty;

            // Unlike CapitalAdequacyParamFunction, a miss here returns InvalidInstrumentIdError
            // rather than the warning variant. Both branches below send findResult.Item2.isincode,
            // not the raw input identifier.
            if (!_fintoolCache.TryFindItem(request.TypedId, out var findResult))
                return InvalidInstrumentIdError(callInfo, request.TypedId.ToString(), "Isin");

            // Dates before the switch date go through the older classification-rule lookup; later
            // dates call the repo-discount service directly.
            if (request.Date < new DateTime(2025, 8, 18))
            {
                // The nulls fill fundingFlag, forGuaranteed, openPositionDate and bankNormEdition,
                // and that method's own parsing decides what they become. Whatever the method
                // returns is passed back unchanged, including its errors and its empty string for
                // custom instruments.
                return _capitalAdequacyParamFunction.CapitalAdequacyParam(
                    findResult.Item2.isincode, 
                    request.Date, 
                    "REPO_DISCOUNT", 
                    null, 
                    null, 
                    request.UseFrozenDates, 
                    null, 
                    null);
            }

            return ReturnCallAsync(callInfo, async () =>
            {
                var response = await _riskApi.RepoDiscount139Async(findResult.Item2.isincode, request.Date, request.UseFrozenDates).ValueOrThrow();
                // Apart from whatever ValueOrThrow handles, the response carries its own Error
                // text. Only an empty one lets Discount through.
                if (response.Error.HasNothing())
                    return response.Discount;

                // The server text is quoted in the report. For example, an Error of x produces
                // Сервер вернул ошибку: "x".
                return ErrorReport(request, "Сервер вернул ошибку: \"" + response.Error + "\"");
            });
        }

        private class CapitalAdequacyRepoDiscountRequest : ExcelInvokeParams
        {
            public TypedId TypedId { get; set; }
            public DateTime Date { get; set; }
            public bool UseFrozenDates { get; set; } 
            
            /// <summary>
            /// The property is kept so the fourth argument still parses into the request; nothing
            /// reads it.
            /// </summary>
            [Obsolete("Устарел, не используется")]
            public string BankNormEdition { get; set; }
        }
    }
}
