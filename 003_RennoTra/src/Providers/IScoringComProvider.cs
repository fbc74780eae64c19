/*
 * Declares asynchronous scoring and company-analysis queries. These cover owner lists and graphs,
 * CompanyPDFieldsEx rows, rating contributions, custom scoring calculation and its results, and
 * non-financial indicators. The multi-company queries take TypedId arrays. The list, risk-factor,
 * court-case, grade and non-financial members take a single TypedId.
 */
namespace RennoTra.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using RennoTra.Models;
    using Efir.DataHub.Models;
    using Efir.DataHub.Models.Models.CustomScoring;
    using Efir.DataHub.Models.Models.Emitent;
    using Efir.DataHub.Models.Models.Report;

    public interface IScoringComProvider
    {
        /// <summary>
        /// Both owner queries share three cutoff thresholds that default to zero.
        /// </summary>
        Task<IEnumerable<MainOwnerOwner>> GetCompanyOwnersAsync(TypedId[] companyCodes, double cutoffSharepart = 0, double cutoffRating = 0, double cutoffScoring = 0);

        Task<IEnumerable<MainOwnerGraph>> GetCompanyOwnersGraphAsync(TypedId[] companyCodes, double cutoffSharepart = 0, double cutoffRating = 0, double cutoffScoring = 0);

        /// <summary>
        /// Both this query and GetRatingContributionAsync take an optional ShareholderSupportType
        /// that defaults to null.
        /// </summary>
        Task<IEnumerable<CompanyPDFieldsEx>> GetCorrectedPDAsync(TypedId[] companyCodes, ShareholderSupportType? ratingType = null);

        Task<IEnumerable<RatingContributionSection>> GetRatingContributionAsync(TypedId[] companyCodes, ShareholderSupportType? ratingType = null);

        Task<IEnumerable<CustomReportStatusFields>> GetCalculationStatusAsync(string filter);

        Task<CustomScoringCalculateResponse> CalculateCustomScoringAsync(TypedId[] companyCodes, ScoringSource source, bool extended);

        /// <summary>
        /// Both result getters take a calculationId string together with the companies, an optional
        /// date and a ScoringSource, the same source type that CalculateCustomScoringAsync takes.
        /// </summary>
        Task<IEnumerable<CustomScoringFields>> GetCustomScoringAsync(string calculationId, TypedId[] companyCodes, System.DateTime? date, ScoringSource source);

        Task<IEnumerable<CustomScoringExtFields>> GetCustomScoringExtAsync(string calculationId, TypedId[] companyCodes, System.DateTime? date, ScoringSource source);

        Task<IEnumerable<NonFinancialIndicatorsList>> GetCompanyListsAsync(TypedId companyTypedId);

        Task<IEnumerable<NonFinancialIndicatorsRiskFactor>> GetCompanyRiskFactorsAsync(TypedId companyTypedId);

        Task<IEnumerable<NonFinancialIndicatorsCourtCases>> GetCompanyCourtCasesAsync(TypedId companyTypedId);

        Task<IEnumerable<GradeStats>> GetGradeStatsAsync(TypedId companyTypedId);

        Task<IEnumerable<NonFinancialFactors>> GetNonFinancialFactorsAsync(TypedId companyTypedId);
    }
}
