/*
 * Exposes an Excel function that returns a bond's accrued coupon interest for a date, either in
 * face-value currency or as a percentage of the current face value. The arguments, including an
 * optional coupon forecast and binding, are parsed into an AccruedInterestRequest. The id is
 * checked against the instrument cache only to raise a warning. The request is then sent to the
 * bond date-options API, and the reply is mapped to a number, to zero or to an error value.
 */
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.EfirFunctions
{
	internal class EfirAccruedInterestFunction : BaseFunction
	{
		private readonly IBondApi _bondApi;
		private readonly IFinToolCache _fintoolCache;
		public EfirAccruedInterestFunction(FunctionRequirements requirements, IBondApi bondApi, IFinToolCache fintoolCache)
			: base(requirements)
		{
			_bondApi = bondApi;
			_fintoolCache = fintoolCache;
		}

		[ExcelFunction(Description = "Накопленный купонный доход (НКД)", Category = "EFIR Functions", IsVolatile = false)]
		public object EfirAccruedInterest([ExcelArgument(Name = "Date", Description = "Дата расчета НКД")] object date,
			[ExcelArgument(Name = "Id", Description = "Код инструмента (ID_ISS, ISIN, TradeCode, EfirCode или RegCode)")] object id,
			[ExcelArgument(Name = "Is Closed Register", Description = "(необязательный) Учитывать ли даты закрытия реестра")][DefaultValue(false)] object isCloseRegister,
			[ExcelArgument(Name = "Is Percent", Description =
				"(необязательный) Возвращать ли НКД в процентах или в валюте номинала")][DefaultValue(false)] object isPercent,
			[ExcelArgument(Name = "Coupon Forecast", Description =
				"Значения неизвестных купонов: -1 - новые купоны равны последнему;\nСтавка в % годовых для новых купонов;\nМассив ставок купонов в % годовых", AllowReference = true)] [DefaultValue(null)] object couponForecast,
			[ExcelArgument(Name = "Coupon Binding", Description =
				"Для Массива ставок Coupon Forecast задает номера или даты купонов. Если задано одно значение, то оно задает номер или дату окончания первого купона из Массива", AllowReference = true)] [DefaultValue(null)] object couponBinding)
		{
			var call = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(), date, id, isCloseRegister, isPercent, couponForecast, couponBinding);

			if (call.HasError) return call.Error;

			if (!BaseParamsParser.TryCreateRequest(call, out AccruedInterestRequest request) || !request.ParseForecast())
			{
				return ErrorReport(request);
			}

			// An id missing from the cache only produces a warning. The API is still queried with
			// the id as typed.
			if (!_fintoolCache.TryFindItem(new TypedId(request.Id), out var fintool))
			{
				InvalidInstrumentIdErrorAsWarning(call, request.Id, nameof(request.Id));
			}

			return this.ReturnCall(call, request, () =>
			{
				var req = new DateOptionsRequest
				{
					symbol = request.Id,
					date = request.Date,
					isCloseRegister = request.IsCloseRegister
				};

				// The forecast and binding fields are set on the API request only when the parsed
				// forecast list has entries.
				if (request.Forecasts.HasAny())
				{
					req.couponForecast = request.GetForecast();
					req.couponBinding = request.GetBinding();
				}

				var result = Task.Run(async () =>
				{
					return await _bondApi.DateOptionsAsync<DateOptionsRequest, DateOptionsResponse>(req);
				}).Result;

				// A failed API call surfaces as an error carrying the full exception message.
				if (result.Fail)
				{
					return GenericError(call, $"Ошибка получения НКД для '{request.Id}. {result.Exception.FullMessage()}'");
				}

				var value = result.Value;

				// An error text containing «погашена» returns 0 instead of an error. Any other
				// error text becomes an error result.
				if (!string.IsNullOrEmpty(value.Error))
				{
					return value.Error.Contains("погашена") ? (object)0m
						: GenericError(call, $"Ошибка получения НКД для '{request.Id}': {value.Error}");
				}

				// A missing accrued interest value is also returned as 0.
				if (value.AccruedInterest is null)
				{
					return 0m;
				}

				decimal? res;
				// Percent mode divides by the current face value. For example, accrued 12.5 with
				// face value 1000 gives 12.5 / 1000 * 100 = 1.25. A missing or zero face value
				// yields 0 rather than a division by zero.
				if (!request.IsPercent)
				{
					res = value.AccruedInterest.Value;
				}
				else if ((value.CurrentFacevalue ?? 0) != 0)
				{
					res = value.AccruedInterest / value.CurrentFacevalue.Value * 100m;
				}
				else
				{
					res = 0m;
				}

				return res;
			});
		}

		/// <summary>
		/// Holds the call arguments as filled by BaseParamsParser.TryCreateRequest. Its IForecast
		/// members feed ParseForecast, GetForecast and GetBinding.
		/// </summary>
		internal class AccruedInterestRequest : ExcelInvokeParams, IForecast
		{
			public string Id { get; set; }
			public DateTime Date { get; set; }
			public bool IsCloseRegister { get; set; }
			public bool IsPercent { get; set; }
			public object CouponForecast { get; set; }
			public double[] Forecasts { get; set; }
			public int[] CouponNumbers { get; set; }
			public DateTime[] CouponDates { get; set; }
			public object CouponBinding { get; set; }
		}
	}
}
