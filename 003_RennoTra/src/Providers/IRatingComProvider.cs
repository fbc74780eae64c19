/*
 * Declares the rating contracts: rating-history queries, aggregated ratings for securities and
 * companies, per-agency ratings, rating-code validation, and the aggregation lists and scales that
 * aggregation works with. Instruments and companies are passed as TypedId values, and rating codes
 * mostly as plain strings. IRatingsProvider is a second, narrower contract. It builds requests
 * from a CallInfo call, checks and converts rating codes on IRatingsRequest objects, and fetches
 * data. IRatingsRequest carries the bond and company rating code arrays that those checks read.
 */
namespace RennoTra.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using RennoTra.Models;
    using RennoTra.Models.Ratings;
    using Efir.DataHub.Models;
    using Efir.DataHub.Models.Requests.V2.Rating;

    /// <summary>
    /// Every member except ApplyFinalAgg and CreateRatingsHistoryRequest returns a Task, so callers
    /// await the result; those two return their results directly.
    /// </summary>
    public interface IRatingComProvider
    {
        /// <summary>
        /// Takes sort as a plain int, unlike CreateRatingsHistoryRequest, which takes a
        /// RatingsHistorySortOrder; dateTo may be null, and the optional filter and code arrays
        /// default to null.
        /// </summary>
        Task<IEnumerable<Efir.DataHub.Models.Models.Rating.RatingsHistoryFields>> RatingsHistoryAsync(DateTime dateFrom, DateTime? dateTo, int sort,
            RatingObjType ratingObjType, bool including_gov_org, string[] ratingFilter = null, TypedId[] fintoolCodes = null, TypedId[] companyCodes = null);

        /// <summary>
        /// Maps one ratingValue of the rating identified by ratingId to an integer level; date is
        /// optional and defaults to null.
        /// </summary>
        Task<int> GetRatingLevelAsync(int ratingId, string ratingValue, DateTime? date = null);

        /// <summary>
        /// Has the widest set of options in this contract. By default it aggregates with
        /// AggTypeMany.Maximum over all usings, on scale ratio 3, with rating list "1" and
        /// GuarantorFilter.All. The remaining options default to null or false.
        /// </summary>
        Task<IEnumerable<RatingAggRoleForSecurityResult>> GetRatingAggByRoleForSecurityAsync(TypedId[] securityTypedIds, DateTime? date = null, string[] ratingCodes = null, AgencyCode? priorityAgencyCode = null, UsingTypePriority usingType = UsingTypePriority.All,
            AggTypeMany aggMethod = AggTypeMany.Maximum, string[] roleCodes = null, int scaleRatioId = 3, int? depthRelevance = null, Efir.DataHub.Models.Models.Rating.GuarantorFilter guarantorFilter = Efir.DataHub.Models.Models.Rating.GuarantorFilter.All,
            bool getInstrRating = false, FreezingType? freezingType = null, bool useExpectedRatings = false, bool atLeastTwoRA = false, string ratingList = "1");

        /// <summary>
        /// Takes the output of GetRatingAggByRoleForSecurityAsync together with instrument and
        /// rating identifiers and returns the extended result type; engRoles defaults to false.
        /// </summary>
        Task<IEnumerable<RatingAggRoleForSecurityResultEx>> ExtendRatingAggByRoleForSecurityAsync(IEnumerable<RatingAggRoleForSecurityResult> result, TypedId[] instrumentTypedIds, TypedId[] ratingTypedIds, bool engRoles = false);

        /// <summary>
        /// Works on an already extended result rather than fetching data, with the
        /// final-aggregation switch, the aggregation type and the requested identifiers all passed
        /// explicitly.
        /// </summary>
        IEnumerable<RatingAggRoleForSecurityResultEx> ApplyFinalAgg(IEnumerable<RatingAggRoleForSecurityResultEx> result, bool finalAgg, AggTypeMany aggType, TypedId[] requestedIds);
        /// <summary>
        /// Builds the request object without sending it. Sort defaults to DefaultByActionType when
        /// no order is given.
        /// </summary>
        /// <summary>
        /// Sends a request made by CreateRatingsHistoryRequest and collects all its pages.
        /// </summary>
        Task<DataHubAdapter.IQueryResult<IEnumerable<Efir.DataHub.Models.Models.Rating.RatingsHistoryFields>>> GetRatingsHistory(RatingsHistoryRequest request);

        /// <summary>
        /// Shares the date, filter and code parameters of RatingsHistoryAsync but also accepts
        /// roleFilter, and takes the rating object type as its first argument.
        /// </summary>
        RatingsHistoryRequest CreateRatingsHistoryRequest(RatingObjType ratingObjType, DateTime dateFrom, DateTime? dateTo, bool including_gov_org,
            string[] ratingFilter, TypedId[] fintoolCodes = null, string[] roleFilter = null, TypedId[] companyCodes = null,
            RatingsHistorySortOrder sort = RatingsHistorySortOrder.DefaultByActionType);

        /// <summary>
        /// Defaults to MinMaxAggregationMethod.Minimum across agencies, rating list "1" and
        /// getCompanyAggRating true, with no depth, scale, priority agency or freezing limit unless
        /// one is given.
        /// </summary>
        Task<IEnumerable<CompanyAggRatings>> GetCompanyAggRatingsByAgencyAsync(TypedId[] companyIds,
            DateTime? date = null, string[] ratingCodes = null,
            MinMaxAggregationMethod aggDir = MinMaxAggregationMethod.Minimum, AgencyCode? priorityAgency = null, UsingTypePriority usingType = UsingTypePriority.All,
            int? depthInMonths = null, bool atLeastTwoRA = false, int? scaleCode = null, FreezingType? freezingType = null, bool getCompanyAggRating = true, string ratingList = "1");

        /// <summary>
        /// Takes the same core inputs as GetCompanyAggRatingsByAgencyAsync, but every argument is
        /// required, and it has no priority agency, using type, depth or two-agency options.
        /// </summary>
        Task<IEnumerable<CompanyAggRatings>> GetCompanyAggRatingsByAgencyForComAsync(TypedId[] companyTypedIds, DateTime? date, string[] ratingCodes,
            MinMaxAggregationMethod aggType, int? scaleCode, FreezingType? freezingType, string ratingList);

        /// <summary>
        /// Aggregates per agency for instruments, defaulting to the minimum, scale code 3 and
        /// rating list "1"; useExpectedRatings is off unless set.
        /// </summary>
        Task<IEnumerable<RatingAggSecurityResult>> GetSecurityAggRatingsByAgencyAsync(TypedId[] instrumentCodes, DateTime? date = null, string[] ratingCodes = null,
            MinMaxAggregationMethod minMax = MinMaxAggregationMethod.Minimum, bool useExpectedRatings = false, int scaleCode = 3,
            FreezingType? freezingType = null, string ratingList = "1");

        /// <summary>
        /// Queries one company at a required date rather than an array of identifiers.
        /// </summary>
        Task<IEnumerable<Efir.DataHub.Models.Models.Rating.CompanyRatingsFields>> GetCompanyRatingsAsync(TypedId companyId, DateTime date, string[] ratings);

        /// <summary>
        /// filter is a required string, while companyName is optional and defaults to null.
        /// </summary>
        Task<IEnumerable<CompanyRatingsTableFieldsEx>> GetCompanyRatingsTableAsync(TypedId[] companyIds, DateTime date, string filter, string companyName = null);
        /// <summary>
        /// Aggregates ratings per company, defaulting to the maximum, scale code 3 and zero months
        /// of depth; saveDuplicates defaults to false.
        /// </summary>
        Task<IEnumerable<RatingAggCompanyResult>> GetRatingAggCompanyAsync(TypedId[] companyTypedIds, DateTime? date = null, string[] ratingCodes = null, AgencyCode? priorityRA = null,
            UsingTypePriority usingType = UsingTypePriority.All, AggTypeMany aggType = AggTypeMany.Maximum, int scaleCode = 3, int depthInMonths = 0, FreezingType? freezingType = null, bool atLeastTwoRA = false, string ratingList = "1", bool saveDuplicates = false);

        /// <summary>
        /// Security counterpart of GetRatingAggCompanyAsync with matching defaults; it adds
        /// useExpectedRatings and has no saveDuplicates.
        /// </summary>
        Task<IEnumerable<RatingAggSecurityResult>> GetRatingAggSecurityAsync(TypedId[] securityTypedIds, DateTime? date = null, string[] ratingCodes = null,
            AgencyCode? priorityRA = null, UsingTypePriority usingType = UsingTypePriority.All, AggTypeMany aggType = AggTypeMany.Maximum, int scaleCode = 3, int depthInMonths = 0,
            FreezingType? freezingType = null, bool useExpectedRatings = false, bool atLeastTwoRA = false, string ratingList = "1");

        /// <summary>
        /// Here roles is a string array, whereas IRatingsProvider.GetSecurityRatingsAsync takes
        /// CompanyFlags in the same position.
        /// </summary>
        Task<IEnumerable<RatingValue>> GetSecurityRatingsAsync(TypedId instrumentTypedId, DateTime date, string[] bondRatings, string[] companyRatings, string[] roles);

        /// <summary>
        /// hasAggType and returnIfNotFound both default to true.
        /// </summary>
        Task<IEnumerable<ListRatingsFieldsEx>> GetValidRatingsAsync(IEnumerable<string> ratings, RatingObjType ratingObjType, bool hasAggType = true, bool returnIfNotFound = true);

        /// <summary>
        /// Takes rating codes as an array together with the object type and has no optional flags,
        /// unlike GetValidRatingsAsync.
        /// </summary>
        Task<IEnumerable<ListRatingsFieldsEx>> ValidateRatingCodes(string[] ratingCodes, RatingObjType ratingObjType);

        /// <summary>
        /// Both aggregation-list members default to RatingObjType.All and no date.
        /// </summary>
        Task<IEnumerable<Efir.DataHub.Models.Models.Rating.AggregationList>> GetAggregationListsAsync(RatingObjType ratingObjType = RatingObjType.All, DateTime? date = null);

        /// <summary>
        /// Returns AggregationListFieldsReduced rows rather than AggregationList objects.
        /// </summary>
        Task<IEnumerable<AggregationListFieldsReduced>> GetAggregationListsCompositionAsync(RatingObjType ratingObjType = RatingObjType.All, DateTime? date = null);

        /// <summary>
        /// Selects one aggregation list by its long id, with an optional date.
        /// </summary>
        Task<IEnumerable<Efir.DataHub.Models.Models.Rating.AggregationListFields>> GetAggregationListAsync(long id, DateTime? date = null);

        Task<IEnumerable<Efir.DataHub.Models.Models.Rating.AggregationScaleMappingFields>> GetScaleRatiosAsync();

        /// <summary>
        /// GetScaleRatiosAsync takes no arguments, while this map variant takes an optional date.
        /// </summary>
        Task<IEnumerable<AggregationScaleRatioFieldsEx>> GetScaleRatiosMapAsync(DateTime? date = null);

        /// <summary>
        /// Takes an int id, and date must be passed even though it may be null.
        /// </summary>
        Task<IEnumerable<AggregationScaleRatioFieldsEx>> GetScaleRatioAsync(int id, DateTime? date);

        Task<IEnumerable<Efir.DataHub.Models.Models.Rating.ScaleFields>> GetScalesAsync();

        /// <summary>
        /// Only the value list takes a date; GetScalesAsync takes none.
        /// </summary>
        Task<IEnumerable<Efir.DataHub.Models.Models.Rating.ScaleValueFields>> GetScaleValuesAsync(DateTime? date = null);

        /// <summary>
        /// hasAggType defaults to true, as in GetValidRatingsAsync.
        /// </summary>
        Task<IEnumerable<ListRatingsFieldsEx>> GetRatingsAsync(RatingObjType ratingObjType, bool hasAggType = true);

        /// <summary>
        /// Метод запрашивает последние рейтинговые действия по инструментам и кредитным организациям меньше даты из справочника рейтингов.
        /// При возможности берет данные из кэша и дозапрашивает их с сервера.
        /// </summary>
        /// <param name="instrCodes">Идентификаторы фин.инструментов</param>
        /// <param name="orgCodes">Идентификаторы кредитных организаций</param>
        /// <param name="ratingCodes">Коды рейтингов</param>
        /// <param name="beforeDate">Дата, до которой необходимо отобрать рейтинговые дейтсвия</param>
        /// <param name="existingRatings">Кэш с уже имеющимися данными</param>
        Task<IEnumerable<Efir.DataHub.Models.Models.Rating.RatingsHistoryFields>> GetLastRatingActions(TypedId[] instrCodes, TypedId[] orgCodes, string[] ratingCodes,
            DateTime? beforeDate,
            IEnumerable<Efir.DataHub.Models.Models.Rating.RatingsHistoryFields> existingRatings);
    }

    /// <summary>
    /// Its GetCompanyRatingsAsync has the same signature as the one in IRatingComProvider.
    /// </summary>
    public interface IRatingsProvider
    {
        Task<IEnumerable<Efir.DataHub.Models.Models.Rating.CompanyRatingsFields>> GetCompanyRatingsAsync(TypedId companyId, DateTime date, string[] ratings);

        /// <summary>
        /// Follows the Try pattern: the built request comes back through the out parameter,
        /// alongside a success flag.
        /// </summary>
        bool TryCreateRequest(global::Common.CallInfo call, out InstrumentRatingsRequest request);

        Task<IEnumerable<ListRatingsFieldsEx>> GetRatingsExAsync();

        Task<IEnumerable<RatingValue>> GetSecurityRatingsAsync(TypedId instrumentTypedId, DateTime date, string[] bondRatings, string[] companyRatings, CompanyFlags roles);

        Task<IEnumerable<RatingValue>> GetDataAsync(InstrumentRatingsRequest request);

        /// <summary>
        /// The tuple elements are unnamed: a bool, a string and a sequence of strings.
        /// </summary>
        Task<(bool, string, IEnumerable<string>)> CheckRatings(IRatingsRequest request);

        Task ConvertToUserIds(IRatingsRequest request);

        /// <summary>
        /// usingType and priorityRa are strings here, whereas IRatingComProvider takes
        /// UsingTypePriority and AgencyCode values for the same options.
        /// </summary>
        Task<IEnumerable<CompanyRatingsAggFieldsEx>> GetCompanyRatingsAggAsync(
            IEnumerable<TypedId> codes,
            MinMaxAggregationMethod aggType,
            string usingType,
            string priorityRa,
            string companyName,
            DateTime? date);

        /// <summary>
        /// Takes one company, a required date range and a sort type.
        /// </summary>
        Task<IEnumerable<CompanyRatingsHistFieldsEx>> GetCompanyRatingsHistAsync(
            TypedId companyId,
            DateTime dateFrom,
            DateTime dateTo,
            string[] ratings,
            CompanyRatingsHistSortType sortType);

        /// <summary>
        /// Unlike GetCompanyRatingsHistAsync, takes several companies, an optional end date and
        /// rating codes given as TypedId values.
        /// </summary>
        Task<IEnumerable<CompanyRatingsHistoryFieldsEx>> GetCompanyRatingsHistoryAsync(TypedId[] companyTypedIds, DateTime dateFrom, DateTime? dateTo = null, TypedId[] ratingCodes = null);
    }

    /// <summary>
    /// Both rating code arrays are readable and writable, and CheckRatings and ConvertToUserIds
    /// receive requests through this type.
    /// </summary>
    public interface IRatingsRequest
    {
        string[] BondRatings { get; set; }

        string[] CompanyRatings { get; set; }
    }
}
