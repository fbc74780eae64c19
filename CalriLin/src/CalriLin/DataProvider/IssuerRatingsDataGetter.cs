/*
 * Finds the issuer's aggregated credit rating for an instrument by walking a chain of lookups. The
 * ISIN leads to the cached instrument, its issueruid to the cached company, and that company's
 * fininstid to the rating service's MinMax aggregate for the date. The caller's aggField names
 * which property of the aggregate row is read. A null ISIN or any empty lookup in the chain
 * returns null, while a null value in the chosen field gives NR.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Models.Ratings;
using RennoTra.SystemEx;
using System;
using System.Linq;

namespace CalriLin.DataProvider
{
    class IssuerRatingsDataGetter
    {
        private readonly IFinToolCache _finToolCache;
        private readonly ICompaniesCache _companiesCache;
        private readonly IRatingApi _ratingApi;

        public IssuerRatingsDataGetter(IFinToolCache finToolCache, ICompaniesCache companiesCache, IRatingApi ratingApi)
        {
            _finToolCache = finToolCache;
            _companiesCache = companiesCache;
            _ratingApi = ratingApi;
        }

        public string GetIssuerMaxRatingByIsin(string isin, DateTime date, string aggField)
        {
            if (isin == null)
            {
                return null;
            }
            var instruments = _finToolCache.FindItems(new[] {new TypedId(isin)}).Item1;
            if (instruments.HasNothing())
            {
                return null;
            }

            var issueruid = instruments.Values.First().issueruid;
            if (issueruid == null)
            {
                return null;
            }

            var companies = _companiesCache.FindItems(
                new[] { new TypedId(issueruid) }).Item1;
            if (companies.HasNothing())
            {
                return null;
            }

            

            // The property is read by name at run time, for example agg_l10 when the COM API fills
            // in its default, and its value is returned as text.
            return GetData(companies.Values.First().fininstid, date).GetPropertyValue(aggField)?.ToString() ?? "NR";

        }

        private Efir.DataHub.Models.Models.Rating.CompanyRatingsAggFields GetData(long? fininstId, DateTime date)
        {
            // MinMax aggregation on the given date, with no method, agency or name filter; only the
            // first returned row is used.
            var response = _ratingApi.GetCompanyRatingsAggV2(new[] { new TypedId(fininstId, "FININSTID") },
                MinMaxAggregationMethod.MinMax, null, null, null, date);

            if (response == null)
            {
                return null;
            }

            return response.ToCompanyRatingsAggFields().FirstOrDefault();
        }

    }
}
