/*
 * Declares asynchronous solvency queries: counterparties, licences, aggregated ratings for
 * companies and securities (overall and by role), per-agency ratings, and rating scales. The
 * company, security and by-role aggregations come in two forms. The first takes a
 * useReinsurerRatings flag and defaults to scale code 2. The V2 form takes an optional rating list
 * id, defaults to scale code 1 and adds an atLeastTwoRA option.
 */
namespace RennoTra.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using RennoTra.Models;
    using RennoTra.Models.Ratings;
    using Efir.DataHub.Models;
    using Efir.DataHub.Models.Models.Rating;
    using Efir.DataHub.Models.Models.Solvency;
    using Efir.DataHub.Models.Requests.V2.Rating;

    public interface ISolvencyProvider
    {
        Task<IEnumerable<AggregationList>> GetAggregationListsAsync();

        /// <summary>
        /// filter defaults to null here and in GetLicensesAsync.
        /// </summary>
        Task<IEnumerable<CounterpartyFieldsEx>> GetCounterpartyAsync(IEnumerable<TypedId> codes, string filter = null);

        Task<IEnumerable<LicenseFieldsEx>> GetLicensesAsync(IEnumerable<TypedId> companyCodes, DateTime? date = null, string filter = null);

        Task<IEnumerable<RatingAggCompanyFieldsEx>> GetRatingAggCompanyAsync(IEnumerable<TypedId> codes, bool useReinsurerRatings, DateTime? date, int scaleCode = 2, FreezingType? freezingType = null);

        /// <summary>
        /// Only the security aggregations add useExpectedRatings, which defaults to false.
        /// </summary>
        Task<IEnumerable<RatingAggSecurityFieldsEx>> GetRatingAggSecurityAsync(IEnumerable<TypedId> codes, bool useReinsurerRatings, DateTime? date, int scaleCode = 2,
            FreezingType? freezingType = null, bool useExpectedRatings = false);

        Task<IEnumerable<RatingAggSecurityByRoleFieldsEx>> GetRatingAggSecurityByRoleAsync(IEnumerable<TypedId> codes, bool useReinsurerRatings, DateTime? date, int scaleCode = 2, FreezingType? freezingType = null);

        /// <summary>
        /// Both scale members require a date and a filter string, though the date may be null.
        /// </summary>
        Task<IEnumerable<Efir.DataHub.Models.Models.Solvency.ScaleFields>> GetRatingScalesAsync(DateTime? date, string filter);

        Task<IEnumerable<Efir.DataHub.Models.Models.Solvency.ScaleValueFields>> GetRatingScaleValuesAsync(DateTime? date, string filter);

        /// <summary>
        /// The first per-agency forms take only the identifiers, the date, the rating codes and the
        /// aggregation direction; the security form also takes useExpectedRatings.
        /// </summary>
        Task<IEnumerable<RatingCompanyByAgenciesParallelFields>> GetCompanyAggRatingsByAgencyAsync(IEnumerable<TypedId> companyTypedIds, DateTime? date,
            string[] ratingCodes, MinMaxAggregationMethod aggDir);

        Task<IEnumerable<RatingSecurityByAgenciesParallelFields>> GetSecurityAggRatingsByAgencyAsync(IEnumerable<TypedId> securityTypedIds, DateTime? date,
            string[] ratingCodes, MinMaxAggregationMethod aggDir, bool useExpectedRatings = false);

        Task<IEnumerable<RatingAggCompanyFieldsEx>> GetRatingAggCompanyV2Async(IEnumerable<TypedId> companyTypedIds, DateTime? date,
            int? ratingListId = null, int scaleCode = 1, bool atLeastTwoRA = false, FreezingType? freezingType = null);

        Task<IEnumerable<RatingAggSecurityFieldsEx>> GetRatingAggSecurityV2Async(IEnumerable<TypedId> instrumentTypedIds, DateTime? date,
            int? ratingListId = null, int scaleCode = 1, bool atLeastTwoRA = false, FreezingType? freezingType = null, bool useExpectedRatings = false);

        Task<IEnumerable<RatingAggSecurityByRoleFieldsEx>> GetRatingAggSecurityByRoleV2Async(IEnumerable<TypedId> instrumentTypedIds, DateTime? date,
            int? ratingListId = null, int scaleCode = 1, bool atLeastTwoRA = false, FreezingType? freezingType = null);

        /// <summary>
        /// The V2 per-agency forms put the aggregation type before the rating codes and add a
        /// rating list id, scale code 1 and a freezing type.
        /// </summary>
        Task<IEnumerable<RatingCompanyByAgenciesParallelFields>> GetCompanyAggRatingsByAgencyV2Async(IEnumerable<TypedId> companyTypedIds, DateTime? date,
            MinMaxAggregationMethod aggType, string[] ratingCodes, int? ratingListId = null, int scaleCode = 1, FreezingType? freezingType = null);

        Task<IEnumerable<RatingSecurityByAgenciesParallelFields>> GetSecurityAggRatingsByAgencyV2Async(IEnumerable<TypedId> securityTypedIds, DateTime? date,
            MinMaxAggregationMethod aggType, string[] ratingCodes, int? ratingListId = null, bool useExpectedRatings = false, int scaleCode = 1, FreezingType? freezingType = null);
    }
}
