// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Info
{
    public enum ClassificationCodesUsage
    {
        // Company categories (CompanyCategoryValues) are read through the issuers' branch of
        // InfoComProvider.GetCategoriesAsync, which takes Emitents: the same usage.
        GraphIssuersCategory = Emitents,
        CountryClassification = 6,
        Countries = 3,
        Emitents = 2,
    }

    public class ClassificationRequest : Request
    {
        public string dictionaryName { get; set; }
        public int treeDepth { get; set; }
    }

    public class CountryClassificationRequest : PagedRequest
    {
        public DateTime dateFrom { get; set; }
    }

    public class CurrenciesRequest : PagedRequest
    {
        public bool withKKV { get; set; }
        public string filter { get; set; }
    }

    public class FieldsRequest : Request
    {
        public int count { get; set; }
        public string filter { get; set; }
        public string parameters { get; set; }
    }

    public class FintoolListingRequest : Request
    {
        public string id { get; set; }
        public string idType { get; set; }
        public DateTime? date { get; set; }
        public int withStat { get; set; }
    }

    public class HolidaysRequest : Request
    {
        public CalendarTypes? CalendarTypeId { get; set; }
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? CountryId { get; set; }
        public int? FininstId { get; set; }
    }

    public class MoneyFlowRequest : Request
    {
        public IEnumerable<MoneyFlowRequestForecast> CouponForecasts { get; set; }
        public string id { get; set; }
        public DateTime date1 { get; set; }
        public DateTime date2 { get; set; }
        public bool? useForecast { get; set; }
        public bool useOffer { get; set; }
    }

    public class MoneyFlowRequestForecast
    {
        public decimal CouponForecast { get; set; }
        public DateTime? CouponDate { get; set; }
        public int? CouponId { get; set; }
    }

    public class OrganizersRequest : PagedRequest
    {
        public string filter { get; set; }
    }

    public class Pager
    {
        public int Page { get; set; }
        public int Size { get; set; }
        public Sort[] Sort { get; set; }
    }

    public class ResidualFaceValueRequest : Request
    {
        public string id { get; set; }
        public DateTime date { get; set; }
        public bool isCloseRegister { get; set; }
        public bool isPercent { get; set; }
    }

    public class SecuritiesRequest : PagedRequest
    {
    }

    public class ShareDividendRequest : Request
    {
        public long[] FintoolIds { get; set; }
    }
}
