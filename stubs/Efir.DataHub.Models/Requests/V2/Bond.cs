// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Bond
{
    public class AuctionDataRequest : PagedRequest
    {
        public string filter { get; set; }
    }

    public class CalculateBondExRequest : Request
    {
        public string couponForecast { get; set; }
        public string id { get; set; }
        public DateTime date { get; set; }
        public decimal value { get; set; }
        public CalculateBondValueType? valueType { get; set; }
        public CalculateBondPeriods periods { get; set; }
        public bool usePayDate { get; set; }
        public bool isCloseRegister { get; set; }
        public int? taxModel { get; set; }
        public string couponBinding { get; set; }
        public decimal? commission { get; set; }
        public string[] fields { get; set; }
    }

    public class CalculateBondMultiRequest : Request
    {
        public DateTime date { get; set; }
        public IEnumerable<string> fields { get; set; }
        public CalculateBondPeriods periods { get; set; }
        public IEnumerable<object> items { get; set; }
    }

    public enum CalculateBondPeriods
    {
        ToMaturityAndOffer = 0,
        Summary = 1,
        ForMaturity = 2,
        ForMaturityAndExcercices = 3,
        Continuously = 4,
        NotSet = ToMaturityAndOffer,
    }

    public enum CalculateBondValueType
    {
        NetPricePercent = 0,
        FullPricePercent = 1,
        YieldToMaturity = 2,
        YieldToOffer = 3,
        NetPrice = 10,
        FullPrice = 11,
        Percent = NetPricePercent,
    }

    public class CashFlowCalendarRequest : PagedRequest
    {
        public IEnumerable<string> Codes { get; set; }
        public IEnumerable<long> FintoolIds { get; set; }
        public DateTime? CashFlowDate { get; set; }
        public IEnumerable<string> EventTypes { get; set; }
        public bool IsShowDefault { get; set; }
        public bool ZeroPaymentAfterDefault { get; set; }
    }

    public class CovenantsRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
        public string Filter { get; set; }
    }

    public class DateOptionsFieldsRequest : Request
    {
    }

    public class DateOptionsRequest : Request
    {
        public bool? isCloseRegister { get; set; }
        public string symbol { get; set; }
        public DateTime date { get; set; }
        public string couponForecast { get; set; }
        public string couponBinding { get; set; }
    }

    public class DateOptionsTableRequest : Request
    {
        public string symbol { get; set; }
        public DateTime? date { get; set; }
    }

    public class DefaultsTableRequest : PagedRequest
    {
        public string[] ids { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
    }

    public class FloaterDataRequest : Request
    {
        public long[] FintoolIds { get; set; }
        public DateTime? Date { get; set; }
        public bool ShowFuturePeriods { get; set; }
    }

    public class OfferorGuarantsRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
        public DateTime? Date { get; set; }
    }

    public class OffersRequest : PagedRequest
    {
        public string filter { get; set; }
    }

    public enum ProcessingEnum
    {
        overdividesAVGYield,
        OnlyAnalogs,
    }

    public class ProgramsRequest : PagedRequest
    {
        public string filter { get; set; }
    }

    public enum ReqForUseAvgYieldEnum
    {
        OnlyAvgYield,
        CalculateAvgMarketYieldForAnalogs,
    }

    public class SearchAnalogRequest : Request
    {
        public long[] FintoolIds { get; set; }
        public ClassificationEnum[] Classifications { get; set; }
        public TypeSectorEnum TypeSector { get; set; }
        public TypeYieldOrGSpreadEnum TypeYieldOrGSpread { get; set; }
        public TypePriceEnum TypePrice { get; set; }
        public ReqForUseAvgYieldEnum ReqForUseAvgYield { get; set; }
        public ProcessingEnum AddProcessing { get; set; }
        public TypeDurationEnum TypeDurationOrTermWa { get; set; }
        public TypeSearchEnum TypeSearchDurationOrTermWa { get; set; }
        public DateTime CalcDate { get; set; }
        public bool UseRecommendParams { get; set; }
        public int MaxNumAnalogs { get; set; }
        public decimal? PriceForCalcYield { get; set; }
        public DateTime? DateForCalcYield { get; set; }
        public bool UseSimpleClassification { get; set; }
        public bool UseListing { get; set; }
        public int? NegativeLevelListing { get; set; }
        public int? PositiveLevelListing { get; set; }
        public bool UseRating { get; set; }
        public int? NegativeLevelRating { get; set; }
        public int? PositiveLevelRating { get; set; }
        public bool UseValueAndVolume { get; set; }
        public decimal MinValue { get; set; }
        public int? MinMarketVolToVolume { get; set; }
        public bool UseNumTrades { get; set; }
        public int? MinNumTrades { get; set; }
        public bool UseNumDealsDays { get; set; }
        public int? MinNumDealsDays { get; set; }
        public bool UseBestPrices { get; set; }
        public int? MinNumCrossDays { get; set; }
        public int? MinNearDays { get; set; }
        public decimal? NegativeLevelYieldOrGSpread { get; set; }
        public decimal? PositiveLevelYieldOrGSpread { get; set; }
        public int? DeviationFromAvgYield { get; set; }
        public decimal NegativeLevelDurationOrTermWa { get; set; }
        public decimal PositiveLevelDurationOrTermWa { get; set; }
    }

    public enum TypePriceEnum
    {
        execution,
        AnalogsAveragePrice,
    }

    public enum TypeSearchEnum
    {
        ratioDurationOrTermWa,
        DifferencesInAbsolutePayments,
    }
}
