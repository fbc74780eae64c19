using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2;
using Efir.DataHub.Models.Requests.V2.Rating;
using RennoTra.Models.Ratings;
using RennoTra.Models;

namespace DataHubAdapter.GenericAdapters
{
    /// <summary>
    /// RatingApi.
    /// </summary>
    public class RatingApi : BaseAdapter, IRatingApi
    {
        /// <summary>
        /// Controller name given to the base adapter for this API. Every endpoint path in this
        /// class, such as "CompanyRatings" or "SecurityRatingsAgg_V2", is relative to it.
        /// </summary>
        internal override string Controller => "Rating";

        /// <summary>
        /// Create see <see cref="RatingApi"/>.
        /// </summary>
        /// <param name="adapter">See <see cref="IDataHubAdapter"/>.</param>
        /// <param name="cache">See <see cref="IMemoryCache"/>.</param>
        /// <param name="cancellation">See <see cref="ICancellationSource"/>.</param>
        public RatingApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation) : base(adapter, cache, cancellation)
        {
        }

        /// <summary>
        /// Рейтинги эмитентов FORTS (ВЭБ).
        /// </summary>
        /// <param name="request">see <see cref="CompanyRatingsRequestExt"/>.</param>
        /// <returns>Этот метод возвращает рейтинги эмитентов расчетываемые ВЭБ для фут рынка.</returns>
        public Task<IQueryResult<IEnumerable<CompanyRatingsFields>>> CompanyRatingsAsync(CompanyRatingsRequestExt request)
            => Client.Post<IEnumerable<CompanyRatingsFields>>($"CompanyRatings/{request.Id}", DefaultToken, request);

      

        /// <summary>
        /// Получение рейтингов эмитентов по методике "минимальный рейтинг для каждого эмитента на протяжении определенного периода".
        /// </summary>
        /// <param name="request">See <see cref="CompanyRatingsAggV2Request"/>.</param>
        /// <returns>See <see cref="CompanyRatingsAggV2Response"/>.</returns>
        public Task<IQueryResult<CompanyRatingsAggV2Response>> CompanyRatingsAggV2Async(CompanyRatingsAggV2Request request)
            => Client.Post<CompanyRatingsAggV2Response>($"CompanyRatingsAgg_v2", DefaultToken, request);

        /// <summary>
        /// История изменений рейтингов для выбранных эмитентов и выпусков.
        /// </summary>
        /// <param name="request">see <see cref="CompanyRatingsHistRequestExt"/>.</param>
        /// <returns>Этот метод возвращает историю изменений рейтингов для выбранных эмитентов или выпусков.</returns>
        public Task<IQueryResult<IEnumerable<CompanyRatingsHistFieldsEx>>> CompanyRatingsHistAsync(CompanyRatingsHistRequestExt request)
            => Client.Post<IEnumerable<CompanyRatingsHistFieldsEx>>($"CompanyRatingsHist/{request.Id}", DefaultToken, request);

        /// <summary>
        /// Рейтинговый класс эмитентов (по НРА, АКРА, РАЭКС).
        /// </summary>
        /// <param name="request">see <see cref="CompanyRatingsTableRequest"/>.</param>
        /// <returns>Этот метод возвращает рейтинговый класс и прогноз по рейтингу эмитентов.</returns>
        public Task<IQueryResult<IEnumerable<CompanyRatingsTableFields>>> CompanyRatingsTableAsync(CompanyRatingsTableRequest request)
            => Client.Post<IEnumerable<CompanyRatingsTableFields>>($"CompanyRatingsTable", DefaultToken, request);

        /// <summary>
        /// История изменения рейтингов.
        /// </summary>
        /// <param name="request">see <see cref="RatingsHistoryRequest"/>.</param>
        /// <param name="token">See <see cref="CancellationToken"/>.</param>
        /// <returns>История изменений рейтингов.</returns>
        public Task<IQueryResult<IEnumerable<RatingsHistoryFields>>> RatingsHistoryAsync(RatingsHistoryRequest request, CancellationToken? token = null)
            => Client.Post<IEnumerable<RatingsHistoryFields>>($"RatingsHistory", token ?? DefaultToken, request);

        /// <summary>
        /// История изменения рейтингов.
        /// </summary>
        /// <param name="ratingObjType">See <see cref="RatingObjType"/>.</param>
        /// <param name="ids">Идентификаторы финансовых инструментов или инструментов.</param>
        /// <param name="dateFrom">Дата начала рейтингов.</param>
        /// <param name="dateTo">Дата окончания рейтингов.</param>
        /// <returns>See <see cref="RatingsHistoryFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<RatingsHistoryFields>>> GetRatingsHistoryAsync(RatingObjType ratingObjType,
            long[] ids, DateTime dateFrom, DateTime dateTo)
            => AllPagesFetcher.FetchAsync(ids.PrepareInBatch(batch => new RatingsHistoryRequest
            {
                dateFrom = dateFrom,
                dateTo = dateTo,
                filter = ratingObjType == RatingObjType.Securities
                    ? $"fintoolid in ({batch.Select(v=>v.ToString()).Join(",")})" 
                    : $"fininstid in ({batch.Select(v => v.ToString()).Join(",")}) and (fintoolid = 0 or fintoolid is null)"
            }), req => AllPagesFetcher.FetchAllPages(req,
                page =>
                     RatingsHistoryAsync(page))).ValueOrFail();

        /// <summary>
        /// Возвращает историю изменений об аккредитованных рейтинговых международных агентствах со ссылкой на новость в случаях присвоения рейтингов долевым ценным бумагам и их эмитентам.
        /// </summary>
        /// <param name="request">see <see cref="SecurityRatingsTableRequest"/></param>
        /// <returns>See <see cref="SecurityRatingTableFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<SecurityRatingTableFields>>> SecurityRatingTableAsync(SecurityRatingsTableRequest request)
            => Client.Post<IEnumerable<SecurityRatingTableFields>>($"SecurityRatingTable", DefaultToken, request);

        /// <summary>
        /// Рейтинг финансового инструмента.
        /// </summary>
        /// <param name="request">see <see cref="SecurityRatingsRequestExt"/>.</param>
        /// <returns>See <see cref="SecurityRatingsFields"/>.</returns>
        [Cacheable]
        [CacheExcludeFromKey("filter", "count")]
        public Task<IQueryResult<IEnumerable<SecurityRatingsFields>>> SecurityRatingsAsync(SecurityRatingsRequestExt request) 
            => AddToCache<SecurityRatingsRequestExt, SecurityRatingsFields>(
                $"SecurityRatings/{request.FintoolId}", DefaultToken, request,
                Client.Post<IEnumerable<SecurityRatingsFields>>);

        /// <summary>
        /// История присвоений фин. инструментам кредитных рейтингов.
        /// </summary>
        /// <param name="request">See <see cref="SecurityRatingsHistRequest"/>.</param>
        /// <returns>See <see cref="SecurityRatingsHistFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<TResponse>>> SecurityRatingsHistAsync<TRequest, TResponse>(TRequest request)
            where TRequest : SecurityRatingsHistRequest, new()
            where TResponse : SecurityRatingsHistFields, new()
            => Client.Post<IEnumerable<TResponse>>("SecurityRatingsHist",DefaultToken, request);


        /// <summary>
        /// Получение рейтингов по инструментам по методике "минимальный рейтинг для каждого эмитента на протяжении определённого периода".
        /// </summary>
        /// <param name="request">See <see cref="SuretyRatingsAggV2Request"/>.</param>
        /// <returns>See <see cref="CompanyRatingsAggV2Response"/>.</returns>
        public Task<IQueryResult<CompanyRatingsAggV2Response>> SuretyRatingsAggV2Async(SuretyRatingsAggV2Request request)
            => Client.Post<CompanyRatingsAggV2Response>($"SuretyRatingsAgg_v2", DefaultToken, request);


        /// <summary>
        /// Получения рейтингов эмитентов по методике "минимальный рейтинг для каждого эмитента на протяжении определённого периода".
        /// </summary>
        /// <param name="request">See <see cref="CompanyRatingsAggRequest"/>.</param>
        /// <returns>See <see cref="CompanyRatingsAggFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<CompanyRatingsAggFieldsEx>>> CompanyRatingsAggAsync(IEnumerable<TypedId> codes,
            MinMaxAggregationMethod aggType,
            string usingType, //AssessMont
            string priorityRa, //NRA
            string companyName,
            DateTime? date)
            => AllPagesFetcher.FetchAsync(
                codes.PrepareBatch(25, batch => new CompanyRatingsAggRequest
                {
                    aggType = aggType.ToString().ToUpper(),
                    usingType = usingType,
                    priorityRA = priorityRa,
                    companyName = companyName,
                    date = date,
                    idTypes = batch.Select(v => v.Type).ToArray(),
                    ids = batch.Select(v => v.Id).ToArray(),
                }), request =>
                    Client.Post<IEnumerable<CompanyRatingsAggFieldsEx>>($"CompanyRatingsAgg",DefaultToken, request)).ValueOrFail();

        /// <summary>
        /// Получение рейтингов эмитентов по методике "минимальный рейтинг для каждого эмитента на протяжении определённого периода".
        /// </summary>
        /// <param name="codes">IDs.</param>
        /// <param name="aggType">Method.</param>
        /// <param name="usingType">Фильтр по методике присвоения рейтинга (по умолчанию - AssessOnTime - Как при присвоении рейтинга).</param>
        /// <param name="priorityRa">Приоритетное рейтинговое агентство, активируется если выбран тип AssessOnTime - Как при присвоении рейтинга.</param>
        /// <param name="companyName">Название эмитента.</param>
        /// <param name="date">Дата рейтинга.</param>
        /// <returns>See <see cref="CompanyRatingsAggV2ResponseEx"/>.</returns>
        public CompanyRatingsAggV2ResponseEx GetCompanyRatingsAggV2(IEnumerable<TypedId> codes,
            MinMaxAggregationMethod aggType,
            string usingType, //AssessMont
            string priorityRa, //NRA
            string companyName,
            DateTime date)
        => Task.Run(async () => await GetCompanyRatingsAggV2Async(codes, aggType, usingType, priorityRa, companyName, date)).Result;

        /// <summary>
        /// The result merges the per-batch responses into one object and never throws for a failed
        /// batch. The caller must check Error to tell a partial result from a complete one.
        /// </summary>
        private async Task<CompanyRatingsAggV2ResponseEx> GetCompanyRatingsAggV2Async(IEnumerable<TypedId> codes,
            MinMaxAggregationMethod aggType,
            string usingType,
            string priorityRa,
            string companyName,
            DateTime date)
        {
            // Codes are sent in batches of 25, one request per batch. Unlike the public
            // Task-returning methods, this does not call ValueOrFail, so a failed batch does not
            // discard the batches that succeeded. For example, 60 codes make 3 requests of 25, 25
            // and 10, and each yields its own result.
            var responses = await AllPagesFetcher.FetchAsync(
                codes.PrepareBatch(25, batch => new CompanyRatingsAggV2Request
                {
                    AggType = aggType.ToString().ToUpper(),
                    UsingType = usingType,
                    PriorityRA = priorityRa,
                    CompanyName = companyName,
                    Date = date,
                    Ids = batch.Select(typedId => new CompanyAggIdType { Value = typedId.Id, Type = typedId.Type?.ToUpper() }),
                }), CompanyRatingsAggV2Async);
            // Failed batches are excluded here and are only reported through Error below. Changing
            // this filter would send null Values into the selectors that follow.
            var successResponces = responses.Where(v => v.Success);
            // The first successful batch fixes the reference agg_type. If every batch failed, or
            // the list of codes was empty, this is the type's default value, and the result then
            // holds no companies.
            var agg_type = successResponces.Select(x => x.Value.agg_type).FirstOrDefault();
            // The reference dt comes from the same first successful batch as agg_type. Both values
            // must come from one batch, or the equality filter below could match nothing.
            var dt = successResponces.Select(x => x.Value.dt).FirstOrDefault();
            // Only batches whose agg_type and dt both match the first successful batch are merged.
            // A successful batch that reports a different date or type is dropped without notice
            // and does not set Error. Error carries only the first failed batch's message, so the
            // other failures are not reported.
            return new CompanyRatingsAggV2ResponseEx
            {
                agg_type = agg_type,
                dt = dt,
                companies = successResponces.Where(x => x.Value.agg_type == agg_type && x.Value.dt == dt).SelectMany(x => x.Value.companies),
                Error = responses.FirstOrDefault(r => r.Fail)?.Exception.FullMessage()
            };
        }

        /// <summary>
        /// Рейтинговый класс эмитентов (по НРА, АКРА, РАЭКС).
        /// </summary>
        /// <param name="companyIds"></param>
        /// <param name="filter"></param>
        /// <param name="companyName">Полное или частичное название компании.</param>
        /// <param name="date">Дата присвоения рейтинга</param>
        /// <returns>Рейтинговый класс эмитентов (по НРА, АКРА, РАЭКС).</returns>
        public Task<IQueryResult<IEnumerable<CompanyRatingsTableFields>>> GetRatingsCompanyTableAsync(
            IEnumerable<TypedId> companyIds,
            DateTime date,
            string filter = null, string companyName = null) =>
            AllPagesFetcher.FetchAsync(companyIds.Where(code => code.Id.Is())
                .Select(v => new CompanyId
                {
                    id = v.Id.TrimStart('0'),
                    IdType = v.Type?.ToUpper()
                }).PrepareBatch(25, batch => new CompanyRatingsTableRequest
                {
                    ids = batch,
                    date = date,
                    filter = filter,
                    companyName = companyName
                }), CompanyRatingsTableAsync).ValueOrFail();

        /// <summary>
        /// Recieves aggregated securitity ratings.
        /// </summary>
        /// <param name="ids">FinToolIds, FinInstIds, FinToolIsins, FinInstInns </param>
        /// <param name="aggType">Aggregation type: By Minimum Ratings, By Maximum Ratings.</param>
        /// <param name="usingType">Action filter. AssessOnTime - From the moment a rating was assigned. AssessNow - Current level</param>
        /// <param name="priorityRa">Organization that won't be filtered in favor of AssessOnTime.</param>
        /// <param name="date">Selection date.</param>
        /// <returns>See <see cref="SecurityRatingsAggV2ResponseEx"/>.</returns>
        public SecurityRatingsAggV2ResponseEx GetSecurityRatingsAggV2(IEnumerable<string> ids,
            MinMaxAggregationMethod aggType,
            string usingType,
            string priorityRa,
            DateTime date)
        {
            // This blocks the caller until all batches have finished. The work runs through
            // Task.Run so that the awaits inside do not need the caller's synchronization context.
            // Any exception is raised from Result wrapped in an AggregateException.
            var responses = Task.Run(async () => await SecurityRatingsAggV2Async(ids, aggType, usingType, priorityRa, date)).Result;
            // Only batches with Success set contribute values. Failures still count toward
            // HasErrors through responses.
            var successReponses = responses.Where(v => v.Success);
            // As in the company variant, the first successful batch fixes agg_type. It is the
            // default value when no batch succeeded or ids was empty.
            var agg_type = successReponses.Select(x => x.Value.agg_type).FirstOrDefault();
            // The reference dt is taken from the same first successful batch.
            var dt = successReponses.Select(x => x.Value.dt).FirstOrDefault();
            // Batches whose agg_type or dt differ from the first successful one are left out of
            // instruments. HasErrors reports only that some batch failed, with no message, unlike
            // Error on the company result.
            return new SecurityRatingsAggV2ResponseEx
            {
                agg_type = agg_type,
                dt = dt,
                instruments = successReponses.Where(x => x.Value.agg_type == agg_type && x.Value.dt == dt).SelectMany(x => x.Value.instruments),
                HasErrors = responses.Any(r => r.Fail)
            };
        }

        /// <summary>
        /// Identifiers go in batches of 25, and one result is returned per batch without
        /// ValueOrFail. This lets GetSecurityRatingsAggV2 keep partial data and set HasErrors
        /// itself.
        /// </summary>
        private Task<IEnumerable<IQueryResult<SecurityRatingsAggV2Response>>> SecurityRatingsAggV2Async(IEnumerable<string> ids,
            MinMaxAggregationMethod aggType,
            string usingType,
            string priorityRa,
            DateTime date)
        => AllPagesFetcher.FetchAsync(ids.PrepareBatch(25, batch => new SecurityRatingsAggRequest
        {
            ids = batch.ToArray(),
            aggType = aggType.ToString().ToUpper(),
            date = date,
            priorityRA = priorityRa,
            usingType = usingType
        }), request => Client.Post<SecurityRatingsAggV2Response>($"SecurityRatingsAgg_V2", DefaultToken, request));

        /// <summary>
        /// Агрегированные рейтинги по долевым бумагам
        /// </summary>
        /// <param name="fintoolids">FinToolId list.</param>
        /// <param name="aggType">Aggregation type: By Minimum Ratings, By Maximum Ratings.</param>
        /// <param name="companyName">part of company name.</param>
        /// <param name="date">Selection date.</param>
        /// <returns>See <see cref="SuretyRatingsAggFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<SuretyRatingsAggFields>>> SuretyRatingsAggAsync(IEnumerable<string> fintoolids,
            MinMaxAggregationMethod aggType,
            string companyName,
            DateTime date)
            => AllPagesFetcher.FetchAsync(fintoolids.PrepareBatch(25, batch => new SuretyRatingsAggRequest
            {
                ids = batch,
                aggType = aggType.ToString().ToUpper(),
                companyName = companyName,
                date = date
            }), request =>
                Client.Post<IEnumerable<SuretyRatingsAggFields>>($"SuretyRatingsAgg",DefaultToken,request)).ValueOrFail();
            
        /// <summary>
        /// Согласно таблице прогнозных рейтингов объявленных агентствами ВЭБ, АКРА, НРА, РАЭКС (автоматический вывод рейтингов - Как собственный рейтинг).
        /// </summary>
        /// <param name="inns">Inns.</param>
        /// <param name="date">Date.</param>
        /// <returns>Возвращает данные по прогнозному рейтингу и рейтингу эмитентов.</returns>
        public Task<IQueryResult<IEnumerable<CompanyRatingsTableFields>>> GetCompanyRatingsTableAsync(string[] inns, DateTime date)
            => AllPagesFetcher.FetchAsync(inns.Prepare100Batch(batch => new CompanyRatingsTableRequest
            {
                ids = batch.Select(v => new CompanyId { id = v }),
                date = date,
                count = int.MaxValue
            }), CompanyRatingsTableAsync).ValueOrFail();

        /// <summary>
        /// История изменений об аккредитованных рейтинговых международных агентствах со ссылкой на новость в случаях присвоения рейтингов долевым ценным бумагам и их эмитентам.
        /// </summary>
        /// <param name="isins">Isins.</param>
        /// <param name="date">Date.</param>
        /// <returns>Возвращает историю изменений об аккредитованных рейтинговых международных агентствах.</returns>
        public Task<IQueryResult<IEnumerable<SecurityRatingTableFields>>> GetSecurityRatingsTableAsync(string[] isins, DateTime date)
            => AllPagesFetcher.FetchAsync(isins.Prepare100Batch(batch => new SecurityRatingsTableRequest
            {
                ids = batch,
                date = date,
                filter = "role=0",
                count = int.MaxValue
            }), SecurityRatingTableAsync).ValueOrFail();

        /// <summary>
        /// Получение списка рейтингов.
        /// </summary>
        /// <returns>See <see cref="ListRatingsFields"/>.</returns>
        [Cacheable]
        public Task<IQueryResult<IEnumerable<ListRatingsFields>>> ListRatingsAsync()
            => AddAllToCache<ListRatingsRequest, IEnumerable<ListRatingsFields>>("ListRatings", DefaultToken, new ListRatingsRequest { count = int.MaxValue }, Client.Post<IEnumerable<ListRatingsFields>>);

        /// <summary>
        /// Расчёт рейтингов по эмитентам для заданного пользователем списка рейтингов.
        /// </summary>
        /// <param name="date"></param>
        /// <param name="aggType"></param>
        /// <param name="fininstIds"></param>
        /// <param name="atLeastTwoRA"></param>
        /// <param name="ratingCodes"></param>
        /// <param name="priorityAgency"></param>
        /// <param name="usingType"></param>
        /// <param name="depthInMonths"></param>
        /// <param name="scaleCode"></param>
        /// <param name="freezingType">Тип замораживания. Если не задано - не замороженные.</param>
        /// <param name="ratingListName"></param>
        /// <returns>See <see cref="RatingAggCompanyFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<RatingAggCompanyFields>>> CustomAggCompanyAsync(IEnumerable<long> fininstIds,
            DateTime? date,
            AggTypeMany aggType = AggTypeMany.ByMinimumRatings,
            IEnumerable<string> ratingCodes = null,
            AgencyCode? priorityAgency = null,
            UsingTypePriority usingType = UsingTypePriority.AssessOnTime,
            int? depthInMonths = null,
            bool atLeastTwoRA = false,
            int? scaleCode = 2,
            FreezingType? freezingType = null,
            string ratingListName = null)
            => AllPagesFetcher.FetchAsync(fininstIds.Prepare100Batch(ids => new RatingAggCompanyRequest
            {
                AggType = aggType.ToString().ToUpper(),
                AtLeastTwoRA = atLeastTwoRA,
                Date = date,
                DepthInMonths = depthInMonths,
                FininstIds = ids,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? 0,
                PriorityAgency = priorityAgency?.ToString().ToUpper(),
                UsingType = usingType.ToString(),
                RatingCodes = ratingCodes,
                ScaleCode = scaleCode,
                RatingListName = ratingListName
            }), request => Client.Post<IEnumerable<RatingAggCompanyFields>>("CustomAggCompany", DefaultToken, request)).ValueOrFail();

        /// <summary>
        /// Расчёт рейтингов по долговым бумагам для выбранных пользователем методик.
        /// </summary>
        /// <param name="date"></param>
        /// <param name="fintoolIds"></param>
        /// <param name="aggType"></param>
        /// <param name="ratingCodes"></param>
        /// <param name="priorityAgency"></param>
        /// <param name="usingType"></param>
        /// <param name="depthInMonths"></param>
        /// <param name="useExpectedRatings">По умолчанию данные передача не требуется. Если передать true - то требуется передать и scaleRatioId, поскольку расчёт будет выполнен в шкале, соответствующей выбранной. Также при передаче данного параметра потребуется также передать указание на применяемый список рейтингов.</param>
        /// <param name="scaleRatioId">Если задано значение null - то перевод в числовые значения не будет применяться.</param>
        /// <param name="atLeastTwoRA"></param>
        /// <param name="freezingType">Тип замораживания. Если не задано - не замороженные.</param>
        /// <param name="ratingListName"></param>
        /// <returns>See <see cref="RatingAggSecurityFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<RatingAggSecurityFields>>> CustomAggSecurityAsync(IEnumerable<long> fintoolIds,
            DateTime? date,
            AggTypeMany aggType = AggTypeMany.ByMinimumRatings,
            IEnumerable<string> ratingCodes = null,
            string priorityAgency = null,
            UsingTypePriority usingType = UsingTypePriority.AssessOnTime,
            int? depthInMonths = null,
            int? scaleRatioId = 2,
            bool useExpectedRatings = false,
            bool atLeastTwoRA = false,
            FreezingType? freezingType = null,
            string ratingListName = null)
            => AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new RatingAggSecurityRequest
            {
                FintoolIds = batch,
                Date = date,
                AggType = aggType.ToString().ToUpper(),
                DepthInMonths = depthInMonths,
                PriorityAgency = priorityAgency,
                ScaleRatioId = scaleRatioId,
                UsingType = usingType.ToString(),
                RatingCodes = ratingCodes,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? 0,
                UseExpectedRatings = useExpectedRatings,
                AtLeastTwoRA = atLeastTwoRA,
                RatingListName = ratingListName
            }), req => Client.Post<IEnumerable<RatingAggSecurityFields>>("CustomAggSecurity", DefaultToken, req)).ValueOrFail();

        /// <summary>
        /// Расчёт рейтингов по долговым бумагам для выбранных пользователем методик (с учётом роли).
        /// </summary>
        /// <param name="date"></param>
        /// <param name="fintoolIds"></param>
        /// <param name="roleCodes"></param>
        /// <param name="aggType"></param>
        /// <param name="ratingCodes"></param>
        /// <param name="priorityAgency"></param>
        /// <param name="usingType"></param>
        /// <param name="depthInMonths"></param>
        /// <param name="guarantorFilter"></param>
        /// <param name="scaleRatioId"></param>
        /// <param name="atLeastTwoRA"></param>
        /// <param name="freezingType">Тип замораживания. Если не задано - не замороженные.</param>
        /// <param name="ratingListName"></param>
        /// <returns>See <see cref="RatingAggSecurityByRoleFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<RatingAggSecurityByRoleFields>>> CustomAggSecurityByRoleAsync(IEnumerable<long> fintoolIds,
            DateTime? date,
            IEnumerable<string> roleCodes,
            AggTypeMany aggType = AggTypeMany.ByMinimumRatings,
            IEnumerable<string> ratingCodes = null,
            string priorityAgency = null,
            UsingTypePriority usingType = UsingTypePriority.AssessOnTime,
            int? depthInMonths = null,
            GuarantorFilter guarantorFilter = GuarantorFilter.GetAll,
            int? scaleRatioId = 2,
            bool atLeastTwoRA = false,
            FreezingType? freezingType = null,
            string ratingListName = null)
            => AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new RatingAggSecurityByRoleRequest
            {
                FintoolIds = batch,
                AggType = aggType.ToString().ToUpper(),
                Date = date,
                UsingType = usingType.ToString(),
                PriorityAgency = priorityAgency,
                RatingCodes = ratingCodes,
                RoleCodes = roleCodes,
                ScaleRatioId = scaleRatioId,
                DepthInMonths = depthInMonths,
                GuarantorFilter = guarantorFilter,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? 0,
                AtLeastTwoRA = atLeastTwoRA,
                RatingListName = ratingListName
            }), req => Client.Post<IEnumerable<RatingAggSecurityByRoleFields>>("CustomAggSecurityByRole", DefaultToken, req)).ValueOrFail();

        /// <summary>
        /// Получение данных по рейтингам долговых бумаг в разрезе рейтинговых агентств.
        /// </summary>
        /// <param name="fintoolIds"></param>
        /// <param name="date"></param>
        /// <param name="ratingCodes"></param>
        /// <param name="aggType"></param>
        /// <param name="ratingListName"></param>
        /// <param name="useExpectedRatings"></param>
        /// <param name="scaleCode"></param>
        /// <param name="freezingType">Тип замораживания. Если не задано - не замороженные.</param>
        /// <returns>See <see cref="RatingSecurityByAgenciesFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<RatingSecurityByAgenciesFields>>> CustomAggSecurityByAgencyAsync(
            IEnumerable<long> fintoolIds,
            DateTime? date,
            string[] ratingCodes = null,
            MinMaxAggregationMethod aggType = MinMaxAggregationMethod.ByMinimumRatings,
            string ratingListName = null,
            bool? useExpectedRatings = false,
            int? scaleCode = 3,
            FreezingType? freezingType = null)
            => AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new SecurityRatingByAgenciesRequest
            {
                FintoolIds = batch,
                Date = date,
                RatingCodes = ratingCodes,
                AggType = aggType.ToString().ToUpper(),
                RatingListName = ratingListName,
                UseExpectedRatings = useExpectedRatings,
                ScaleCode = scaleCode,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? 0
            }), r => Client.Post<IEnumerable<RatingSecurityByAgenciesFields>>("CustomAggSecurityByAgency", DefaultToken, r)).ValueOrFail();

        /// <summary>
        /// Получение данных по рейтингам эмитентов в разрезе рейтинговых агентств.
        /// </summary>
        /// <param name="fininstIds"></param>
        /// <param name="date"></param>
        /// <param name="aggType"></param>
        /// <param name="ratingCodes"></param>
        /// <param name="ratingListName"></param>
        /// <param name="useExpectedRatings"></param>
        /// <param name="scaleCode"></param>
        /// <param name="freezingType">Тип замораживания. Если не задано - не замороженные.</param>
        /// <returns>See <see cref="RatingCompanyByAgenciesFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<RatingCompanyByAgenciesFields>>> CustomAggCompanyByAgencyAsync(
            IEnumerable<long> fininstIds,
            DateTime? date,
            MinMaxAggregationMethod aggType = MinMaxAggregationMethod.ByMinimumRatings,
            IEnumerable<string> ratingCodes = null,
            string ratingListName = null,
            bool useExpectedRatings = false,
            int? scaleCode = 2,
            FreezingType? freezingType = null)
            => AllPagesFetcher.FetchAsync(fininstIds.Prepare100Batch(batch => new CompanyRatingByAgenciesRequest
            {
                FininstIds = batch,
                Date = date,
                AggType = aggType.ToString().ToUpper(),
                RatingCodes = ratingCodes,
                RatingListName = ratingListName,
                UseExpectedRatings = useExpectedRatings,
                ScaleCode = scaleCode,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? 0
            }), r => Client.Post<IEnumerable<RatingCompanyByAgenciesFields>>("CustomAggCompanyByAgency", DefaultToken, r)).ValueOrFail();
       
        /// <summary>
        /// Получение перечня списков рейтингов.
        /// </summary>
        /// <returns>Списки рейтингов.</returns>
        public Task<IQueryResult<IEnumerable<AggregationList>>> AggregationListsAsync()
            => AddAllToCache<IRequest, IEnumerable<AggregationList>>("AggregationLists", DefaultToken, null, Client.Post<IEnumerable<AggregationList>>);

        /// <summary>
        /// Получение информации по выбранному списку рейтингов и шкал.
        /// </summary>
        /// <param name="id">Идентификатор списка рейтингов.</param>
        /// <param name="date">Дата. По умолчанию — открытый список.</param>
        /// <returns>Списки рейтингов.См<see cref="AggregationListFields"/>.</returns>
        [Cacheable]
        public Task<IQueryResult<IEnumerable<AggregationListFields>>> AggregationListAsync(long id, DateTime? date = null)
            => AddToCache<AggregationListRequest, AggregationListFields>("AggregationList", DefaultToken, 
                new AggregationListRequest {Id = id, Date = date}, Client.Post<IEnumerable<AggregationListFields>>);


        /// <summary>
        /// Получение информации по выбранной шкале.
        /// </summary>
        /// <param name="id">Идентификатор шкалы рейтингов.</param>
        /// <param name="date">Дата. По умолчанию — открытая шкала.</param>
        /// <returns>Списки рейтингов.См<see cref="AggregationScaleRatioFields"/>.</returns>
        [Cacheable]
        public Task<IQueryResult<IEnumerable<AggregationScaleRatioFields>>> AggregationScaleRatioAsync(int id, DateTime? date = null)
            => AddToCache<AggregationScaleRatioRequest, AggregationScaleRatioFields>("AggregationScaleRatio", DefaultToken,
                new AggregationScaleRatioRequest { Id = id, Date = date }, Client.Post<IEnumerable<AggregationScaleRatioFields>>);

        /// <summary>
        /// Получение отображения <see cref="AgencyCode"/> в рейтингах.
        /// </summary>
        /// <returns>enum <see cref="AgencyCode"/> to <see cref="AggregationScaleMappingFields"/> (шкалы рейтингов).</returns>
        public Task<IQueryResult<IEnumerable<AggregationScaleMappingFields>>> AggregationScaleRatiosAsync()
            => AddAllToCache<IRequest, IEnumerable<AggregationScaleMappingFields>>("AggregationScaleRatios", DefaultToken, null, Client.Post<IEnumerable<AggregationScaleMappingFields>>);


        /// <summary>
        /// Получение списка шкал.
        /// </summary>
        /// <returns>See <see cref="ScaleFields"/>.</returns>
        public Task<IQueryResult<IEnumerable<ScaleFields>>> ListScalesAsync()
            => AddAllToCache<IRequest,IEnumerable<ScaleFields>>("ListScales", DefaultToken, null, Client.Post<IEnumerable<ScaleFields>>);


        /// <summary>
        /// Получение значений шкал.
        /// </summary>
        /// <returns>See <see cref="ScaleValueFields"/>.</returns>
        [Cacheable]
        public Task<IQueryResult<IEnumerable<ScaleValueFields>>> ListScaleValuesAsync(DateTime? date = null)
            => AddToCache<ListScaleValuesRequest, ScaleValueFields>("ListScaleValues", DefaultToken,
                new ListScaleValuesRequest { Date = date }, Client.Post<IEnumerable<ScaleValueFields>>);
    }
}
