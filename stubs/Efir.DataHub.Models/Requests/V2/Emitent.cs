// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Emitent
{
    public class BankruptListRequest : Request
    {
        public DateTime? ActualOnDate { get; set; }
        public long[] FininstIds { get; set; }
        public string[] CompanyCodes { get; set; }
    }

    public class CompaniesRequest : Request
    {
        public string Filter { get; set; }
    }

    public class CompanyGroupsByInclusionsRequest : Request
    {
        public IEnumerable<string> MemberInns { get; set; }
        public DateTime ActualOnDate { get; set; }
        public bool GetLatestOnly { get; set; }
    }

    public class EmitentClassificationRequest : Request
    {
        public DateTime DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string Filter { get; set; }
    }

    public class EmitentsExtRequest : Request
    {
        public string filter { get; set; }
        public bool inn_as_string { get; set; }
        public int count { get; set; }
    }

    public class EmitentsRequest : Request
    {
        public long[] ids { get; set; }
        public string filter { get; set; }
        public bool inn_as_string { get; set; }
        public int count { get; set; }
    }

    public class FindRequest : Request
    {
        public IEnumerable<string> Codes { get; set; }
    }

    public class KmvEmitentDatesRequest : Request
    {
        public long[] FininstIds { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
    }

    public class KmvPdRequest : Request
    {
        public long[] FininstIds { get; set; }
        public DateTime? Date { get; set; }
    }

    public class MsfoReportRequest : Request
    {
        public DateTime BalanceDate { get; set; }
    }

    public class MultipliersRequest : Request
    {
        public long[] FininstIds { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool OnlyUniqueValues { get; set; }
    }

    public class MultipliersTradeStatisticsRequest : PagedRequest
    {
        public long[] FininstIds { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public class PitCoefficientRequest : Request
    {
        public DateTime? CalcDate { get; set; }
    }

    public class ProfileRequest : Request
    {
        public long[] FininstIds { get; set; }
    }

    public class RsbuReportRequest : Request
    {
        public DateTime BalanceDate { get; set; }
    }

    public class ScoringCoeffWeightsRequest : Request
    {
        public ScoringModel Model { get; set; }
        public ScoringSource Source { get; set; }
    }

    public class ScoringExtHistoryRequest : Request
    {
        public DateTime ActualOnDate { get; set; }
        public bool IsFiltered { get; set; }
        public ScoringSource Source { get; set; }
        public long[] FininstIds { get; set; }
        public string[] Codes { get; set; }
    }

    public class ScoringExtRequest : Request
    {
        public string Sector { get; set; }
        public IEnumerable<long> FininstIds { get; set; }
        public IEnumerable<string> Codes { get; set; }
        public DateTime ActualOnDate { get; set; }
        public bool NonExpiredOnly { get; set; }
        public ScoringSource? Source { get; set; }
    }

    public class ScoringExtStatsRequest : Request
    {
        public int Horizon { get; set; }
        public DateTime ActualOnDate { get; set; }
        public string Sector { get; set; }
        public ScoringSource Source { get; set; }
    }

    public class ScoringHistoryRequest : Request
    {
        public DateTime ActualOnDate { get; set; }
        public ScoringModel Model { get; set; }
        public ScoringSource Source { get; set; }
        public long[] FininstIds { get; set; }
        public string[] Codes { get; set; }
    }

    public class ScoringRequest : Request
    {
        public string Sector { get; set; }
        public DateTime ActualOnDate { get; set; }
        public ScoringModel Model { get; set; }
        public bool NonExpiredOnly { get; set; }
        public ScoringSource? Source { get; set; }
        public IEnumerable<long> FininstIds { get; set; }
        public IEnumerable<string> Codes { get; set; }
    }

    public class ScoringScaleRequest : Request
    {
        public string ScaleType { get; set; }
    }

    public class ScoringSectorWeightsRequest : Request
    {
        public ScoringModel Model { get; set; }
        public ScoringSource Source { get; set; }
    }

    public class ScoringSlopesRequest : Request
    {
        public ScoringModel Model { get; set; }
        public ScoringSource Source { get; set; }
    }

    public class ScoringStatsRequest : Request
    {
        public DateTime ActualOnDate { get; set; }
        public string Sector { get; set; }
        public ScoringSource Source { get; set; }
    }

    public class ScoringTransformantsRequest : Request
    {
        public string CoefNameEng { get; set; }
        public DateTime ActualDate { get; set; }
        public ScoringSource Source { get; set; }
    }
}
