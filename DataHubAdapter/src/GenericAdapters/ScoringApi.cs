namespace DataHubAdapter.GenericAdapters
{
    using Efir.DataHub.Models.Models.Scoring;
    using Efir.DataHub.Models.Requests.V2.Scoring;
    using RennoTra.Models;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Scoring
    /// </summary>
    public class ScoringApi : BaseAdapter, IScoringApi
    {
        /// <inheritdoc/>
        internal override string Controller => "Scoring";

        /// <summary>
        /// .ctor
        /// </summary>
        public ScoringApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation)
            : base(adapter, cache, cancellation)
        {
        }

        /// <inheritdoc/>>
        public Task<IEnumerable<MainOwnerFieldsEx>> GetCompanyMainOwnersAsync(MainOwnersRequest request) =>
            AllPagesFetcher.FetchAsync(request.ids.PrepareBatch(items: 1, req =>
                new MainOwnersRequest
                {
                    ids = req,
                    cutoff_rating = request.cutoff_rating,
                    cutoff_scoring = request.cutoff_scoring,
                    cutoff_sharepart = request.cutoff_sharepart,
                }),
                req => Client.Post<IEnumerable<MainOwnerFieldsEx>>("company-main-owners", DefaultToken, req))
           .ValueOrThrow();

        /// <inheritdoc/>>
        public Task<IEnumerable<CompanyPDFieldsEx>> GetCorrectedPDAsync(RatingTypeRequest request) =>
             AllPagesFetcher.FetchAsync(request.ids.PrepareBatch(items: 1, req =>
                new RatingTypeRequest { ids = req, rating_type = request.rating_type }),
                req => Client.Post<IEnumerable<CompanyPDFieldsEx>>("corrected-pd", DefaultToken, req))
                .ValueOrThrow();

        /// <inheritdoc/>>
        public Task<IEnumerable<RatingContributionEx>> GetRatingContributionAsync(RatingTypeRequest request) =>
            AllPagesFetcher.FetchAsync(request.ids.PrepareBatch(items: 1, req =>
                new RatingTypeRequest { ids = req, rating_type = request.rating_type }),
                req => Client.Post<IEnumerable<RatingContributionEx>>("rating-contribution", DefaultToken, req))
                .ValueOrThrow();

        /// <inheritdoc/>
        [Cacheable(Method = nameof(NonFinancialIndicators))]
        public Task<IQueryResult<NonFinancialIndicatorsResponse>> NonFinancialIndicators(NonFinancialIndicatorsRequest request) =>
            AddToCache<NonFinancialIndicatorsRequest, NonFinancialIndicatorsResponse>("non-financial-indicators",
                DefaultToken, request, Client.Post<NonFinancialIndicatorsResponse>);
    }
}
