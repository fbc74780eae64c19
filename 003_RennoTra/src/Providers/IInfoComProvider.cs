/*
 * Declares the asynchronous lookup contract for reference data keyed mostly by TypedId: organizers
 * by role, classification codes, professional participants, listings, id checks, reference
 * parameters, categories, enum values and holidays. Every member returns a task except
 * GetProfParticipantTypes. GetOrganizersAsync receives a pair of dictionaries already found in a
 * cache together with a query delegate. GetClassificationDataAsync receives the typed cache
 * itself. For both, the caller supplies the cache side of the lookup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.Risk;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IInfoComProvider
    {
        /// <summary>
        /// FintoolByRoleAsync and CompanyByRoleAsync mirror each other. The first is given company
        /// ids and the second instrument ids, and both take the same string array of roles.
        /// </summary>
        Task<IEnumerable<OrganizersFieldsEx>> FintoolByRoleAsync(TypedId[] companyIds, string[] roles);

        Task<IEnumerable<OrganizersByFintoolIdForCom>> CompanyByRoleAsync(TypedId[] instrumentIds, string[] roles);

        Task<IEnumerable<ClassificationCodes>> ClassificationCodesAsync(ClassificationType? classificationType);

        /// <summary>
        /// The emitent and fintool classification variants share one shape: an id array, numeric
        /// classification codes, and an optional date range whose bounds default to null.
        /// </summary>
        Task<IEnumerable<CommonClassificationFields>> GetEmitentClassificationCodesAsync(TypedId[] codes,long[] classificationCodes,DateTime? dateFrom = null, DateTime? dateTo = null);

        Task<IEnumerable<CommonClassificationFields>> GetFintoolClassificationCodesAsync(TypedId[] codes,long[] classificationCodes,DateTime? dateFrom = null, DateTime? dateTo = null);

        /// <summary>
        /// GetProfParticipantsAsync and GetLastProfParticipantsAsync take the same optional date
        /// and participant type id, both defaulting to null.
        /// </summary>
        Task<IEnumerable<ProfParticipantsFields>> GetProfParticipantsAsync(DateTime? date = null, int? participantTypeId = null);

        Task<IEnumerable<ProfParticipantsFields>> GetLastProfParticipantsAsync(DateTime? date = null, int? participantTypeId = null);

        /// <summary>
        /// The result is a plain enumerable rather than a task, so callers get it without awaiting.
        /// </summary>
        IEnumerable<ProfParticipantType> GetProfParticipantTypes();

        /// <summary>
        /// Accepts any enumerable of TypedId rather than an array. date defaults to null and
        /// withStat to false.
        /// </summary>
        Task<IEnumerable<FintoolListingFieldsEx>> FintoolListingAsync(IEnumerable<TypedId> instrumentTypedIds, DateTime? date = null, bool withStat = false);

        /// <summary>
        /// CheckInstrumentIdsAsync and CheckCompanyIdsAsync return generic CheckObjectResult
        /// records. The similarly named CheckInstrumentsIdsAsync and CheckCompaniesIdsAsync return
        /// cache find results instead, so pick by return type, not just by name.
        /// </summary>
        Task<IEnumerable<CheckObjectResult>> CheckInstrumentIdsAsync(TypedId[] codes);

        Task<IEnumerable<CheckObjectResult>> CheckCompanyIdsAsync(TypedId[] codes);

        Task<IEnumerable<SelectFintoolCacheFindResult>> CheckInstrumentsIdsAsync(TypedId[] codes);

        Task<IEnumerable<EmitentsCacheFindResult>> CheckCompaniesIdsAsync(TypedId[] codes);

        /// <summary>
        /// Returns EmitentsCacheFieldsEx, while the instrument counterpart returns
        /// SelectFintoolCacheFieldsEx.
        /// </summary>
        Task<IEnumerable<EmitentsCacheFieldsEx>> GetCompaniesReferenceParamsAsync(TypedId[] typedIds);

        /// <summary>
        ///  Получение мастер-параметров инструментов по HubIds
        /// </summary>
        /// <param name="typedIds">массив HubIds</param>
        /// <returns>Мастез-параметры инструментов</returns>
        Task<IEnumerable<SelectFintoolCacheFieldsEx>> GetInstrumentReferenceParamsAsync(TypedId[] typedIds);

        /// <summary>
        ///  Получение мастер-параметров инструментов по фильтру
        /// </summary>
        /// <param name="filter">исключительно ExpressionFilter</param>
        /// <returns>Мастез-параметры инструментов</returns>
        Task<IEnumerable<FintoolFieldsReduced>> GetInstrumentReferenceParamsByFilterAsync(FilterExpr filter);

        /// <summary>
        ///  Признак Код перестраховщика из de.Organization
        /// </summary>
        /// <param name="typedId">HubId</param>
        /// <param name="date">дата</param>
        /// <returns>Признак Код перестраховщика</returns>
        Task<bool> IsReinsurerCodeAsync(TypedId typedId, DateTime? date = null);

        Task<IEnumerable<FintoolConvertationFieldsEx>> GetFintoolConvertationAsync(TypedId[] codes);

        /// <summary>
        /// Returns the same SelectFintoolCacheFieldsEx type as GetInstrumentReferenceParamsAsync.
        /// </summary>
        Task<IEnumerable<SelectFintoolCacheFieldsEx>> GetMainIssuesAsync(TypedId[] codes);

        /// <summary>
        /// instrumentIds is nullable and defaults to null, so the call can be made with no ids.
        /// </summary>
        Task<IEnumerable<EmissionDocsFieldsEx>> GetEmissionDocsAsync(TypedId[]? instrumentIds = null);

        /// <summary>
        /// GetSecuritiesAsync, GetEnumsAsync and GetOrgRolesAsync take no arguments.
        /// </summary>
        Task<IEnumerable<SecuritiesFields>> GetSecuritiesAsync();
        Task<IEnumerable<EnumsFields>> GetEnumsAsync();
        Task<IEnumerable<ListOrgRolesFields>> GetOrgRolesAsync();
        /// <summary>
        /// Takes a single company id, unlike the array-based members, together with a role array.
        /// </summary>
        Task<IEnumerable<InstrByOrgModel>> GetInstrumentsByCompanyAsync(TypedId companyTypedId, string[] roles);

        /// <summary>
        /// Both arguments are nullable and default to null.
        /// </summary>
        Task<IEnumerable<TradingInstrumentsFieldsEx>> GetTradingInstrumentsAsync(TypedId[]? instrumentTypedIds = null, string? filter = null);
        Task<IEnumerable<ClassificationColumnDefinition>> GetClassificationAsync(Efir.DataHub.Models.Requests.V2.Info.ClassificationCodesUsage usage);

        /// <summary>
        /// T must be a class with a parameterless constructor implementing IOrganizersBy and
        /// IRequestedCode. findResult pairs cache items by TypedId with FindResult entries by
        /// TypedId. query maps a sequence of long ids to a task of a query result.
        /// </summary>
        Task<IEnumerable<T>> GetOrganizersAsync<T, TCacheItem>(BaseOrganizersByIdsSettings settings, (IDictionary<TypedId, TCacheItem>, IDictionary<TypedId, FindResult>) findResult,
            Func<IEnumerable<long>, Task<IQueryResult<IEnumerable<T>>>> query)
            where T : class, IOrganizersBy, IRequestedCode, new()
            where TCacheItem : ICacheItem;

        /// <summary>
        /// Both flags default to false.
        /// </summary>
        Task<IEnumerable<OrgRole>> GetOrgRolesTreeAsync(bool withGroupNames = false, bool getDfaRoles = false);
        /// <summary>
        /// Given the same codes and optional date, CheckRuPriceIdsAsync yields
        /// RUPriceSecuritiesFieldsEx, while CheckRuPriceIdsResultAsync yields
        /// CheckObjectResultInstrument.
        /// </summary>
        Task<IEnumerable<RUPriceSecuritiesFieldsEx>> CheckRuPriceIdsAsync(TypedId[] codes, DateTime? date = null);
        Task<IEnumerable<CheckObjectResultInstrument>> CheckRuPriceIdsResultAsync(TypedId[] codes, DateTime? date = null);
        Task<IEnumerable<CheckObjectResultDerivative>> CheckDerivativeIdsAsync(TypedId[] codes);
        Task<IEnumerable<TradingInstrumentsFields>> CheckTradingInstrumentsAsync(TypedId[] codes);

        /// <summary>
        /// Takes raw long item ids and int category type ids rather than TypedId, plus the same
        /// usage type as GetClassificationAsync.
        /// </summary>
        Task<IEnumerable<ItemCategory>> GetCategoriesAsync(long[] itemIds, int[] categoryTypeIds, Efir.DataHub.Models.Requests.V2.Info.ClassificationCodesUsage usage);
        Task<IEnumerable<EmitentCategoryFields>> GetEmitentsCategoriesAsync(TypedId[] codes);
        Task<IEnumerable<FintoolCategoryFields>> GetFintoolsCategoriesAsync(TypedId[] codes);
        Task<IEnumerable<EnumValuesFields>> GetEnumValuesAsync(string dictionaryName, string fieldName);
        /// <summary>
        /// GetHolidaysAsync makes every filter optional, while the country and company variants
        /// require their code. Only the general and country variants accept onlyBannerDays.
        /// </summary>
        Task<IEnumerable<HolidaysFields>> GetHolidaysAsync(TypedId? countryCode = null, TypedId? companyCode = null, DateTime? beginDate = null, DateTime? endDate = null, bool onlyBannerDays = false);
        Task<IEnumerable<HolidaysFields>> GetCountryHolidaysAsync(TypedId countryCode, DateTime? dateFrom = null, DateTime? dateTo = null, bool onlyBannerDays = false);
        Task<IEnumerable<HolidaysFields>> GetCompanyHolidaysAsync(TypedId companyCode, DateTime? dateFrom = null,DateTime? dateTo = null);
        /// <summary>
        /// roles is an optional enumerable of TypedId, unlike the string role arrays used
        /// elsewhere.
        /// </summary>
        Task<IEnumerable<OrganizersFieldsExRequested>> GetIssueOrgAndRolesAsync(IEnumerable<TypedId> instrumentTypedIds, IEnumerable<TypedId>? roles = null);
        /// <summary>
        /// Takes the parameters of the emitent and fintool classification methods plus an
        /// ITypedCache of T and a non-nullable ClassificationType. Here the date bounds have no
        /// defaults.
        /// </summary>
        Task<IEnumerable<CommonClassificationFields>> GetClassificationDataAsync<T>(TypedId[] codes, long[] classificationCodes, DateTime? dateFrom, DateTime? dateTo, ITypedCache<T> cache, ClassificationType classification) where T : class, ICacheItem;
    }
}
