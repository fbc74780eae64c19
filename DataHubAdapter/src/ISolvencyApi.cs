/*
 * Declares asynchronous rating and solvency queries: aggregation list references, counterparties,
 * licenses, aggregated company and security ratings, per-agency and per-role breakdowns, and
 * rating scales with their values. Each result comes wrapped in an IQueryResult. Methods that take
 * a request object are paired with V2 methods that take identifiers, date, rating list name, scale
 * code and freezing type as separate parameters. The four using aliases bind those field type
 * names to the Solvency namespace, so they resolve there even though the Rating namespace is also
 * imported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Models.Solvency;
using RatingAggCompanyFields = Efir.DataHub.Models.Models.Solvency.RatingAggCompanyFields;
using RatingAggSecurityFields = Efir.DataHub.Models.Models.Solvency.RatingAggSecurityFields;
using ScaleFields = Efir.DataHub.Models.Models.Solvency.ScaleFields;
using ScaleValueFields = Efir.DataHub.Models.Models.Solvency.ScaleValueFields;
using Efir.DataHub.Models.Requests.V2.Rating;
using Efir.DataHub.Models.Requests.V2.Solvency;
using RennoTra.Models;

namespace DataHubAdapter
{
    public interface ISolvencyApi
    {
        /// <summary> Словарь "Ссылки на списки рейтингов" </summary>
        Task<IQueryResult<IEnumerable<AggregationList>>> AggregationListsAsync();

        /// <summary>Выборка данных по контрагентам с возможностью затребовать список рейтингов </summary>
        Task<IQueryResult<IEnumerable<CounterpartyFieldsEx>>> CounterpartyAsync(CounterpartyRequest request);
        /// <summary>
        /// Selects licenses by the criteria in the request object.
        /// </summary>
        Task<IQueryResult<IEnumerable<LicenseFieldsEx>>> LicensesAsync(LicensesRequest request);

        /// <summary> Агрегированные рейтинги контрагентов и их групп </summary>
        Task<IQueryResult<IEnumerable<RatingAggCompanyFields>>> RatingAggCompanyAsync(RatingAggCompanyRequest request);

        /// <summary> Агрегированные рейтинги бумаг и их выпусков </summary>
        Task<IQueryResult<IEnumerable<RatingAggSecurityFields>>> RatingAggSecurityAsync(
            RatingAggSecurityRequest request);

        /// <summary>
        /// Gives security ratings broken down by role; RatingAggSecurityByRoleV2Async is the form
        /// that takes a parameter list.
        /// </summary>
        Task<IQueryResult<IEnumerable<RatingAggSecurityByRoleFieldsEx>>> RatingAggSecurityByRoleAsync(
            RatingAggSecurityByRoleRequest request);

        /// <summary> Выбор шкал рейтингов </summary>
        Task<IQueryResult<IEnumerable<ScaleFields>>> RatingScalesAsync(ListScalesRequest request);

        /// <summary> Выбор значений рейтинговых шкал </summary>
        Task<IQueryResult<IEnumerable<ScaleValueFields>>> RatingScaleValuesAsync(ListScaleValuesRequest request);

        /// <summary>
        /// Gives company ratings per agency; RatingAggCompanyByAgencyV2Async is the form that takes
        /// a parameter list.
        /// </summary>
        Task<IQueryResult<IEnumerable<RatingCompanyByAgenciesFieldsEx>>> RatingAggCompanyByAgencyAsync(
            CompanyRatingByAgenciesRequest request);

        /// <summary>
        /// Gives security ratings per agency; RatingAggSecurityByAgencyV2Async is the form that
        /// takes a parameter list.
        /// </summary>
        Task<IQueryResult<IEnumerable<RatingSecurityByAgenciesFieldsEx>>> RatingAggSecurityByAgencyAsync(
            SecurityRatingByAgenciesRequest request);
        /// <summary>
        /// Company ids go in fininstIds. atLeastTwoRA is a required flag, while date, scaleCode and
        /// freezingType are nullable.
        /// </summary>
        Task<IQueryResult<IEnumerable<RatingAggCompanyFieldsEx>>> RatingAggCompanyV2Async(
            IEnumerable<long> fininstIds,
            DateTime? date,
            string ratingListName,
            int? scaleCode,
            bool atLeastTwoRA,
            FreezingType? freezingType
        );

        /// <summary>
        /// Here aggType and ratingCodes come before ratingListName, unlike in
        /// RatingAggCompanyV2Async.
        /// </summary>
        Task<IQueryResult<IEnumerable<RatingCompanyByAgenciesFieldsEx>>> RatingAggCompanyByAgencyV2Async(
            IEnumerable<long> fininstIds,
            DateTime? date,
            string aggType,
            IEnumerable<string> ratingCodes,
            string ratingListName,
            int? scaleCode,
            FreezingType? freezingType);

        /// <summary>
        /// Has the same leading parameters as RatingAggCompanyV2Async but is keyed by fintoolIds,
        /// with useExpectedRatings added last.
        /// </summary>
        Task<IQueryResult<IEnumerable<RatingAggSecurityFieldsEx>>> RatingAggSecurityV2Async(
            IEnumerable<long> fintoolIds,
            DateTime? date,
            string ratingListName,
            int? scaleCode,
            bool atLeastTwoRA,
            FreezingType? freezingType,
            bool useExpectedRatings
            );

        /// <summary>
        /// useExpectedRatings comes before scaleCode here, not last as in RatingAggSecurityV2Async,
        /// so positional arguments must follow this exact order.
        /// </summary>
        Task<IQueryResult<IEnumerable<RatingSecurityByAgenciesFieldsEx>>> RatingAggSecurityByAgencyV2Async(
            IEnumerable<long> fintoolIds,
            DateTime? date,
            string aggType,
            IEnumerable<string> ratingCodes,
            string ratingListName,
            bool useExpectedRatings,
            int? scaleCode,
            FreezingType? freezingType
        );
        /// <summary>
        /// Takes the parameter list of RatingAggSecurityV2Async without useExpectedRatings.
        /// </summary>
        Task<IQueryResult<IEnumerable<RatingAggSecurityByRoleFieldsEx>>> RatingAggSecurityByRoleV2Async(
            IEnumerable<long> fintoolIds,
            DateTime? date,
            string ratingListName,
            int? scaleCode,
            bool atLeastTwoRA,
            FreezingType? freezingType
        );
    }
}
