/*
 * Assembles the inputs for one bond calculation from an instrument id and a start date. It reads
 * the instrument from the cache and fetches price data, the OFZ G-curve parameters and the coupon,
 * maturity and call events after the start date. It then loads the working days from the start
 * date to the last event. The price, curve and event requests are all started before any of them
 * is awaited, so they run concurrently. A null result means the instrument is not cached, the
 * curve is incomplete, there are no events, or working days are unavailable; only the curve and
 * event failures are logged.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.BridaZo;
using Efir.DataHub.Models.Requests.V2.Bond;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using BridaZo.BondCalculator;
using BridaZo.BondCalculator.Models;
using BridaZo.Common;
using BridaZo.Common.GCurve;

#endregion

namespace RennoTra.BondCalculator
{
  public class BondDataProvider : IBondDataProvider
  {
    private readonly IBridaZoApi _bridaZoApi;
    private readonly ICalendarProvider _calendarProvider;
    private readonly IBondApi _bondApi;
    private readonly IFinToolCache _finToolCache;
    private readonly IWorkingDaysProvider _workingDaysProvider;
    private readonly IMapper _mapper;
    private readonly IAddInLogger _logger;

    public BondDataProvider(
      IBridaZoApi bridaZoApi,
      IBondApi bondApi,
      IWorkingDaysProvider workingDaysProvider,
      ICalendarProvider calendarProvider,
      IFinToolCache finToolCache,
      IMapper mapper,
      IAddInLogger logger)
    {
      _bridaZoApi = bridaZoApi;
      _bondApi = bondApi;
      _workingDaysProvider = workingDaysProvider;
      _finToolCache = finToolCache;
      _mapper = mapper;
      _logger = logger;
      _calendarProvider = calendarProvider;
    }

    public async Task<BondCalcData> GetBondCalcDataAsync(string id, DateTime? dateFrom, double price,
      CalculateBondValueType valueType)
    {
      // A missing date becomes DateTime.MinValue. That value is used as the curve date and the
      // price date, and in the event filter it keeps every event.
      var start = dateFrom ?? DateTime.MinValue;

      if (!_finToolCache.TryFindItem(new TypedId(id), out var finToolData))
        return null;

      // Only the middle element of the cached tuple, the instrument record, is used.
      var (_, fintool, _) = finToolData;

      // The price task is awaited last, after the early returns, so its result is discarded
      // whenever one of the checks below fails.
      var priceDataTask = GetBondPriceDataAsync(id, fintool, start, price, valueType);
      var curveTask = _bridaZoApi.GCurveAsync(new GCurveOFZRequest
      {
        Date = start
      });

      var eventsTask = GetCashFlowEventsAsync(fintool, start);

      var curve = await curveTask;

      // IsValid also returns false for a null response, so a missing curve is reported here rather
      // than throwing.
      if (curve.Value.IsValid() == false)
      {
        _logger.Error($"Не удалось получить параметры КБД на дату {start}");
        return null;
      }

      var events = await eventsTask;

      if (events == null || events.Any() == false)
      {
        _logger.Error($"Не удалось получить календарь платежей облигации {id} с даты {start}");
        return null;
      }

      // The end is taken from the last event in the order the calendar returned, not sorted here.
      // It falls back to the current time when that event has no date.
      var end = events.Last().EventDate ?? DateTime.Now;

      var workingDays = await _workingDaysProvider.GetWorkingDaysAsync(start, end);

      if (workingDays == null)
        return null;

      var fintoolDto = _mapper.Map<FintoolDto>(fintool);

      var priceData = await priceDataTask;
      var bond = new Bond(fintoolDto, priceData);
      var cashFlowCalendar = new CashFlowCalendar(events, workingDays);
      var gCurveParams = new GCurveParams(curve.Value);

      return new BondCalcData(bond, cashFlowCalendar, workingDays, gCurveParams);
    }

    /// <summary>
    /// Returns null when the calendar has no rows at all, and the caller treats that like an empty
    /// result. Rows without an EventDate fail the lifted &gt;= comparison and are dropped.
    /// fintoolid must have a value or .Value throws.
    /// </summary>
    private async Task<TimeTableFieldsDto[]> GetCashFlowEventsAsync(SelectFintoolCacheFieldsEx fintool,
      DateTime start)
    {
      var eventTypes = new[]
      {
        "CPN",
        "MTY",
        "CALL"
      };

      var calendar = await _calendarProvider.GetCalendarAsync(fintool.fintoolid.Value, eventTypes);
      return calendar.TimeTableFields?
        .Where(t => t.EventDate >= start)
        .Select(t => _mapper.Map<TimeTableFieldsDto>(t))
        .ToArray();
    }

    /// <summary>
    /// Builds the price snapshot for the date. Accrued interest and current face value come from
    /// the bond API, and a missing response or field converts to 0. The nominal face value comes
    /// from the cached record.
    /// </summary>
    private async Task<BondPrice> GetBondPriceDataAsync(string id, SelectFintoolCacheFieldsEx fintool,
      DateTime date,
      double price, CalculateBondValueType priceType)
    {
      var dateOptionsResult = await _bondApi.DateOptionsAsync<DateOptionsRequest, DateOptionsResponse>(
          new DateOptionsRequest
          {
            date = date,
            symbol = id
          });

      var dateOptions = dateOptionsResult.Value;
      var accruedInterest = Convert.ToDouble(dateOptions?.AccruedInterest);
      var currentFaceValue = Convert.ToDouble(dateOptions?.CurrentFacevalue);

      return new BondPrice
      {
        Date = date,
        FullPrice = GetFullPrice(),
        FaceValue = Convert.ToDouble(fintool.facevalue),
        CurrentFaceValue = currentFaceValue,
        AccruedInterest = accruedInterest
      };

      // Converts the caller's price into a full price in face currency. For example, with current
      // face 1000 and accrued interest 12.3, a NetPricePercent of 98.5 gives 985 + 12.3 = 997.3,
      // and a FullPricePercent of 98.5 gives 985. Every other value type, the default included,
      // returns the price unchanged.
      double GetFullPrice()
      {
        switch (priceType)
        {
          case CalculateBondValueType.NetPricePercent:
            return currentFaceValue * price / 100 + accruedInterest;

          case CalculateBondValueType.FullPricePercent:
            return currentFaceValue * price / 100;

          case CalculateBondValueType.NetPrice:
            return price + accruedInterest;

          default:
            return price;
        }
      }
    }
  }
}
