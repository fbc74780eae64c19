/*
 * Finds a bond by ISIN in the instrument cache, confirms its issuer is in the company cache, then
 * asks the rating API for aggregated surety ratings for that date. It answers with the rated
 * company's identifier, its name and one chosen aggregated field. Each failed step ends the lookup
 * with null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Log;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Models;

namespace CalriLin.DataProvider
{
    internal class SuretyRatingsDataGetter
    {
        private readonly IFinToolCache _finToolCache;
        private readonly IRatingApi _ratingApi;
        private readonly ICompaniesCache _companiesCache;
        private readonly IAddInLogger _logger;

        public SuretyRatingsDataGetter(IFinToolCache finToolCache, IRatingApi ratingApi,
            ICompaniesCache companiesCache, IAddInLogger logger)
        {
            _finToolCache = finToolCache;
            _ratingApi = ratingApi;
            _companiesCache = companiesCache;
            _logger = logger;
        }

        /// <summary>
        /// Returns null when isin is null, no bond is found, the item is not a bond, or either
        /// company lookup fails. Otherwise it returns three strings: inn, falling back to lei_code
        /// and then tin; the company name; and the aggField value or "NR".
        /// </summary>
        public string[] GetSuretyRatingAggAndName(string isin, DateTime date, string aggField)
        {
            if (isin == null)
            {
                return null;
            }

            var idObj = new TypedId(isin);
            var bonds = _finToolCache.FindItems(new[] { idObj }).Item1;
            if (bonds.HasNothing())
            {
                return null;
            }

            var bond = bonds.Values.First();
            if (!bond.IsBond())
            {
                return null;
            }

            var cacheIdObj = new TypedId(bond.issueruid);
            var emitents = _companiesCache.FindItems(new[] { cacheIdObj }).Item1;
            if (emitents.HasNothing())
            {
                return null;
            }

            // The request is run through Task.Run and read with .Result, so the caller's thread
            // blocks until it finishes. When isincode is null, the fintoolid text is sent as the
            // id.
            var companyRatings = Task.Run(async () => await _ratingApi.SuretyRatingsAggV2Async(
                new SuretyRatingsAggV2Request
                {
                    Ids = new[] { bond.isincode ?? bond.fintoolid.ToString() },
                    Date = date
                })).Result.ValueOrNull(_logger, nameof(GetSuretyRatingAggAndName));
            // Only the first aggregated entry is used, and its code must also resolve in the
            // company cache.
            var company = companyRatings?.ToCompanyRatingsAggFields().FirstOrDefault();
            if (company == null || !_companiesCache.TryFindItem(company.code, out var emitent))
            {
                return null;
            }

            // A value that is not a string becomes null through the as cast, and is then reported
            // as "NR".
            var propValue = company.GetPropertyValue(aggField) as string;
            return new[]
            {
                emitent?.inn ?? emitent?.lei_code ?? emitent?.tin, company.company_name,
                (company != null ? propValue ?? "NR" : "")
            };
        }
    }
}
