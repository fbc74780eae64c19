/*
 * Declares the reference-data queries of the adapter: classifications, enums, exchange and type
 * trees, fields, listings, trading instruments, organizers, dividends, calendars, holidays and
 * category values. Most members are asynchronous and wrap their payload in IQueryResult.
 * GetResidualFaceValueAsync and TimeTableCacheAsync return bare enumerables, and
 * OrganizersByFintoolIds is synchronous with no wrapper. Many members take request objects from
 * the DataHub V2 request models, while others take id lists or a date directly.
 */
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DataHubAdapter
{
	public interface IInfoApi
	{
		Task<IQueryResult<IEnumerable<ClassificationFields>>> ClassificationAsync(ClassificationRequest request);

		Task<IQueryResult<ClassificationCodesResponse>> ClassificationCodesAsync(ClassificationCodesUsage usage);

		Task<IQueryResult<EmissionDocsResponseEx>> EmissionDocsAsync(EmissionDocsRequest request);

		Task<IQueryResult<IEnumerable<CommonClassificationFields>>> EmitentClassificationAsync(CommonClassificationRequest request);

		Task<IQueryResult<IEnumerable<CommonClassificationFields>>> FintoolClassificationAsync(CommonClassificationRequest request);

		Task<IQueryResult<IEnumerable<EnumValuesFields>>> EnumValuesAsync(EnumValuesRequest request);

		Task<IQueryResult<IEnumerable<EnumsFields>>> EnumsAsync();

		Task<IQueryResult<IEnumerable<ExchangeTreeFields>>> ExchangeTreeAsync();

		Task<IQueryResult<IEnumerable<FieldsFieldsEx>>> FieldsAsync(FieldsRequest request);

		Task<IQueryResult<IEnumerable<FintoolConvertationFields>>> FintoolConvertationAsync(FintoolConvertationRequest request);

		Task<IQueryResult<IEnumerable<FintoolListingFieldsEx>>> FintoolListingAsync(FintoolListingRequestEx request);

		/// <summary>
		/// The cancellation token is nullable and defaults to none, so callers that cannot cancel
		/// may omit it.
		/// </summary>
		Task<IQueryResult<IEnumerable<InstrumentsFieldsEx>>> InstrumentsAsync(TradingInstrumentsRequest request, CancellationToken? token = default);

		/// <summary>
		/// Returns the same row type as InstrumentsAsync but is keyed by a list of nullable idIss
		/// values instead of a request object, and takes no token.
		/// </summary>
		Task<IQueryResult<IEnumerable<InstrumentsFieldsEx>>> InstrumentsAsyncByIdIss(IEnumerable<long?> idIss);

		Task<IQueryResult<IEnumerable<ListOrgRolesFields>>> ListOrgRolesAsync();

		Task<IQueryResult<MoneyFlowResponse>> MoneyFlowAsync(MoneyFlowRequestCacheable request);

		/// <summary>
		/// Generic over the row type, which must derive from OrganizersFields and have a
		/// parameterless constructor, so one request shape can fill extended row types.
		/// </summary>
		Task<IQueryResult<IEnumerable<TResponse>>> OrganizersAsync<TResponse>(OrganizersRequest request)
			where TResponse : OrganizersFields, new();

		Task<IQueryResult<IEnumerable<OrganizersByFininstIdFieldsEx>>> OrganizersByFininstIdAsync(IEnumerable<long> fininstids);

		Task<IQueryResult<IEnumerable<OrganizersByFintoolIdEx>>> OrganizersByFintoolIdAsync(IEnumerable<long> fintoolids);

		Task<IQueryResult<IEnumerable<ProfParticipantsFields>>> ProfParticipantsAsync();
        /// <summary>
        /// Single-request form; the batch form that follows returns bare responses and requires a
        /// cancellation token.
        /// </summary>
        Task<IQueryResult<ResidualFaceValueResponse>> ResidualFaceValueAsync(ResidualFaceValueRequest request);
        /// <summary>
        /// Остаточная номинальная стоимость по каждому запросу пакета (без ответов на неуспешные запросы)
        /// </summary>
        Task<IEnumerable<ResidualFaceValueResponse>> GetResidualFaceValueAsync(IEnumerable<ResidualFaceValueRequest> requests, CancellationToken cancellationToken);
        Task<IQueryResult<IEnumerable<SecuritiesFields>>> SecuritiesAsync();

		Task<IQueryResult<IEnumerable<ShareDividendFields>>> ShareDividendAsync(ShareDividendRequestExt request);

		Task<IQueryResult<IEnumerable<TypeTreeFields>>> TypeTreeAsync();

		Task<IQueryResult<IEnumerable<TimeTableFields>>> CalendarAsync(CalendarRequest request);

		/// <summary>
		/// The only synchronous member here: it returns organizers directly for the given fintool
		/// ids filtered by role ids.
		/// </summary>
		IEnumerable<OrganizersFields> OrganizersByFintoolIds(IEnumerable<long> fintoolIds, IEnumerable<long> roles);

		Task<IQueryResult<IEnumerable<HolidaysFields>>> HolidaysAsync(HolidaysRequest request);

		Task<IQueryResult<IEnumerable<CountryClassificationFields>>> CountryClassificationAsync(CountryClassificationRequest request);

		/// <summary>
		/// Category type ids may be omitted and default to null; the fintool variant below mirrors
		/// this signature.
		/// </summary>
		Task<IQueryResult<IEnumerable<EmitentCategoryValueFields>>> EmitentCategoryValueAsync(IEnumerable<long> fininstIds, IEnumerable<int> categoryTypeIds = null);

		Task<IQueryResult<IEnumerable<FintoolCategoryValueFields>>> FintoolCategoryValueAsync(IEnumerable<long> fintoolIds, IEnumerable<int> categoryTypeIds = null);

		Task<IQueryResult<IEnumerable<TimeTableV2FieldsEx>>> CalendarV2Async(CalendarV2Request request);

		/// <summary>
		/// Платёжный календарь для кэша: по инструментам (null - по всем) и типам событий (null - по всем),
		/// с событиями начиная с даты последнего обновления (null - все)
		/// </summary>
		Task<IEnumerable<TimeTableV2FieldsEx>> TimeTableCacheAsync(IEnumerable<long> fintoolIds, IEnumerable<string> eventTypes, DateTime? updateDate);

		/// <summary>
		/// Takes one required delete date rather than a date range.
		/// </summary>
		Task<IQueryResult<IEnumerable<DeletedSecuritiesFields>>> DeletedSecuritiesAsync(DateTime deleteDate);

		Task<IQueryResult<IEnumerable<BaseFuturesListFieldsEx>>> BaseFuturesListAsync();
	}
}
