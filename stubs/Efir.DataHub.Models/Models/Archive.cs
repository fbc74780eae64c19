// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Archive
{
    public class BondYieldsFields : IFields
    {
        public decimal? duration { get; set; }
        public int? duration_n { get; set; }
        public int? convexity { get; set; }
        public decimal? yield_last { get; set; }
        public decimal? yield_agg { get; set; }
        public decimal? yield_ask { get; set; }
        public decimal? yield_bid { get; set; }
        public decimal? yield_high { get; set; }
        public decimal? yield_low { get; set; }
        public decimal? yield_mid { get; set; }
        public decimal? yield_open { get; set; }
        public decimal? yield_wa { get; set; }
    }

    public class CurrencyRateHistoryFields : IFields
    {
        public DateTime? dt { get; set; }
    }

    public class CurrencyRateResponse
    {
        public string Error { get; set; }
        public decimal? Rate { get; set; }
    }

    public class EndOfDayOnExchangeFields : IFields
    {
        public string tradeSite { get; set; }
        public DateTime? time { get; set; }
        public int? id { get; set; }
    }

    public class HistoryFullFields : IFields, IHistoryFields
    {
        public DateTime? time { get; set; }
        public long? id_iss { get; set; }
        public decimal? bid { get; set; }
        public decimal? ask { get; set; }
        public decimal? last { get; set; }
        public decimal? avge_prce { get; set; }
        public long? vol_acc { get; set; }
        public decimal? val_acc { get; set; }
        public long? deal_acc { get; set; }
        public decimal? duration_n { get; set; }
        public decimal? duration_on { get; set; }
        public decimal? last_yield { get; set; }
        public long fintoolId { get; set; }
    }

    public class HistoryOfficialFullFields : IFields, IHistoryFields
    {
        public string isin { get; set; }
        public string boardid { get; set; }
        public string time { get; set; }
        public long fintoolId { get; set; }
        public DateTime? time_dt { get; set; }
        public string mat_date { get; set; }
        public DateTime? last_time { get; set; }
        public string seccode { get; set; }
        public string shortname_rus { get; set; }
    }

    public class HistoryOfficialFullFieldsV2 : IFields, IHistoryFields
    {
        public DateTime? time { get; set; }
        public long? id_iss { get; set; }
        public decimal? bid { get; set; }
        public decimal? ask { get; set; }
        public decimal? last { get; set; }
        public decimal? avge_prce { get; set; }
        public long? vol_acc { get; set; }
        public decimal? val_acc { get; set; }
        public long? deal_acc { get; set; }
        public decimal? highbid { get; set; }
        public decimal? lowoffer { get; set; }
    }

    public interface IHistoryFields : IFields
    {
    }

    public class MultiHistoryFields : HistoryFullFields
    {
        public decimal? high { get; set; }
        public decimal? low { get; set; }
        public decimal? lclose { get; set; }
    }

    public class MultiHistoryGroup
    {
        public MultiHistoryFields[] History { get; set; }
        public string Id { get; set; }
        public long? IdIss { get; set; }
        public string Name { get; set; }
        public string SecCode { get; set; }
        public long? IdTradeSite { get; set; }
    }
}
