/*
 * Excel worksheet function returning an instrument's current fair value from the risk API, plus a
 * helper that preloads the memory cache for default-parameter requests. The id is first normalised
 * through the fin-tool cache, and the prepared arguments are turned into a typed request object.
 * Inside ReturnCall the API is called asynchronously and waited on. Data-hub error codes are
 * translated into readable text, warnings are attached to the request while the value is still
 * returned, and a missing value becomes an empty cell.
 */
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Caches;
using RennoTra.Models;
using ExcelDna.Integration;
using Common;

using System;
using System.Threading.Tasks;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using RennoTra.Common;
using RennoTra.Providers;

namespace RennoTra.EfirFunctions
{
    internal class EfirFairValueFunction : BaseFunction
    {
        private readonly IRiskApi _riskApi;
        private readonly IFinToolCache _finToolCache;

        /// <summary>
        /// These defaults are shared by the Price Type and Depth arguments and by the cache key in
        /// PutToCache, so both describe the same default request.
        /// </summary>
        private const string DefaultPriceType = "Any";
        private const int DefaultDepth = 90;

        public EfirFairValueFunction(FunctionRequirements requirements, IRiskApi riskApi, IFinToolCache finToolCache)
            : base(requirements)
        {
            _riskApi = riskApi;
            _finToolCache = finToolCache;
        }

        /// <summary>
        /// Typed form of the worksheet arguments, filled by TryCreateRequest. Id is overwritten
        /// with the normalised symbol before the API call, and the base class supplies CallInfo and
        /// Warnings.
        /// </summary>
        private class EfirFairValueRequest : ExcelInvokeParams
        {
            public DateTime Date { get; set; }
            public string Id { get; set; }
            public string PriceType { get; set; }
            public bool IsCloseRegister { get; set; }
            public bool IsPercent { get; set; }
            public bool IsAccruedInterest { get; set; }
            public int Depth { get; set; }
        }

        [ExcelFunction(Description = "Текущая справедливая стоимость (ТСС) инструмента",
            Category = "EFIR Functions",
            IsVolatile = false)]
        public object EfirFairValue([ExcelArgument(Name = "Date", Description = "Дата расчета ТСС")] object date,
            [ExcelArgument(Name = "Id", Description = "Код инструмента (ID_ISS, ISIN, TradeCode, EfirCode или RegCode)")] string id,
            [ExcelArgument(Name = "Price Type", Description = "(необязательный) Тип цены (Market, AvgPrice, Close, RuPrice0, RuPrice, Any), по умолчанию Any"),
                AcceptableValues("Market", "AvgPrice", "Close", "RuPrice0", "RuPrice", "Any"),
                DefaultValue(DefaultPriceType)]
            string priceType,
            [ExcelArgument(Name = "Is Close Register", Description = "(необязательный) Учитывать ли даты закрытия реестра, по умолчанию 0"),
                DefaultValue(false)]
            object isCloseRegister,
            [ExcelArgument(Name = "Is Percent", Description = "(необязательный) Возвращать ли ТСС облигаций в процентах, по умолчанию 0"),
                DefaultValue(false)]
            object isPercent,
            [ExcelArgument(Name = "Is Accrued Interest", Description = "(необязательный) Учитывать ли НКД в облигациях, по умолчанию 1"),
                DefaultValue(true)]
            object isAccruedInterest,
            [ExcelArgument(Name = "Depth", Description = "(необязательный) Глубина поиска, выраженная в днях.  Значение по умолчанию: 90. Если Depth=0, поиск цены будет идти только в рамках указанной даты."),
                DefaultValue(DefaultDepth)]
            object depth)
        {
            var prepared = PrepareCall(
                MethodBase.GetCurrentMethod(),
                date, id, priceType, isCloseRegister, isPercent, isAccruedInterest, depth);

            if (prepared.HasError)
                return prepared.Error;

            // The missing-id check comes after preparation, so argument errors take priority over
            // the empty-id warning.
            if (id.IsMissing())
            {
                GenericWarning(prepared, "Аргумент Id не указан");
                return "";
            }

            // Maps a 144A ISIN to its ISIN; an id that yields no symbol is reported as an
            // invalid-identifier warning.
            var symbol = _finToolCache.Isin144aToIsin(new[] { id }).FirstOrDefault();

            if (symbol.IsNone())
                return InvalidInstrumentIdErrorAsWarning(prepared, id, "Id");

            // On failure the request object carries the errors that ErrorReport renders.
            if (!prepared.TryCreateRequest(out EfirFairValueRequest request))
            {
                return ErrorReport(request);
            }

            return ReturnCall(prepared, request, () =>
            {
                request.Id = symbol;
                // Task.Run with .Result runs the async call on the thread pool and blocks until it
                // finishes; a null result, from a failed call or a data error, becomes #VALUE!.
                var task = Task.Run(async () => await ProcessAsync());
                var result = task.Result;
                if (result == null)
                {
                    return ExcelError.ExcelErrorValue;
                }

                // A warning does not stop the result: it is recorded on the request, and any value
                // is still returned.
                if (!string.IsNullOrEmpty(result.Warning))
                {
                    request.Warnings.Add($"ТСС для '{request.Id}' не определена: {result.Warning}");
                }

                // A response without a value yields an empty string rather than an error.
                return result.Value != null ? (object)result.Value.Value : "";

                async Task<FairValueResponse> ProcessAsync()
                {
                    // The API takes an ignore flag, so the Is Accrued Interest argument is
                    // negated: the default true sends ignoreAccruedInt as false.
                    var r = await _riskApi.FairValueAsync(new FairValueRequestEx()
                    {
                        symbol = request.Id,
                        priceType = request.PriceType,
                        date = request.Date,
                        ignoreAccruedInt = !request.IsAccruedInterest,
                        depth = request.Depth,
                        isPercent = request.IsPercent,
                        isCloseRegister = request.IsCloseRegister
                    });

                    // Unsuccessful logs through the call's logger under the function name, and the
                    // result is then treated as missing.
                    if (r.Unsuccessful(request.CallInfo.Logger, nameof(EfirFairValue)))
                    {
                        return null;
                    }

                    var value = r.Value;

                    if (!value.Error.IsNone())
                    {
                        request.SetGenericError($"Ошибка при получении ТСС для '{request.Id}': {GetDataHubErrorDescription(value.Error)}");
                        return null;
                    }
                    return value;
                }
            });
        }

        /// <summary>
        /// Three known data-hub codes get explanatory Russian text; any other code is passed
        /// through unchanged.
        /// </summary>
        private static string GetDataHubErrorDescription(string dhError)
        {
            switch (dhError)
            {
                case "ERROR1":
                    return $"Значение id отсутствует в глобальных инструментах";
                case "ERROR2":
                    return $"Значение id найдено в глобальных инструментах, но не сверено с НРД";
                case "ERROR3":
                    return $"Значение id найдено в глобальных инструментах, но ему не сопоставлен инструмент в торговых инструментах";
                default:
                    return dhError;
            }
        }

        /// <summary>
        /// Only rows that carry error text are cached; for them an empty FairValueResponse is
        /// stored with no value set.
        /// </summary>
        public static void PutToCache(IMemoryCache cache, string isin, DateTime calcDate, MarketRiskDataFields row)
        {
            if (string.IsNullOrEmpty(row.error))
                return;

            // The key mirrors a default worksheet call: depth 90, price type Any, accrued interest
            // included (ignoreAccruedInt false), no percent form and no close-register handling.
            var key = CacheService.MakeKey<RiskApi>("FairValueAsync", new FairValueRequest()
            {
                symbol = isin,
                date = calcDate,
                depth = DefaultDepth,
                priceType = DefaultPriceType,
                ignoreAccruedInt = false,
                isCloseRegister = false,
                isPercent = false
            });

            cache.Add(key, new QueryResult<FairValueResponse>(new FairValueResponse()));
        }
    }
}
