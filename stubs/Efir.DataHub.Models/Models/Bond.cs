// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Bond
{
    public class AuctionDataFields : IFields
    {
        public DateTime? begdist_date { get; set; }
        public string SecurityType { get; set; }
        public string Country { get; set; }
        public string NickName { get; set; }
        public string ISINCode { get; set; }
        public string RegCode { get; set; }
        public long? id_fintool { get; set; }
        public string method { get; set; }
        public string exch_name { get; set; }
        public string type_operation_name { get; set; }
        public DateTime? beg_bid_date { get; set; }
        public DateTime? end_bid_date { get; set; }
        public decimal? ask_val { get; set; }
        public decimal? ask_vol { get; set; }
        public DateTime? enddist_date { get; set; }
        public decimal? dist_val { get; set; }
        public decimal? dist_vol { get; set; }
        public decimal? waprice { get; set; }
        public decimal? yield_waprice { get; set; }
        public int? num_trades { get; set; }
        public string bid_note { get; set; }
        public decimal? bid_vol { get; set; }
        public decimal? bid_val { get; set; }
        public decimal? min_bid_rate { get; set; }
        public decimal? max_bid_rate { get; set; }
        public decimal? min_bid_yield { get; set; }
        public decimal? max_bid_yield { get; set; }
        public decimal? min_bid { get; set; }
        public decimal? max_bid { get; set; }
        public string note { get; set; }
        public string bid_dates_descr { get; set; }
    }

    public class CalculateBondExFields : IFields
    {
        public bool is_offer { get; set; }
        public int? offer_id { get; set; }
        public decimal? durmd { get; set; }
        public decimal? price_pct { get; set; }
        public decimal? accrint_pct { get; set; }
        public decimal? fullprice_pct { get; set; }
        public string facevalcur { get; set; }
        public decimal? price { get; set; }
        public decimal? accrint { get; set; }
        public decimal? fullprice { get; set; }
        public decimal? cfaceval { get; set; }
        public DateTime? date { get; set; }
        public decimal? yield { get; set; }
        public int? dur { get; set; }
        public decimal? convx { get; set; }
        public decimal? pvbp { get; set; }
        public decimal? cyield { get; set; }
        public decimal? syield { get; set; }
        public decimal? accrint_at_date { get; set; }
        public decimal? faceval_at_date { get; set; }
    }

    public class CalculateBondFields : IFields
    {
        public decimal? syield { get; set; }
        public decimal? cyield { get; set; }
        public decimal? pvbp { get; set; }
        public decimal? convx { get; set; }
        public decimal? durmd { get; set; }
        public int? dur { get; set; }
        public decimal? @yield { get; set; }
        public DateTime? date { get; set; }
        public decimal? accrint_at_date { get; set; }
        public decimal? cfaceval { get; set; }
        public decimal? accrint { get; set; }
        public decimal? price { get; set; }
        public string facevalcur { get; set; }
        public decimal? fullprice_pct { get; set; }
        public decimal? accrint_pct { get; set; }
        public decimal? price_pct { get; set; }
        public int? offer_id { get; set; }
        public bool is_offer { get; set; }
        public decimal? fullprice { get; set; }
        public decimal? faceval_at_date { get; set; }
    }

    public class CalculateBondMultiResponse
    {
        public string id { get; set; }
        public CalculateBondFields[] dataList { get; set; }
    }

    public enum CalendarTypes
    {
        calendar_type_countries,
        calendar_type_financial_institutions,
    }

    public class CashFlowCalendarFields : IFields
    {
        public long FintoolId { get; set; }
        public DateTime? EventDate { get; set; }
    }

    public class ClassificationEnum
    {
    }

    public class Covenant
    {
        public int id { get; set; }
        public string name { get; set; }
        public int type { get; set; }
    }

    public class CovenantsFields : IFields
    {
        public IEnumerable<Covenant> Covenants { get; set; }
        public long fintoolId { get; set; }
    }

    public class CovenantsInfoFields : IFields
    {
        public string CovenantTypeName { get; set; }
        public string CovenantShortType { get; set; }
        public string covenant_type_name { get; set; }
    }

    public class DateOptionsFieldsFields : IFields
    {
        public string group { get; set; }
        public string codename { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
        public string shortname_eng { get; set; }
        public string fullname_eng { get; set; }
    }

    public class DateOptionsResponse
    {
        public string Error { get; set; }
        public decimal? AccruedInterest { get; set; }
        public decimal? CurrentFacevalue { get; set; }
        public int? ListingLevel { get; set; }
    }

    public class DateOptionsTableFields : IFields
    {
        public decimal? sum_mktval { get; set; }
        public decimal? sum_mktvol { get; set; }
    }

    public class DefaultsTableFields : IFields
    {
        public DateTime? pay_date { get; set; }
        public long? id_fintool { get; set; }
        public DateTime? real_pay_date { get; set; }
    }

    public class DeletedSecuritiesFields : IFields
    {
        public long? id_fintool { get; set; }
    }

    public class EmissionDocsFields : IFields
    {
        public long? id_fintool { get; set; }
        public string link { get; set; }
        public string caption { get; set; }
        public long? fintoolid { get; set; }
        public string id { get; set; }
        public string nickname { get; set; }
        public string status { get; set; }
        public string securitykind { get; set; }
        public string securitytype { get; set; }
        public string fintooltype { get; set; }
        public string nrdcode { get; set; }
        public string regcode { get; set; }
        public string isincode { get; set; }
    }

    public class FloaterDataBases
    {
        public long fintoolId { get; set; }
        public int? base_no { get; set; }
    }

    public class FloaterDataFields : IFields
    {
        public long fintoolId { get; set; }
        public IEnumerable<FloaterDataBases> Bases { get; set; }
        public DateTime? beg_period { get; set; }
        public DateTime? end_period { get; set; }
        public string start_point { get; set; }
        public string model_type { get; set; }
        public int? date_pub_n { get; set; }
        public string date_pub_type { get; set; }
        public int? date_fix_n { get; set; }
        public string date_fix_type { get; set; }
    }

    public class ListAnalogFields : IFields
    {
        public long Fintoolid { get; set; }
    }

    public class OfferorsGuarantsFields : IFields
    {
        public long fintoolId { get; set; }
    }

    public class OffersFields : IFields
    {
        public string operation_type { get; set; }
        public DateTime? end_order { get; set; }
        public DateTime? beg_order { get; set; }
        public DateTime? end_offer_date { get; set; }
        public DateTime? offer_date { get; set; }
        public DateTime? rate_date { get; set; }
    }

    public class ProgramsFields : IFields
    {
        public long? id { get; set; }
    }

    public class SearchAnalogFields : IFields
    {
        public long Fintoolid { get; set; }
        public decimal? AnalogsYieldWa { get; set; }
        public decimal? TermWaAnalogsWa { get; set; }
        public decimal? GSpreadAnalogsWa { get; set; }
        public IEnumerable<ListAnalogFields> AnalogList { get; set; }
    }

    public class SearchAnalogResponse
    {
        public IEnumerable<SearchAnalogFields> FintoolAnalogs { get; set; }
    }

    public class TimeTableFields : IFields
    {
        public string Convert2FinToolID { get; set; }
        public decimal? CouponRate { get; set; }
        public decimal? Value { get; set; }
        public long? ID { get; set; }
        public string EventType { get; set; }
        public string TypeOperation { get; set; }
        public DateTime? RateDate { get; set; }
        public DateTime? FixDate { get; set; }
        public DateTime? PayDate { get; set; }
        public string DefaultType { get; set; }
        public DateTime? DefaultDate { get; set; }
        public long? FinToolID { get; set; }
        public decimal? Pay1Bond { get; set; }
        public DateTime? EventDate { get; set; }
    }

    public class TimeTableFieldsFields : IFields
    {
        public string type { get; set; }
    }

    public class TimeTableResponse
    {
        public IEnumerable<TimeTableFields> TimeTableFields { get; set; }
    }

    public class TimeTableV2Fields : IFields
    {
        public DateTime? EventDate { get; set; }
        public long? FinToolID { get; set; }
    }

    public class TypeDurationEnum
    {
    }

    public class TypeSectorEnum
    {
    }

    public class TypeYieldOrGSpreadEnum
    {
    }
}
