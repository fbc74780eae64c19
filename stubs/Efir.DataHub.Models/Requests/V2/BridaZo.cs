// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2;
using Efir.DataHub.Models.Requests.V2.Info;

namespace Efir.DataHub.Models.Requests.V2.BridaZo
{
    public class BaseFuturesListRequest : PagedRequest
    {
    }

    public class CalendarRequest : Request
    {
        public string[] EventTypes { get; set; }
        public string Filter { get; set; }
        public bool IsShowDefault { get; set; }
        public IEnumerable<long> FintoolIds { get; set; }
    }

    public class CalendarV2Request : PagedRequest
    {
        public IEnumerable<long> FintoolIds { get; set; }
        public string[] EventTypes { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsShowDefault { get; set; }
    }

    public class ClassificationCodesRequest : Request
    {
        public ClassificationCodesUsage usage { get; set; }
    }

    public class DeletedSecuritiesRequest : Request
    {
        public string filter { get; set; }
    }

    public class EmissionDocsRequest : Request
    {
        public string filter { get; set; }
        public string[] ids { get; set; }
    }

    public class EmitentCategoryValueRequest : PagedRequest
    {
        public IEnumerable<long> FininstIds { get; set; }
        public string FilterOnlySpecifiedCategory { get; set; }
        public bool OnlyEmitentsWithCategory { get; set; }
    }

    public class EnumValuesRequest : Request
    {
        public string dictionaryName { get; set; }
        public string fieldName { get; set; }
    }

    public class EnumsRequest : Request
    {
        public int count { get; set; }
    }

    public class ExchangeTreeRequest : Request
    {
    }

    public class FintoolCategoryValueRequest : PagedRequest
    {
        public IEnumerable<long> FintoolIds { get; set; }
        public string FilterOnlySpecifiedCategory { get; set; }
        public bool OnlyFintoolsWithCategory { get; set; }
    }

    public class FintoolConvertationRequest : PagedRequest
    {
        public string filter { get; set; }
    }

    public class GCurveOFZRequest : Request
    {
        public DateTime Date { get; set; }
    }

    public class InstrumentsRequest : PagedRequest
    {
        public string filter { get; set; }
    }

    public class MetadataRequest : Request
    {
        public string MethodName { get; set; }
    }

    public class OrganizersByFininstIdRequest : Request
    {
        public long[] FininstIds { get; set; }
    }

    public class OrganizersByFintoolIdRequest : Request
    {
        public long[] FintoolIds { get; set; }
    }

    public class ProfParticipantsRequest : PagedRequest
    {
    }

    public class SelectRiskParamCacheRequest : Request
    {
        public long[] FintoolIdList { get; set; }
        public DateTime Date { get; set; }
        public bool UseCacheOnly { get; set; }
        public bool UseFrozenDates { get; set; }
        public string Edition { get; set; }
    }

    public class TypeTreeRequest : Request
    {
    }
}
