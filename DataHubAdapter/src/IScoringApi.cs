/*
 * Declares scoring queries for company main owners, corrected PD, rating contributions and
 * non-financial indicators.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Requests.V2.Scoring;
using RennoTra.Models;

namespace DataHubAdapter
{
    public interface IScoringApi
    {
        /// <summary>
        /// These three return bare sequences rather than an IQueryResult, unlike
        /// NonFinancialIndicators.
        /// </summary>
        Task<IEnumerable<MainOwnerFieldsEx>> GetCompanyMainOwnersAsync(MainOwnersRequest request);
        Task<IEnumerable<CompanyPDFieldsEx>> GetCorrectedPDAsync(RatingTypeRequest request);
        Task<IEnumerable<RatingContributionEx>> GetRatingContributionAsync(RatingTypeRequest request);
        Task<IQueryResult<Efir.DataHub.Models.Models.Scoring.NonFinancialIndicatorsResponse>> NonFinancialIndicators(NonFinancialIndicatorsRequest request);
    }
}
