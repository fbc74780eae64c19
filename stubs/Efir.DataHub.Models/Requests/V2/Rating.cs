// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Rating
{
    public class AggregationListRequest : Request
    {
        public long Id { get; set; }
        public DateTime? Date { get; set; }
    }

    public enum AggregationScaleId
    {
        Banks = 3,
    }

    public class AggregationScaleRatioRequest : Request
    {
        public int Id { get; set; }
        public DateTime? Date { get; set; }
    }

    public class CompanyRatingByAgenciesRequest : Request
    {
        public FreezingType FreezingType { get; set; }
        public long[] FininstIds { get; set; }
        public DateTime? Date { get; set; }
        public string AggType { get; set; }
        public IEnumerable<string> RatingCodes { get; set; }
        public string RatingListName { get; set; }
        public bool UseExpectedRatings { get; set; }
        public int? ScaleCode { get; set; }
        public bool UseFreezing { get; set; }
    }

    public class CompanyRatingByAgenciesV2Request : Request
    {
        public long[] FininstIds { get; set; }
        public DateTime? Date { get; set; }
        public string AggType { get; set; }
        public IEnumerable<string> RatingCodes { get; set; }
        public string RatingListName { get; set; }
        public int? ScaleCode { get; set; }
        public bool UseFreezing { get; set; }
        public FreezingType FreezingType { get; set; }
    }

    public class CompanyRatingsAggRequest : Request
    {
        public string aggType { get; set; }
        public string usingType { get; set; }
        public string priorityRA { get; set; }
        public string companyName { get; set; }
        public DateTime? date { get; set; }
        public string[] idTypes { get; set; }
        public string[] ids { get; set; }
    }

    public class CompanyRatingsAggV2Request : Request
    {
        public string AggType { get; set; }
        public string UsingType { get; set; }
        public string PriorityRA { get; set; }
        public string CompanyName { get; set; }
        public DateTime Date { get; set; }
        public IEnumerable<CompanyAggIdType> Ids { get; set; }
    }

    public class CompanyRatingsHistRequest : Request
    {
        public DateTime dateFrom { get; set; }
        public DateTime dateTo { get; set; }
        public string[] ratings { get; set; }
        public int sort { get; set; }
    }

    public class CompanyRatingsRequest : Request
    {
        public string idType { get; set; }
        public DateTime date { get; set; }
        public string filter { get; set; }
    }

    public class CompanyRatingsTableRequest : Request
    {
        public DateTime date { get; set; }
        public string filter { get; set; }
        public string companyName { get; set; }
        public int count { get; set; }
        public IEnumerable<CompanyId> ids { get; set; }
    }

    public enum FreezingType
    {
        RussianObjects = 0,
        AllObjects = 1,
    }

    public class ListRatingsRequest : Request
    {
        public int count { get; set; }
    }

    public class ListScaleValuesRequest : Request
    {
        public DateTime? Date { get; set; }
        public string Filter { get; set; }
    }

    public class RatingAggCompanyRequest : Request
    {
        public FreezingType FreezingType { get; set; }
        public string AggType { get; set; }
        public bool AtLeastTwoRA { get; set; }
        public DateTime? Date { get; set; }
        public int? DepthInMonths { get; set; }
        public bool UseFreezing { get; set; }
        public string PriorityAgency { get; set; }
        public string UsingType { get; set; }
        public IEnumerable<string> RatingCodes { get; set; }
        public int? ScaleCode { get; set; }
        public string RatingListName { get; set; }
        public bool UseReinsurerRatings { get; set; }
        public IEnumerable<string> Codes { get; set; }
        public IEnumerable<long> FininstIds { get; set; }
    }

    public class RatingAggCompanyV2Request : Request
    {
        public long[] FininstIds { get; set; }
        public DateTime? Date { get; set; }
        public string RatingListName { get; set; }
        public int? ScaleCode { get; set; }
        public bool AtLeastTwoRA { get; set; }
        public bool UseFreezing { get; set; }
        public FreezingType FreezingType { get; set; }
    }

    public class RatingAggSecurityByRoleRequest : Request
    {
        public FreezingType FreezingType { get; set; }
        public string AggType { get; set; }
        public DateTime? Date { get; set; }
        public string UsingType { get; set; }
        public string PriorityAgency { get; set; }
        public IEnumerable<string> RatingCodes { get; set; }
        public IEnumerable<string> RoleCodes { get; set; }
        public int? ScaleRatioId { get; set; }
        public int? DepthInMonths { get; set; }
        public GuarantorFilter GuarantorFilter { get; set; }
        public bool UseFreezing { get; set; }
        public bool AtLeastTwoRA { get; set; }
        public string RatingListName { get; set; }
        public int ScaleCode { get; set; }
        public bool UseReinsurerRatings { get; set; }
        public IEnumerable<string> Codes { get; set; }
        public IEnumerable<long> FintoolIds { get; set; }
    }

    public class RatingAggSecurityByRoleV2Request : Request
    {
        public long[] FintoolIds { get; set; }
        public DateTime? Date { get; set; }
        public string RatingListName { get; set; }
        public int? ScaleCode { get; set; }
        public bool AtLeastTwoRA { get; set; }
        public bool UseFreezing { get; set; }
        public FreezingType FreezingType { get; set; }
    }

    public class RatingAggSecurityRequest : Request
    {
        public FreezingType FreezingType { get; set; }
        public DateTime? Date { get; set; }
        public string AggType { get; set; }
        public int? DepthInMonths { get; set; }
        public string PriorityAgency { get; set; }
        public int? ScaleRatioId { get; set; }
        public string UsingType { get; set; }
        public IEnumerable<string> RatingCodes { get; set; }
        public bool UseFreezing { get; set; }
        public bool UseExpectedRatings { get; set; }
        public bool AtLeastTwoRA { get; set; }
        public string RatingListName { get; set; }
        public int ScaleCode { get; set; }
        public bool UseReinsurerRatings { get; set; }
        public IEnumerable<string> Codes { get; set; }
        public IEnumerable<long> FintoolIds { get; set; }
    }

    public class RatingAggSecurityV2Request : Request
    {
        public long[] FintoolIds { get; set; }
        public DateTime? Date { get; set; }
        public string RatingListName { get; set; }
        public int? ScaleCode { get; set; }
        public bool AtLeastTwoRA { get; set; }
        public bool UseFreezing { get; set; }
        public FreezingType FreezingType { get; set; }
        public bool UseExpectedRatings { get; set; }
    }

    public class RatingsHistoryRequest : PagedRequest
    {
        public DateTime dateFrom { get; set; }
        public DateTime dateTo { get; set; }
        public string filter { get; set; }
        public bool including_gov_org { get; set; }
        public int sort { get; set; }
    }

    public class SecurityRatingByAgenciesRequest : Request
    {
        public FreezingType FreezingType { get; set; }
        public long[] FintoolIds { get; set; }
        public DateTime? Date { get; set; }
        public string[] RatingCodes { get; set; }
        public string AggType { get; set; }
        public string RatingListName { get; set; }
        public bool? UseExpectedRatings { get; set; }
        public int? ScaleCode { get; set; }
        public bool UseFreezing { get; set; }
    }

    public class SecurityRatingByAgenciesV2Request : Request
    {
        public long[] FintoolIds { get; set; }
        public DateTime? Date { get; set; }
        public string AggType { get; set; }
        public IEnumerable<string> RatingCodes { get; set; }
        public string RatingListName { get; set; }
        public bool UseExpectedRatings { get; set; }
        public int? ScaleCode { get; set; }
        public bool UseFreezing { get; set; }
        public FreezingType FreezingType { get; set; }
    }

    public class SecurityRatingsAggRequest : Request
    {
        public string[] ids { get; set; }
        public string aggType { get; set; }
        public DateTime date { get; set; }
        public string priorityRA { get; set; }
        public string usingType { get; set; }
    }

    public class SecurityRatingsByFintoolIdRequest : Request
    {
        public DateTime date { get; set; }
    }

    public class SecurityRatingsHistRequest : Request
    {
        public string isin { get; set; }
        public DateTime dateFrom { get; set; }
        public DateTime dateTo { get; set; }
        public int[] bondRatings { get; set; }
        public int[] companyRatings { get; set; }
        public int flags { get; set; }
        public int sort { get; set; }
    }

    public class SecurityRatingsTableRequest : Request
    {
        public string[] ids { get; set; }
        public DateTime date { get; set; }
        public string filter { get; set; }
        public int count { get; set; }
    }

    public class SuretyRatingsAggRequest : Request
    {
        public string[] ids { get; set; }
        public string aggType { get; set; }
        public string companyName { get; set; }
        public DateTime date { get; set; }
    }

    public class SuretyRatingsAggV2Request : Request
    {
        public string[] Ids { get; set; }
        public DateTime Date { get; set; }
    }
}
