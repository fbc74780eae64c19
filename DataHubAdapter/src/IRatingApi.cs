/*
 * Declares rating queries for companies, securities and sureties: raw ratings, history, tables,
 * service-side aggregates and custom aggregation with many options. Most members are asynchronous
 * and wrap results in IQueryResult, but GetSecurityRatingsAggV2 and GetCompanyRatingsAggV2 are
 * synchronous and return extended responses directly. Depending on the member, companies are
 * addressed by fininst ids, TypedId codes or inns, and securities by fintool ids or isins.
 */
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DataHubAdapter
{
	public interface IRatingApi
	{
		Task<IQueryResult<IEnumerable<CompanyRatingsFields>>> CompanyRatingsAsync(CompanyRatingsRequestExt request);

		Task<IQueryResult<CompanyRatingsAggV2Response>> CompanyRatingsAggV2Async(CompanyRatingsAggV2Request request);

		Task<IQueryResult<IEnumerable<CompanyRatingsHistFieldsEx>>> CompanyRatingsHistAsync(CompanyRatingsHistRequestExt request);

		Task<IQueryResult<IEnumerable<CompanyRatingsTableFields>>> CompanyRatingsTableAsync(CompanyRatingsTableRequest request);

		/// <summary>
		/// The object kind is chosen by ratingObjType, with an id array and a required date range;
		/// RatingsHistoryAsync below returns the same rows from a request and accepts a nullable
		/// token.
		/// </summary>
		Task<IQueryResult<IEnumerable<RatingsHistoryFields>>> GetRatingsHistoryAsync(RatingObjType ratingObjType, long[] ids, DateTime dateFrom, DateTime dateTo);

		Task<IQueryResult<IEnumerable<RatingsHistoryFields>>> RatingsHistoryAsync(RatingsHistoryRequest request, CancellationToken? token = default);

		Task<IQueryResult<IEnumerable<SecurityRatingTableFields>>> SecurityRatingTableAsync(SecurityRatingsTableRequest request);

		Task<IQueryResult<IEnumerable<SecurityRatingsFields>>> SecurityRatingsAsync(SecurityRatingsRequestExt request);

		/// <summary>
		/// Request and response types are both generic; each must derive from its base type and
		/// have a parameterless constructor, so extended types can be passed.
		/// </summary>
		Task<IQueryResult<IEnumerable<TResponse>>> SecurityRatingsHistAsync<TRequest, TResponse>(TRequest request)
			where TRequest : SecurityRatingsHistRequest, new()
			where TResponse : SecurityRatingsHistFields, new();
		Task<IQueryResult<CompanyRatingsAggV2Response>> SuretyRatingsAggV2Async(SuretyRatingsAggV2Request request);

		/// <summary>
		/// Only fininst ids and date are required, and the date may be null; priorityAgency is a
		/// nullable AgencyCode here but a string in the security variants, and scaleCode defaults
		/// to 2.
		/// </summary>
		Task<IQueryResult<IEnumerable<RatingAggCompanyFields>>> CustomAggCompanyAsync(IEnumerable<long> fininstIds, DateTime? date, AggTypeMany aggType = default, IEnumerable<string> ratingCodes = null, AgencyCode? priorityAgency = null,
			UsingTypePriority usingType = default, int? depthInMonths = null, bool atLeastTwoRA = false, int? scaleCode = 2, FreezingType? freezingType = null, string ratingListName = null);

		/// <summary>
		/// The security variant adds useExpectedRatings, and its scale parameter is named
		/// scaleRatioId, which also defaults to 2.
		/// </summary>
		Task<IQueryResult<IEnumerable<RatingAggSecurityFields>>> CustomAggSecurityAsync(IEnumerable<long> fintoolIds, DateTime? date,
			AggTypeMany aggType = default, IEnumerable<string> ratingCodes = null, string priorityAgency = null, UsingTypePriority usingType = default,
			int? depthInMonths = null, int? scaleRatioId = 2, bool useExpectedRatings = false, bool atLeastTwoRA = false, FreezingType? freezingType = null, string ratingListName = null);

		/// <summary>
		/// Also requires role codes and adds a guarantor filter that defaults to its enum default;
		/// it has no useExpectedRatings.
		/// </summary>
		Task<IQueryResult<IEnumerable<RatingAggSecurityByRoleFields>>> CustomAggSecurityByRoleAsync(IEnumerable<long> fintoolIds, DateTime? date, IEnumerable<string> roleCodes,
			AggTypeMany aggType = default, IEnumerable<string> ratingCodes = null, string priorityAgency = null, UsingTypePriority usingType = default,
			int? depthInMonths = null, GuarantorFilter guarantorFilter = default, int? scaleRatioId = 2, bool atLeastTwoRA = false, FreezingType? freezingType = null, string ratingListName = null);

		/// <summary>
		/// Returns the extended response with no IQueryResult; usingType is a string here rather
		/// than UsingTypePriority, and the date is required.
		/// </summary>
		SecurityRatingsAggV2ResponseEx GetSecurityRatingsAggV2(IEnumerable<string> ids, MinMaxAggregationMethod aggType, string usingType, string priorityRa, DateTime date);

		Task<IQueryResult<IEnumerable<CompanyRatingsTableFields>>> GetRatingsCompanyTableAsync(IEnumerable<TypedId> companyIds, DateTime date, string filter = null, string companyName = null);

		/// <summary>
		/// CompanyRatingsAggAsync below takes the same arguments but with a nullable date, and
		/// wraps a list of rows.
		/// </summary>
		CompanyRatingsAggV2ResponseEx GetCompanyRatingsAggV2(IEnumerable<TypedId> codes, MinMaxAggregationMethod aggType, string usingType, string priorityRa, string companyName, DateTime date);

		Task<IQueryResult<IEnumerable<CompanyRatingsAggFieldsEx>>> CompanyRatingsAggAsync(IEnumerable<TypedId> codes, MinMaxAggregationMethod aggType, string usingType, string priorityRa, string companyName, DateTime? date);

		/// <summary>
		/// Surety fintool ids are strings here, unlike the long ids of the custom aggregation
		/// members.
		/// </summary>
		Task<IQueryResult<IEnumerable<SuretyRatingsAggFields>>> SuretyRatingsAggAsync(IEnumerable<string> fintoolids, MinMaxAggregationMethod aggType, string companyName, DateTime date);

		/// <summary>
		/// Table lookups by identifier strings: isins for securities, and inns for companies in the
		/// member below, each on one required date.
		/// </summary>
		Task<IQueryResult<IEnumerable<SecurityRatingTableFields>>> GetSecurityRatingsTableAsync(string[] isins, DateTime date);

		Task<IQueryResult<IEnumerable<CompanyRatingsTableFields>>> GetCompanyRatingsTableAsync(string[] inns, DateTime date);

		Task<IQueryResult<IEnumerable<ListRatingsFields>>> ListRatingsAsync();

        /// <summary>
        /// Differs from the company variant below: scaleCode defaults to 3 rather than 2,
        /// ratingCodes is an array, useExpectedRatings is a nullable bool, and ratingCodes comes
        /// before aggType, so positional calls do not carry over between the two.
        /// </summary>
        Task<IQueryResult<IEnumerable<RatingSecurityByAgenciesFields>>> CustomAggSecurityByAgencyAsync(IEnumerable<long> fintoolIds, DateTime? date, string[] ratingCodes = null, MinMaxAggregationMethod aggType = default, string ratingListName = null, bool? useExpectedRatings = false, int? scaleCode = 3, FreezingType? freezingType = null);

        Task<IQueryResult<IEnumerable<RatingCompanyByAgenciesFields>>> CustomAggCompanyByAgencyAsync(IEnumerable<long> fininstIds, DateTime? date, MinMaxAggregationMethod aggType = default, IEnumerable<string> ratingCodes = null, string ratingListName = null, bool useExpectedRatings = false, int? scaleCode = 2, FreezingType? freezingType = null);

        #region Aggregation dictionaries v2

        /// <summary>
        /// Справочник списков РА.
        /// </summary>
        Task<IQueryResult<IEnumerable<AggregationList>>> AggregationListsAsync();

        /// <summary>
        /// Формирование списка РА с заданным идентификатором на дату.
        /// </summary>
        Task<IQueryResult<IEnumerable<AggregationListFields>>> AggregationListAsync(long id, DateTime? date = default);

        /// <summary>
        /// Список шкал с сопоставлением шкале из DataHub.
        /// </summary>
        Task<IQueryResult<IEnumerable<AggregationScaleMappingFields>>> AggregationScaleRatiosAsync();

        /// <summary>
        /// Формирование шкалы на заданную дату.
        /// </summary>
        /// <param name="id">Id шкалы из DataHub.</param>
        /// <param name="date">Дата среза.</param>
        Task<IQueryResult<IEnumerable<AggregationScaleRatioFields>>> AggregationScaleRatioAsync(int id, DateTime? date = default);

        /// <summary>
        /// Формирование списка шкал на заданную дату
        /// </summary>
        Task<IQueryResult<IEnumerable<ScaleFields>>> ListScalesAsync();
        
        /// <summary>
        /// Cводный список всех значений на дату
        /// </summary>
        Task<IQueryResult<IEnumerable<ScaleValueFields>>> ListScaleValuesAsync(DateTime? date = default);


        #endregion
    }
}
