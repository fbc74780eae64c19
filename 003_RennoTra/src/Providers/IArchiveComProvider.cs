/*
 * Declares the asynchronous contract for archive market data: end-of-day data per exchange, fair
 * values on a date, currency rates on a date or over a period, price history by code or issue id,
 * bond yields, multi-instrument history and end-of-day records. Most calls take TypedId arrays, so
 * one request can cover several instruments. Optional filters default to null or to the fixed
 * values in the signatures.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using RennoTra.LocalStorage;
using RennoTra.Models;
using Autofac;
using Microsoft.Extensions.Configuration;
using RennoTra.SystemEx;

namespace RennoTra.Providers
{
  public interface IArchiveComProvider
	{       
    Task<IEnumerable<EndOfDayOnExchangeFieldsEx>> EndOfDayOnExchangesAsync(TypedId[] instrumentCodes,
              int[] tradeSites = null, string[] boardIds = null,
              DateTime? dateFrom = null, DateTime? dateTo = null,
              string[] fields = null, bool official = false);    
    /// <summary>
    /// When omitted, priceType is "any" and depth is 90, and the close-register, percent and
    /// ignore-accrued-interest flags are all false.
    /// </summary>
    Task<IEnumerable<DataHubAdapter.FairValueResponseEx>> FairValueOnDateAsync(TypedId[] codes,
		DateTime date, string priceType = "any", bool isCloseRegister = false,
		bool isPercent = false, bool ignoreAccruedInt = false, int depth = 90);
    /// <summary>
    /// Each code in curFrom is converted to curTo, which defaults to "RUB"; date may be left null.
    /// </summary>
    Task<IEnumerable<DataHubAdapter.CurrencyRateResponseEx>> RatesToCurOnDateAsync(string[] curFrom, string curTo = "RUB", DateTime? date = null);
    /// <summary>
    /// Source currencies are TypedId values here, while RatesToCurOnDateAsync takes plain strings,
    /// and both ends of the period are optional.
    /// </summary>
    Task<IEnumerable<RennoTra.Models.CurrencyRateHistoryFieldsEx>> RatesToCurOnPeriodAsync(TypedId[] curFrom, string curTo = "RUB", DateTime? dateFrom = null, DateTime? dateTo = null);
    Task<IEnumerable<HistoryFullFieldsEx>> GetHistoryAsync(string code, string tradeSite, DateTime dateFrom, DateTime dateTo, string step, bool isOfficial);
    /// <summary>
    /// Same inputs as GetHistoryAsync, except that a numeric issue id replaces the code and trade
    /// site pair.
    /// </summary>
    Task<IEnumerable<HistoryFullFieldsEx>> GetHistoryByIdIssAsync(long idIss, DateTime dateFrom, DateTime dateTo, string step, bool isOfficial);
    Task<IEnumerable<BondYieldsFieldsEx>> GetBondYieldsAsync(DateTime date, long issId, TypedId instrumentTypedId);
    /// <summary>
    /// This overload takes an array of instruments with the date last, while the one above takes
    /// the date first, then an issue id and a single TypedId.
    /// </summary>
    Task<IEnumerable<BondYieldsFieldsEx>> GetBondYieldsAsync(TypedId[] instrumentTypedIds, DateTime date);

    /// <summary>
    /// When omitted, step is "1D", grouping is by day, time is ascending, price and time filters
    /// apply to each instrument, and both dates and fields are null.
    /// </summary>
    Task<IEnumerable<MultiHistoryGroupEx>> GetMultiHistoryAsync(TypedId[] typedIds, 
                                                                    string step = "1D", 
                                                                    GroupingType groupingType = GroupingType.Day,
                                                                    bool sortTimeAscending = true,
                                                                    FilterByPrice filterByPrice = FilterByPrice.EachInstrument,
                                                                    FilterByTime filterByTime = FilterByTime.EachInstrument,
                                                                    DateTime? startDate = null, DateTime? endDate = null, 
                                                                    bool isExtend = false,
                                                                    string[] fields = null
                                                                    );

    /// <summary>
    /// When omitted, dateType is "ACTUAL", official is false and tradeSites is null.
    /// </summary>
    Task<IEnumerable<EndOfDayFieldsEx>> GetEndOfDayAsync(TypedId[] instrumentTypedIds, DateTime date, string dateType = "ACTUAL", bool official = false, TypedId[] tradeSites = null);
  }
}
