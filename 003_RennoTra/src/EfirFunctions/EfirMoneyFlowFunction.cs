/*
 * Worksheet function that returns a security's payment flow in its face-value currency. It builds
 * a request from the arguments, then has ParseForecast process the coupon forecast inputs. The ID
 * is resolved through the fin-tool cache and replaced by the numeric fintoolid. Inside the
 * ReturnCall lambda the info API's MoneyFlowAsync is awaited on the thread pool and its result is
 * read synchronously. A null response or a non-empty Error becomes an error message; otherwise the
 * MoneyFlow value is returned to the cell.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using Common;

using DataHubAdapter;

using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;

using RennoTra.Common;
using RennoTra.Caches;
using RennoTra.Providers;

using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    class EfirMoneyFlowFunction : BaseFunction
    {
        private readonly IInfoApi _infoApi;
        private readonly IFinToolCache _finToolCache;

        public EfirMoneyFlowFunction(FunctionRequirements requirements, IInfoApi infoApi, IFinToolCache finToolCache) : base(requirements)
        {
            _infoApi = infoApi;
            _finToolCache = finToolCache;
        }

        [ExcelFunction(Description = "Поток платежей по ценной бумаге в валюте номинала", Category = "EFIR Functions",
            IsVolatile = false, IsMacroType = false, IsThreadSafe = true)]
        public object EfirMoneyFlow(
            [ExcelArgument(Name = "ID", Description = "Идентификатор инструмента: ISIN, RegCode, NsdCode или FintoolId")] object id,
            [ExcelArgument(Name = "Date 1", Description = "Дата начала отрезка времени")] object date1,
            [ExcelArgument(Name = "Date 2", Description = "Дата окончания отрезка времени")] object date2,
            [ExcelArgument(Name = "Use Offer", Description = "Закрыть позицию в ближайшую оферту"), DefaultValue(false)] object useOffer,
            [ExcelArgument(Name = "Use Forecast", Description = "Использовать прогнозные данные по дивидендам"), DefaultValue(false)] object useForecast,
            [ExcelArgument(Name = "Coupon Forecast", Description =
"Значения неизвестных купонов: -1 - новые купоны равны последнему;\nСтавка в % годовых для новых купонов;\nМассив ставок купонов в % годовых", AllowReference = true), DefaultValue((string)null)] object couponForecast,
            [ExcelArgument(Name = "Coupon Binding", Description =
@"Для Массива ставок Coupon Forecast задает номера или даты купонов. Если задано одно значение, то оно задает номер или дату окончания первого купона из Массива"
                , AllowReference = true), DefaultValue((string)null)] object couponBinding
            )
        {
            var prepared = PrepareCall(MethodInfo.GetCurrentMethod(), id, date1, date2, useOffer, useForecast, couponForecast, couponBinding);
            if (prepared.HasError)
                return prepared.Error;
            // ParseForecast runs only after the request is created. A false result from either
            // step goes to ErrorReport.
            if (!prepared.TryCreateRequest(out EfirMoneyFlowRequest request) || !request.ParseForecast())
                return ErrorReport(request);

            // Only the first match is used, so the API always receives a fintoolid string whatever
            // kind of ID the user typed, for example an ISIN.
            var (foundFinTools, _) = _finToolCache.FindItems(new[] { new TypedId(request.Id) });
            if (foundFinTools.HasNothing())
            {
                return InvalidInstrumentIdError(prepared, request.Id, "ID");
            }
            else
            {
                request.Id = foundFinTools.First().Value.fintoolid.ToString();
            }

            return ReturnCall(prepared, request, () =>
            {
                // Task.Run moves the awaits onto the thread pool, so blocking with .Result does
                // not wait on a continuation queued to the calling thread's context.
                var moneyFlow = Task.Run(async () => {
                    return (await _infoApi.MoneyFlowAsync(new MoneyFlowRequestCacheable()
                    {
                        id = request.Id,
                        date1 = request.Date1,
                        date2 = request.Date2,
                        useForecast = request.UseForecast,
                        useOffer = request.UseOffer,
                        CouponForecasts = request.Forecasts.ZipNull(request.CouponDates,
                                (a, b) => new MoneyFlowRequestForecast()
                                {
                                    CouponForecast = (decimal)a,
                                    CouponDate = b,
                                })
                                .ZipNull(request.CouponNumbers, (a, b) =>
                                {
                                    // The second pairing mutates the forecast object built in the
                                    // first and returns it.
                                    a.CouponId = b;
                                    return a;
                                })
                                ?.ToArray(),
                    })).Value;
                }).Result;

                // A null response is treated like an API error; the message then has an empty
                // error part.
                if (moneyFlow is null || !string.IsNullOrEmpty(moneyFlow.Error))
                    return GenericError(prepared, $"Ошибка получения потока платежей для '{request.Id}': {moneyFlow?.Error}");
                return moneyFlow.MoneyFlow;
            });
        }

        /// <summary>
        /// Holds the typed arguments. CouponForecast and CouponBinding keep the raw inputs, while
        /// the three arrays are what the forecast list in the API request is built from.
        /// </summary>
        class EfirMoneyFlowRequest : ExcelInvokeParams, IForecast
        {
            public string Id { get; set; }
            public System.DateTime Date1 { get; set; }
            public System.DateTime Date2 { get; set; }
            public bool UseOffer { get; set; }
            public bool? UseForecast { get; set; }
            public object CouponForecast { get; set; }
            public double[] Forecasts { get; set; }
            public object CouponBinding { get; set; }
            public System.DateTime[] CouponDates { get; set; }
            public int[] CouponNumbers { get; set; }
        }
    }
}
