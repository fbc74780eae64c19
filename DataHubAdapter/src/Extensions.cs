/*
 * Request and response types that each extend a DataHub model with one extra member. The request
 * types add an identifier, or a new rate for bond calculation, to the base request. The two
 * aggregated rating responses add an error marker.
 */
using BondCalculator.AccruedInterest.Models;
using Efir.DataHub.Models.Models.Affiliates;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2.Affiliates;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Models;
using RennoTra.SystemEx;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public class ListRequestEx : ListRequest
    {
        public int fininstId { get; set; }
    }

    public class ReportsRequestEx : ReportsRequest
    {
        public int fininstId { get; set; }
    }

    public class CalculateBondExRequestExt : CalculateBondExRequest
    {
        /// <summary>
        /// Nullable, so a request can leave the rate unset (null) rather than forcing zero.
        /// </summary>
        public decimal? RateNew { get; set; }
    }

    public class CovenantRequest
    {
        public long fintoolId { get; set; }
    }

    public class CompanyRatingsRequestExt : Efir.DataHub.Models.Requests.V2.Rating.CompanyRatingsRequest
    {
        public string Id { get; set; }
    }

    public class CompanyRatingsHistRequestExt : Efir.DataHub.Models.Requests.V2.Rating.CompanyRatingsHistRequest
    {
        public string Id { get; set; }
    }
    public class SecurityRatingsRequestExt : Efir.DataHub.Models.Requests.V2.Rating.SecurityRatingsByFintoolIdRequest
    {
        /// <summary>
        /// Nullable, unlike the long identifier on CovenantRequest, so a request may carry no
        /// fintool id at all.
        /// </summary>
        public long? FintoolId { get; set; }
    }

    public class SecurityRatingsAggV2ResponseEx : SecurityRatingsAggV2Response
    {
        /// <summary>
        /// The setter is internal, so only code in this assembly can flag the response; outside
        /// callers can only read the flag.
        /// </summary>
        public bool HasErrors { get; internal set; }
    };

    public class CompanyRatingsAggV2ResponseEx : CompanyRatingsAggV2Response
    {
        /// <summary>
        /// Internal setter, as with HasErrors: only this assembly fills in the error text; a null
        /// value means none was set.
        /// </summary>
        public string Error { get; internal set; }
    };
}
