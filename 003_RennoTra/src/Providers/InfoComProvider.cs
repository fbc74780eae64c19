/*
 * Answers lookups about instruments, companies, organizer roles, holidays, classifications,
 * categories, listings and enumerations. Most methods follow the same path. The caller's typed
 * codes are first resolved through the in-memory caches (instruments, companies, futures, options,
 * trading instruments, RU price securities). The resolved primary ids then drive queries to the
 * info, BridaZo, RuPrice or Dfa APIs. Finally the rows, the requested codes and the find result
 * are handed to UpdateRequestedCodes or UpdateRequestedCodesDistinct. The only shared state is the
 * injected dependencies and a static role-name table; enums and enum values are also kept in local
 * storage between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autofac;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using Efir.DataHub.Models.Requests.V2.RUPrice;
using RennoTra.Caches;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using Newtonsoft.Json;
using AllPagesFetcher = DataHubAdapter.AllPagesFetcher;
using ClassificationColumnDefinition = RennoTra.Models.ClassificationColumnDefinition;
using EmitentCategoryValueFields = Efir.DataHub.Models.Models.Dictionary.EmitentCategoryValueFields;
using FintoolCategoryValueFields = Efir.DataHub.Models.Models.Dictionary.FintoolCategoryValueFields;
using FintoolConvertationFields = Efir.DataHub.Models.Models.Info.FintoolConvertationFields;
using FintoolsCacheRequest = DataHubAdapter.FintoolsCacheRequest;
using ListOrgRolesFields = Efir.DataHub.Models.Models.Info.ListOrgRolesFields;
using OrganizersField = Efir.DataHub.Models.Requests.V2.Info.OrganizersRequest;
using OrganizersFields = Efir.DataHub.Models.Models.Info.OrganizersFields;
using SecuritiesFields = Efir.DataHub.Models.Models.Info.SecuritiesFields;
using SecuritiesRequest = Efir.DataHub.Models.Requests.V2.RUPrice.SecuritiesRequest;
using TradingInstrumentsRequest = DataHubAdapter.TradingInstrumentsRequest;

namespace RennoTra.Providers
{
	public partial class InfoComProvider : IInfoComProvider
	{
		/// <summary>
		/// Main data source: organizers, roles, holidays, classifications, categories, emission
		/// docs, listings and enums all come from this API.
		/// </summary>
		private readonly IInfoApi _infoApi;
		private readonly IBridaZoApi _bridaZoApi;
		private readonly IRuPriceApi _ruPriceApi;
		private readonly IDfaApi _dfaApi;
		/// <summary>
		/// Resolves instrument codes of any supported type to cache entries whose primary id is the
		/// fintoolid used in API filters.
		/// </summary>
		private readonly IFinToolCache _fintoolCache;
		/// <summary>
		/// Resolves company codes to cache entries whose fininstid is used in API filters.
		/// </summary>
		private readonly ICompaniesCache _companiesCache;
		private readonly ITradingInstrumentsCache _tradingInstrumentsCache;
		/// <summary>
		/// Together with _futuresCache, checks derivative codes; the IdFields of both caches define
		/// which code types count as derivative types.
		/// </summary>
		private readonly IOptionsCache _optionsCache;
		private readonly IFuturesCache _futuresCache;
		private readonly IAddInLogger _logger;
		private readonly IEfirMapper _mapper;
		private readonly IResourceFieldsProvider _resourceProvider;
		private readonly IDictionaryComProvider _dictionaryComProvider;
		private readonly IMoexComProvider _moexComProvider;
		/// <summary>
		/// Holds the enums and enum values repositories that GetEnumsAsync and GetEnumValuesAsync
		/// read first and fill in the background.
		/// </summary>
		private readonly ILocalStorage _localStorage;
		private readonly ICountriesCache _countriesCache;
		/// <summary>
		/// Answers CheckRuPriceIdsAsync when no date is given; a dated check builds its own
		/// temporary cache instead.
		/// </summary>
		private readonly IRuPriceSecuritiesCache _ruPriceSecuritiesCache;

		/// <summary>
		/// Only stores the dependencies; no argument is checked here, so a missing dependency shows
		/// up only when a method uses it.
		/// </summary>
		public InfoComProvider(
			IInfoApi infoApi,
			IBridaZoApi bridaZoApi,
			IRuPriceApi ruPriceApi,
			IDfaApi dfaApi,
			IFinToolCache fintoolcache,
			ICompaniesCache companiesCache,
			ITradingInstrumentsCache tradingInstrumentsCache,
			IOptionsCache optionsCache,
			IFuturesCache futuresCache,
			IAddInLogger logger,
			IEfirMapper mapper,
			IResourceFieldsProvider resourceProvider,
			IDictionaryComProvider dictionaryComProvider,
			IMoexComProvider moexComProvider,
			ILocalStorage localStorage,
			ICountriesCache countriesCache,
			IRuPriceSecuritiesCache ruPriceSecuritiesCache
		)
		{
			_infoApi = infoApi;
			_bridaZoApi = bridaZoApi;
			_ruPriceApi = ruPriceApi;
			_dfaApi = dfaApi;
			_fintoolCache = fintoolcache;
			_companiesCache = companiesCache;
			_tradingInstrumentsCache = tradingInstrumentsCache;
			_optionsCache = optionsCache;
			_futuresCache = futuresCache;
			_logger = logger;
			_mapper = mapper;
			_resourceProvider = resourceProvider;
			_dictionaryComProvider = dictionaryComProvider;
			_moexComProvider = moexComProvider;
			_localStorage = localStorage;
			_countriesCache = countriesCache;
			_ruPriceSecuritiesCache = ruPriceSecuritiesCache;
		}

		/// <summary>
		/// Получить инструменты организации
		/// </summary>
		public async Task<IEnumerable<InstrByOrgModel>> GetInstrumentsByCompanyAsync(
			TypedId companyTypedId,
			string[] roles
		)
		{
			// An unknown company gives an empty result rather than an error; only the first found
			// entry's fininstid is used below.
			if (!_companiesCache.TryFindItems(new[] { companyTypedId }, out var company))
			{
				return Enumerable.Empty<InstrByOrgModel>();
			}

			// Must stay before the GetCompanyRoleIds call, because that local function builds its
			// role cache from allRoles.
			IEnumerable<ListOrgRolesFields> allRoles = await GetOrgRolesAsync();
			var roleIds = GetCompanyRoleIds();

			// Example: roles resolving to ids 47 and 54 and fininstid 123 give "fininstid = 123
			// and id_org_role in (47,54)"; with no roles requested the filter is only "fininstid =
			// 123".
			string filter = roleIds.Any() ? roleIds.Select(r => r.ToString()).Join(",") : null;
			filter =
				$"fininstid = {company.Item1.Values.First().fininstid}{(filter == null ? "" : " and id_org_role in (" + filter + ")")}";
			IQueryResult<IEnumerable<OrganizersFields>> orgsResult = await _infoApi.OrganizersAsync<OrganizersFields>(
				new OrganizersField
				{
					filter = filter,
				}
			);
			orgsResult.ValueOrThrow();
			// Zero organizer rows means the company has none of the requested roles, and this is
			// reported as an error rather than an empty list.
			if (!orgsResult.Value.Any())
			{
				throw new Exception("У организации отсутствуют указанные роли");
			}

			// The boolean result is ignored; Item1 holds the instruments the cache knows, and
			// Item2 holds the ids it does not.
			_fintoolCache.TryFindItems(
				orgsResult.Value.Select(o => o.fintoolid).ToTypedIds("fintoolid"),
				out var fintools
			);

			// Unknown instrument ids are only logged; the instruments that were found are still
			// returned.
			if (fintools.Item2.Any())
			{
				_logger.Warn("С организацией связаны неизвестные инструменты");
			}

			// Also covers the case where every organizer row pointed to an instrument missing from
			// the cache.
			if (fintools.Item1.HasNothing())
			{
				return Enumerable.Empty<InstrByOrgModel>();
			}

			// The inner join gives one row per instrument and organizer row, so an instrument held
			// in two roles appears twice. The role name is looked up by id in allRoles and is null
			// when the id is not listed.
			return fintools.Item1.Values.Join(
				orgsResult.Value,
				outer => outer.fintoolid,
				inner => inner.fintoolid,
				(outer, inner) =>
					new InstrByOrgModel
					{
						FinToolID = outer.fintoolid.Value,
						FullName = outer.fullname,
						FullName_NRD = outer.fullname_nrd,
						ISIN144A = outer.isin144a,
						ISINCode = outer.isincode,
						NickName = outer.nickname,
						NRDCode = outer.nrdcode,
						RegCode = outer.regcode,
						Role = allRoles.FirstOrDefault(r => r.id == inner.id_org_role)?.shortname_eng,
					}
			);

			// With no roles requested, returns no ids, which leaves the role condition out of the
			// filter. Otherwise the names are resolved through a roles cache built from allRoles.
			// Unknown names are dropped silently, and an error is thrown only when none of them
			// resolves.
			IEnumerable<long> GetCompanyRoleIds()
			{
				if (roles.HasNothing())
				{
					return Enumerable.Empty<long>();
				}

				IDictionary<TypedId, ListOrgRolesFields> foundRoles = SimpleCacheFactory.CreateOrgRolesCache(allRoles)
					.FindItems(roles.ToTypedIds(null))
					.Item1;
				if (foundRoles.Count == 0)
				{
					throw new Exception("Все роли указаны некорректно, см. справочник ролей организаций");
				}

				return foundRoles.Values.Select(v => v.id);
			}
		}

		/// <summary>
		/// Получить все роли организаций
		/// </summary>
		/// <returns>Все роли организаций</returns>
		public Task<IEnumerable<ListOrgRolesFields>> GetOrgRolesAsync()
		{
			// Passes the API result through unchanged and throws when the query fails.
			return _infoApi.ListOrgRolesAsync().ValueOrThrow();
		}

		/// <summary>
		/// Получить праздники по данной стране
		/// </summary>
		/// <param name="countryCode">Код страны</param>
		/// <param name="dateFrom">Начальная дата</param>
		/// <param name="dateTo">Конечная дата</param>
		/// <param name="onlyBannerDays">Оставить объединенные банковские выходные</param>
		/// <returns>Информация о выходных</returns>
		public Task<IEnumerable<HolidaysFields>> GetCountryHolidaysAsync(
			TypedId countryCode,
			DateTime? dateFrom = null,
			DateTime? dateTo = null,
			bool onlyBannerDays = false
		)
		{
			// Country-only variant; the company code is left null, so the country calendar is
			// used.
			return GetHolidaysAsync(countryCode, null, dateFrom, dateTo, onlyBannerDays);
		}

		/// <summary>
		/// Получить праздники счёта данной организации
		/// </summary>
		/// <param name="companyCode">Код организации</param>
		/// <param name="dateFrom">Начальная дата</param>
		/// <param name="dateTo">Конечная дата</param>
		/// <returns>Информация о выходных</returns>
		public Task<IEnumerable<HolidaysFields>> GetCompanyHolidaysAsync(
			TypedId companyCode,
			DateTime? dateFrom = null,
			DateTime? dateTo = null
		)
		{
			// Company-only variant; onlyBannerDays keeps its default of false.
			return GetHolidaysAsync(null, companyCode, dateFrom, dateTo);
		}

		/// <summary>
		/// Получить информацию о выходных днях
		/// Информация будет получена либо для страны, либо для компании. Если указаны оба кода, данные будут извлечены только для компании.
		/// </summary>
		/// <param name="countryCode">Код страны</param>
		/// <param name="companyCode">Код компании</param>
		/// <param name="beginDate">Начальная дата</param>
		/// <param name="endDate">Конечная дата</param>
		/// <param name="onlyBannerDays">Оставить объединенные банковские выходные</param>
		/// <returns>Информация о выходных</returns>
		public async Task<IEnumerable<HolidaysFields>> GetHolidaysAsync(
			TypedId? countryCode = null,
			TypedId? companyCode = null,
			DateTime? beginDate = null,
			DateTime? endDate = null,
			bool onlyBannerDays = false
		)
		{
			((beginDate, endDate)).EnsureValidPeriod();
			// Both dates may be null; they go to the request as given after the period check
			// above.
			var request = new HolidaysRequest
			{
				BeginDate = beginDate,
				EndDate = endDate,
			};

			// If both codes are given, both ids end up on the request, and the company branch,
			// which runs second, sets the calendar type to financial institutions.
			if (countryCode != null)
			{
				// An unknown country code throws instead of falling back to the company code.
				var cc =
					_countriesCache.FindItems(new[] { countryCode.Value }).Item1.Values.FirstOrDefault()
					?? throw new ArgumentException("Указан неверный код страны");
				request.CountryId = (int?)cc.country_id;
				request.CalendarTypeId = CalendarTypes.calendar_type_countries;
			}
			if (companyCode != null)
			{
				var cc =
					_companiesCache.FindItems(new[] { companyCode.Value }).Item1.Values.FirstOrDefault()
					?? throw new ArgumentException("Указан неверный код компании");
				// The cast keeps a null fininstid as null, and the check below catches that case.
				request.FininstId = (int?)cc.fininstid;
				request.CalendarTypeId = CalendarTypes.calendar_type_financial_institutions;
			}
			// Catches calls with neither code, and found entries whose id is null.
			if (!request.FininstId.HasValue && !request.CountryId.HasValue)
			{
				throw new ArgumentException("Должен быть указан код страны или код компании");
			}

			IEnumerable<HolidaysFields> response = await _infoApi.HolidaysAsync(request).ValueOrThrow();

			// With onlyBannerDays, rows named "Нерабочий день" are dropped and then only the first
			// remaining row per event_date is kept, so two holidays on one date collapse to one
			// row.
			return onlyBannerDays
				? response
					.Where(v => v.fullname_rus != "Нерабочий день")
					.ToLookup(v => v.event_date)
					.Select(v => v.First())
				: response;
		}

		/// <summary>
		/// Получить данные по организаторам инструментов
		/// </summary>
		public async Task<IEnumerable<OrganizersFieldsEx>> FintoolByRoleAsync(TypedId[] companyIds, string[] roles)
		{
			// This overload also produces the result to return when no company resolves, so
			// unresolved codes still get rows.
			if (!_companiesCache.TryFindItems<OrganizersFieldsEx>(companyIds, out var findResult, out var emptyResult))
			{
				return emptyResult;
			}

			IEnumerable<OrganizersByFininstIdFieldsEx> find = await _infoApi
				.OrganizersByFininstIdAsync(findResult.Item1.GetPrimaryIds())
				.ValueOrThrow();
			// No roles means the default ids 47 and 29 (see GetRoleIds).
			IEnumerable<long> roleIds = GetRoleIds(roles);

			// A row is kept when its role is one of the requested ids or it has no role. If every
			// requested role name was unknown, roleIds is empty and Any is false, so no row
			// survives. Each kept row is tagged with the requested code Id of the found company
			// that has the row's fininstid.
			return find.Where(row => roleIds.Any(r => row.id_org_role == r || row.id_org_role == null))
				.Select(
					row =>
						new OrganizersFieldsEx(
							row,
							findResult.Item1.First(v => v.Value.fininstid == row.fininstid).Key.Id
						)
				)
				.UpdateRequestedCodesDistinct(_companiesCache, companyIds, findResult);
		}

		/// <summary>
		/// Runs synchronously and wraps its result in a completed task; the role ids come from the
		/// same GetRoleIds rules as FintoolByRoleAsync.
		/// </summary>
		public Task<IEnumerable<OrganizersByFintoolIdForCom>> CompanyByRoleAsync(
			TypedId[] instrumentIds,
			string[] roles
		)
		{
			// Unresolved instrument codes give the prepared empty result without querying the API.
			if (!_fintoolCache.TryFindItems<OrganizersByFintoolIdForCom>(instrumentIds, out var findResult, out var emptyResult))
			{
				return Task.FromResult(emptyResult);
			}

			IEnumerable<OrganizersByFintoolIdForCom> source = _infoApi
				.OrganizersByFintoolIds(findResult.GetPrimaryIds(), GetRoleIds(roles))
				.MapTo<OrganizersByFintoolIdForCom>(_mapper);

			return Task.FromResult(
				source.UpdateRequestedCodesDistinct(_fintoolCache, instrumentIds, findResult)
			);
		}

		/// <summary>
		/// Maps each OrgRoles enum name to its numeric value, ignoring case with the current
		/// culture; GetRoleIdsByName falls back to it for names that are neither aliases nor
		/// numbers.
		/// </summary>
		private static readonly Dictionary<string, long> _orgRoles = EnumExtensions.GetEnumItems<OrgRoles>()
			.ToDictionary(key => key.Name, value => (long)value.Val, StringComparer.CurrentCultureIgnoreCase);

		/// <summary>
		/// Turns one role token into ids. Aliases expand to fixed sets ("issuer" gives 47, 54 and
		/// 56, "all_sureties" gives 8, 21 and 57), and "0" gives the same pair as no roles at all.
		/// A numeric string is used as it is ("12" gives 12). An enum name gives its value, and
		/// anything else gives 0, which GetRoleIds drops. The token must not be null.
		/// </summary>
		private static long[] GetRoleIdsByName(string role)
		{
			var lowerRole = role.ToLower();
			switch (lowerRole)
			{
				case "issuer":
					return new long[]
					{
						47,
						54,
						56,
					};
				case "subsid_guarant":
					return new[] { 57L };
				case "all_sureties":
					return new[] { 8L, 21L, 57L };
				case "0":
					return new[] { 47L, 29L };
				default:
					return new[]
					{
						long.TryParse(role, out var id) ? id
						: _orgRoles.TryGetValue(role, out id) ? id : 0L,
					};
			}
		}

		/// <summary>
		/// Получить классификацию
		/// </summary>
		public async Task<IEnumerable<ClassificationCodes>> ClassificationCodesAsync(
			ClassificationType? classificationType
		)
		{
			// A null type becomes usage value 0; other types are cast by their numeric value.
			var response = await _infoApi
				.ClassificationCodesAsync((ClassificationCodesUsage)(classificationType ?? 0))
				.ValueOrThrow();

			// When the response has no groups the result is null, not an empty sequence. Otherwise
			// there is one row per classificator, carrying its group's id and names.
			return response.Groups?.SelectMany(g =>
				g.Classificators.Select(
					c =>
						new ClassificationCodes
						{
							GroupId = g.Id,
							GroupName = g.ShortNameRus,
							GroupFullName = g.FullNameRus,
							ClassificatorId = c.Id,
							ClassificatorName = c.ShortNameRus,
							ClassificatorFullName = c.FullNameRus,
							ForUseIn = ForUseIn(c.ForUseIn),
						}
				)
			);
		}

		/// <summary>
		/// Maps the classificator usage letter, in any case, to a Russian label; an unknown letter
		/// gives "Не задан". The code must not be null.
		/// </summary>
		private static string ForUseIn(string code)
		{
			switch (code.ToUpper())
			{
				case "I":
					return "Эмитенты";
				case "T":
					return "Инструменты";
				case "C":
					return "Страны";
				default:
					return "Не задан";
			}
		}

		/// <summary>
		/// Loads every participant and filters in memory. A given date keeps rows with sampletime
		/// on or before it, and a given type keeps rows of that typecompanyid; a null argument
		/// leaves that criterion out.
		/// </summary>
		public async Task<IEnumerable<ProfParticipantsFields>> GetProfParticipantsAsync(
			DateTime? date = null,
			int? participantTypeId = null
		)
		{
			IEnumerable<ProfParticipantsFields> response = await _infoApi.ProfParticipantsAsync().ValueOrThrow();
			return response.Where(v =>
				((date.HasValue && v.sampletime <= date) || !date.HasValue)
				&& ((participantTypeId.HasValue && v.typecompanyid == participantTypeId) || !participantTypeId.HasValue)
			);
		}

		/// <summary>
		/// The date defaults to today, so future samples are never included.
		/// </summary>
		public async Task<IEnumerable<ProfParticipantsFields>> GetLastProfParticipantsAsync(
			DateTime? date = null,
			int? participantTypeId = null
		)
		{
			IEnumerable<ProfParticipantsFields> recieved = await GetProfParticipantsAsync(
				date ?? DateTime.Today,
				participantTypeId
			);

			// по одной записи на каждый companyid
			return recieved.GroupBy(r => r.companyid).Select(g => g.OrderByDescending(r => r.sampletime).First());
		}

		/// <summary>
		/// Read from resource fields, not from the API.
		/// </summary>
		public IEnumerable<ProfParticipantType> GetProfParticipantTypes()
		{
			return _resourceProvider.GetFields<ProfParticipantType>();
		}

		/// <summary>
		/// Null or empty input gives the default pair 47 and 29. Otherwise every token is expanded
		/// and zeros are dropped, while duplicates stay: ["issuer", "57"] gives 47, 54, 56 and 57.
		/// </summary>
		private static IEnumerable<long> GetRoleIds(string[] roles)
		{
			if (!roles.HasAny())
			{
				return new long[]
				{
					47,
					29,
				};
			}

			return roles.SelectMany(r => GetRoleIdsByName(r)).Where(id => id != 0);
		}

		/// <summary>
		/// Получить коды классификации эммитентов EFIR
		/// </summary>
		/// <param name="codes">Коды эмитентов</param>
		/// <param name="classificationCodes">Идентификаторы классификаторов</param>
		/// <param name="dateFrom">Дата, с которой необходимо вернуть коды за указанный период</param>
		/// <param name="dateTo">Дата, по которую необходимо вернуть коды за указанный период</param>
		public Task<IEnumerable<CommonClassificationFields>> GetEmitentClassificationCodesAsync(
			TypedId[] codes,
			long[] classificationCodes,
			DateTime? dateFrom = null,
			DateTime? dateTo = null
		)
		{
			// Emitent variant: rows are grouped by fininstid, and the company identifiers are
			// copied onto each pivoted row.
			return GetClassificationCodesAsync(
				codes,
				classificationCodes,
				dateFrom,
				dateTo,
				_companiesCache,
				ClassificationType.Emitent,
				row => row.fininstid,
				(rowTo, rowFrom) =>
				{
					rowTo.fininstid = rowFrom.fininstid;
					rowTo.inn = rowFrom.inn;
					rowTo.sparkid = rowFrom.sparkid;
					rowTo.okpo = rowFrom.okpo;
				}
			);
		}

		/// <summary>
		/// Получить коды классификации инструментов EFIR
		/// </summary>
		/// <param name="codes">Коды инструментов</param>
		/// <param name="classificationCodes">Идентификаторы классификаторов</param>
		/// <param name="dateFrom">Дата, с которой необходимо вернуть коды за указанный период</param>
		/// <param name="dateTo">Дата, по которую необходимо вернуть коды за указанный период</param>
		public Task<IEnumerable<CommonClassificationFields>> GetFintoolClassificationCodesAsync(
			TypedId[] codes,
			long[] classificationCodes,
			DateTime? dateFrom = null,
			DateTime? dateTo = null
		)
		{
			// Instrument variant: rows are grouped by fintoolid, and both the instrument and
			// issuer identifiers are copied onto each pivoted row.
			return GetClassificationCodesAsync(
				codes,
				classificationCodes,
				dateFrom,
				dateTo,
				_fintoolCache,
				ClassificationType.Finttol,
				row => row.fintoolid,
				(rowTo, rowFrom) =>
				{
					rowTo.fintoolid = rowFrom.fintoolid;
					rowTo.isin = rowFrom.isin;
					rowTo.reg_code = rowFrom.reg_code;
					rowTo.fininstid = rowFrom.fininstid;
					rowTo.inn = rowFrom.inn;
					rowTo.sparkid = rowFrom.sparkid;
					rowTo.okpo = rowFrom.okpo;
				}
			);
		}

		/// <summary>
		/// Turns the long classification rows (one per item and classificator) into one wide row
		/// per item. The wide row's type is generated at run time, with a string column id_code_N
		/// for each classificator.
		/// </summary>
		private async Task<IEnumerable<CommonClassificationFields>> GetClassificationCodesAsync<T>(
			TypedId[] codes,
			long[] classificationCodes,
			DateTime? dateFrom,
			DateTime? dateTo,
			ITypedCache<T> cache,
			ClassificationType classification,
			Func<CommonClassificationFields, long?> idSelector,
			Action<CommonClassificationFields, CommonClassificationFields> updater
		)
			where T : class, ICacheItem
		{
			IEnumerable<CommonClassificationFields> rawData = await GetClassificationDataAsync(
				codes,
				classificationCodes,
				dateFrom,
				dateTo,
				cache,
				classification
			);
			IEnumerable<CommonClassificationFields> data;
			// The mapped type decides which identity columns the rows carry before the pivot.
			if (classification == ClassificationType.Finttol)
			{
				data = rawData.MapTo<FintoolClassFields>(_mapper).UpdateRequestedCodesDistinct(cache, codes);
			}
			else
			{
				data = rawData.MapTo<EmitentClassFields>(_mapper).UpdateRequestedCodesDistinct(cache, codes);
			}

			// The classificator dictionary defines the set of generated columns.
			IEnumerable<ClassificationCodes> classTypes = await ClassificationCodesAsync(classification);
			var hasCodes = classificationCodes.HasAny();
			var classCodesOrder = classificationCodes?.ToList();
			// With explicit codes, columns are limited to those classificators and follow the
			// caller's order: [30, 5] gives id_code_30 then id_code_5. Without codes, every
			// classificator becomes a column, ordered by id.
			IEnumerable<ClassificationCodes> classTypesOrdered = hasCodes
				? classTypes.In(classificationCodes, (code, id) => code.ClassificatorId == id)
				: classTypes;
			Type rowType = global::Common.TypeFactory.CreateType<CommonClassificationFields>(
				classTypesOrdered
					.OrderBy(v => hasCodes ? classCodesOrder.IndexOf(v.ClassificatorId) : v.ClassificatorId)
					.Select(v => (GetClassificationCodeColumn(v.ClassificatorId), typeof(string)))
			);

			// Property lookup by column name, used to write each code into its column.
			Dictionary<string, PropertyInfo> props = rowType.GetPropertiesDict();

			// все уникальные айдишники дополняем одной записью с нулевым результатом, поэтому делаем distinct и добаляем любую запись на каждый id
			return data.Select(v => idSelector(v))
				.Distinct()
				.Where(id => id is { } && id != 0)
				.Select(id =>
				{
					// Gathers every row for this id. Example: rows (id 7, id_code 30, "A") and (7,
					// 5, "B") become one row with id_code_30 = "A" and id_code_5 = "B". A row
					// whose classificator is not a generated column is skipped.
					IEnumerable<CommonClassificationFields> clRows = data.Where(v => idSelector(v) == id);
					// всегда есть запись с нулевым результатом
					var clRow = clRows.First();
					var newRow = CreateRow(clRow);
					newRow.code = clRow.code;
					updater(newRow, clRow);
					clRows.ForEach(v =>
					{
						if (props.TryGetValue(GetClassificationCodeColumn(v.id_code), out var pi))
						{
							pi.SetValue(newRow, v.code);
						}
					});
					return newRow;
				})
				.Concat(
					data.Where(d => idSelector(d) is not { } || idSelector(d) == 0)
						.Select(d => CreateRow(d))
				)
				.ToList();

			// Creates a blank row of the generated type that carries only the requested-code
			// fields. Rows with a null or zero id, typically unresolved codes, are each turned
			// into such a row and appended after the pivoted ones.
			CommonClassificationFields CreateRow(CommonClassificationFields row)
			{
				var newRow = Activator.CreateInstance(rowType) as CommonClassificationFields;
				newRow.RequestedCode = row.RequestedCode;
				newRow.RequestedType = row.RequestedType;
				newRow.RequestedCodeError = row.RequestedCodeError;
				return newRow;
			}

			// A null id gives the bare name "id_code_", which matches no generated column.
			string GetClassificationCodeColumn(long? idCode)
			{
				return $"id_code_{idCode}";
			}
		}

		/// <summary>
		/// A null check result stays null instead of being mapped.
		/// </summary>
		public async Task<IEnumerable<CheckObjectResult>?> CheckInstrumentIdsAsync(TypedId[] codes)
		{
			return (await CheckInstrumentsIdsAsync(codes))?.MapTo<CheckObjectResultInstrument>(_mapper);
		}

		public async Task<IEnumerable<CheckObjectResult>?> CheckCompanyIdsAsync(TypedId[] codes)
		{
			return (await CheckCompaniesIdsAsync(codes))?.MapTo<CheckObjectResultCompany>(_mapper);
		}

		/// <summary>
		/// The cache check is synchronous; the task is already completed when returned.
		/// </summary>
		public Task<IEnumerable<SelectFintoolCacheFindResult>> CheckInstrumentsIdsAsync(TypedId[] codes)
		{
			return Task.FromResult(_fintoolCache.CheckIdentifiers(codes).MapTo<SelectFintoolCacheFindResult>(_mapper));
		}
		public Task<IEnumerable<EmitentsCacheFindResult>> CheckCompaniesIdsAsync(TypedId[] codes)
		{
			return Task.FromResult(_companiesCache.CheckIdentifiers(codes).MapTo<EmitentsCacheFindResult>(_mapper));
		}

		/// <summary>
		/// Without a date, the current securities cache answers. With a date, the securities as of
		/// that date are fetched and indexed in a temporary cache on the five fields listed below.
		/// </summary>
		public async Task<IEnumerable<RUPriceSecuritiesFieldsEx>> CheckRuPriceIdsAsync(
			TypedId[] codes,
			DateTime? date = null
		)
		{
			if (date == null)
			{
				return _ruPriceSecuritiesCache.CheckIdentifiers(codes);
			}

			IEnumerable<RUPriceSecuritiesFieldsEx> securities = await _ruPriceApi
				.SecuritiesAsync(new SecuritiesRequest { actual_date = date })
				.ValueOrThrow();

			var uniqueFields = new[]
			{
				"isincode",
				"fintoolid",
				"nrdcode",
				"regcode",
				"id_iss",
			};

			var cache = new VeryLightCache<RUPriceSecuritiesFieldsEx>(securities, uniqueFields);
			var found = cache.FindItems(codes);
			// Distinct removes duplicates when several requested codes resolve to the same
			// security.
			return found.Item1.Values.Distinct()
				.UpdateRequestedCodes(cache, codes, CacheType.RuPriceSecurity.GetCacheName(), found);
		}

		public async Task<IEnumerable<CheckObjectResultInstrument>> CheckRuPriceIdsResultAsync(
			TypedId[] codes,
			DateTime? date = null
		)
		{
			// Validity depends only on a fintoolid being present; the comment prefers the lookup
			// error over the row's description.
			return (await CheckRuPriceIdsAsync(codes, date)).Select(r => new CheckObjectResultInstrument
			{
				Id = r.RequestedCode,
				Type = r.RequestedType,
				FoundType = r.FoundType,
				IsValid = r.fintoolid != null,
				Comment = r.RequestedCodeError ?? r.GetDescription(),
				FintoolId = r.fintoolid,
				Found = r.fintoolid != null,
			});
		}

		/// <summary>
		/// Results are sorted by where each code first appears in the input: codes [B, A, B] give B
		/// position 0 and A position 1.
		/// </summary>
		public Task<IEnumerable<CheckObjectResultDerivative>> CheckDerivativeIdsAsync(TypedId[] codes)
		{
			var coderOrder = codes.Distinct().Select((c, i) => (c, i)).ToDictionary(v => v.c, v => v.i);
			var (notFound, derivatives) = CheckDerivativeIds(codes);
			// Code types that either derivative cache recognises; any other explicit type is
			// reported as an incorrect type.
			var acceptedTypes = _futuresCache.IdFields.Concat(_optionsCache.IdFields)
				.Select(v => v.Name)
				.ToHashSetInvariant();
			var fromMoex = derivatives
				.MapTo<CheckObjectResultDerivative>(_mapper);
			// A not-found code with no type, or with a recognised type, counts as missing; one
			// with another type counts as an incorrect type.
			var rde = notFound.Select(c =>
			{
				return new CheckObjectResultDerivative
				{
					Id = c.Id,
					Type = c.Type,
					Comment = c.Type.IsNone() || acceptedTypes.Contains(c.Type)
						? FindResult.Missing.GetEnumDescription()
						: FindResult.IncorrectType.GetEnumDescription(),
				};
			}).Concat(fromMoex);


			return Task.FromResult<IEnumerable<CheckObjectResultDerivative>>(rde.OrderBy(v => coderOrder[new TypedId(v.Id, v.Type)]));
		}
		/// <summary>
		/// Splits codes into not-found codes and matched derivatives. Without a PFI validator on
		/// the futures cache, every code is treated as not found. Codes the validator calls options
		/// skip the futures check and vice versa, so an ambiguous code is looked up in both.
		/// Matches with a primary id of zero or less do not count.
		/// </summary>
		private (IEnumerable<TypedId>, IEnumerable<TradingInstrumentsFields>) CheckDerivativeIds(TypedId[] codes)
		{
			var validator = this._futuresCache.IdFields.FirstOrDefault(v => v.Validator is BasePfiValidator)
				?.Validator as BasePfiValidator;
			if (validator == null)
				return (codes, Enumerable.Empty<TradingInstrumentsFields>());

			var futures = _futuresCache.CheckIdentifiers(codes.Where(id => !validator.IsOption(id.Id)))
				.Where(v => v.GetPrimaryId() > 0)
				.ToLookup(v => v.GetTypedId(), new TypedIdComparer());
			var options = _optionsCache.CheckIdentifiers(codes.Where(id => !validator.IsFuture(id.Id)))
				.Where(v => v.GetPrimaryId() > 0)
				.ToLookup(v => v.GetTypedId(), new TypedIdComparer());

			var notFoundIds = codes.Where(code => !futures.Contains(code) && !options.Contains(code))
				.ToHashSet();
			// Futures are checked before options, so a code matching both is reported as a future.
			var instruments = codes.Distinct()
				.Where(code => !notFoundIds.Contains(code))
				.SelectMany(code =>
				{
					if (futures.Contains(code))
					{
						return futures[code]
							.Select(v => Map(code, v));
					}

					if (options.Contains(code))
					{
						return options[code]
							.Select(v => Map(code, v));
					}

					return new[] { NewErrorItem(code, FindResult.NotFound) };
				});

			// Copies the requested code and found type onto the mapped row, and derives
			// instrument_type by validating the row's secid.
			TradingInstrumentsFields Map<T>(TypedId code, T item) where T : ICheckIdentifier
			{
				var f = _mapper.Map<TradingInstrumentsFields>(item);
				f.RequestedCode = code.Id;
				f.RequestedType = code.Type;
				f.FoundType = item.FoundType;
				f.instrument_type = GetValidatedType(f.secid);
				return f;
			}

			return (notFoundIds, instruments);
		}

		private static TradingInstrumentsFields NewErrorItem(TypedId code, FindResult result)
		{
			return new TradingInstrumentsFields
			{
				RequestedCode = code.Id,
				RequestedType = code.Type,
				RequestedCodeError = result.GetEnumDescription(),
			};
		}

		/// <summary>
		/// Codes that are not derivatives are checked against the general trading instruments
		/// cache, and derivative matches are appended after them. Any row still lacking an
		/// instrument type gets one from validating its requested code.
		/// </summary>
		public Task<IEnumerable<TradingInstrumentsFields>> CheckTradingInstrumentsAsync(TypedId[] codes)
		{
			var (notFound, trading) = CheckDerivativeIds(codes);
			return Task.FromResult(
				_tradingInstrumentsCache.CheckIdentifiers(notFound)
					.MapTo<TradingInstrumentsFields>(_mapper)
					.Concat(trading)
					.ForEach(v =>
					{
						if (v.instrument_type.IsNone())
						{
							v.instrument_type = GetValidatedType(v.RequestedCode);
						}
					})
			);
		}

		/// <summary>
		/// Gives the description of the PFI code validation result from the MOEX provider.
		/// </summary>
		private string GetValidatedType(string id)
		{
			return _moexComProvider.ValidatePfiCode(id).GetEnumDescription();
		}

		/// <summary>
		/// Получить параметры справочника организаций
		/// </summary>
		/// <param name="typedIds">коды компаний</param>
		public Task<IEnumerable<EmitentsCacheFieldsEx>> GetCompaniesReferenceParamsAsync(
			TypedId[]? typedIds = null
		)
		{
			return Task.FromResult(GetItemsWithCodes(_companiesCache, typedIds));
		}

		/// <summary>
		/// Получить параметры справочника инструментов
		/// </summary>
		/// <param name="typedIds">коды инструментов</param>
		public Task<IEnumerable<SelectFintoolCacheFieldsEx>> GetInstrumentReferenceParamsAsync(
			TypedId[]? typedIds = null
		)
		{
			return Task.FromResult(GetItemsWithCodes(_fintoolCache, typedIds));
		}

		/// <summary>
		/// Empty or null codes throw, with a message naming instruments for the base-security cache
		/// and companies for any other cache. When nothing resolves, an empty source is still
		/// passed on with the find result.
		/// </summary>
		private IEnumerable<T> GetItemsWithCodes<T>(ITypedCache<T> cache, TypedId[]? typedIds)
			where T : class, IRequestedCode, ICacheItem, new()
		{
			if (!typedIds.HasAny())
			{
				throw new ArgumentException(
					$"Не указаны коды {(cache.CacheType == CacheType.BaseSecurity ? "инструментов" : "компаний")}"
				);
			}

			IEnumerable<T> source = cache.TryFindItems(typedIds, out var found)
				? found.Item1.Values.Distinct()
				: Enumerable.Empty<T>();

			return source.UpdateRequestedCodes(cache, typedIds, found);
		}

		/// <summary>
		/// Every field named in the filter must be a property of SelectFintoolCacheFieldsEx, and
		/// unknown names throw, listing them all. A null filter skips the check. The cache is tried
		/// first; only when it cannot answer are all pages fetched from BridaZo.
		/// </summary>
		public async Task<IEnumerable<FintoolFieldsReduced>> GetInstrumentReferenceParamsByFilterAsync(
			FilterExpr filterExpr
		)
		{
			var availableFilterItems = typeof(SelectFintoolCacheFieldsEx)
				.GetProperties()
				.Select(pi => pi.Name);
			var fieldNames = filterExpr is null
				? null
				: filterExpr.GetFieldNames().Except(availableFilterItems);

			if (fieldNames.HasAny())
			{
				throw new ArgumentException(
					$@"Ошибка в аргументе filter. В списке условий содержатся некорректные поля: {string.Join(", ", fieldNames)}. Список доступных для фильтрации полей можно получить в справочнике ""Общие параметры ценных бумаг"""
				);
			}

			IEnumerable<SelectFintoolCacheFieldsEx> items = null;

			var requestTheData = !_fintoolCache.TryGetByFilter(filterExpr, out items);

			// When the cache could not answer, this mapped value is replaced by the fetched pages
			// below.
			var data = items.MapTo<FintoolFieldsReduced>(_mapper);

			if (requestTheData)
			{
				data = await AllPagesFetcher
					.FetchAllPages(
						new FintoolsCacheRequest { filter = filterExpr?.CreateFilter<FintoolFieldsReduced>() },
						page => _bridaZoApi.SelectFintoolCacheAsync(page)
					)
					.ValueOrThrow();
			}

			return data;
		}

		/// <summary>
		/// True only for an active reinsurance licence. After the phrase "Лицензия на
		/// перестрахование", the word "Действующая" must follow before the next "Лицензия".
		/// Searching from idxInOrg + 1 skips the "Лицензия" that begins the matched phrase itself.
		/// Example: "Лицензия на перестрахование … Действующая; Лицензия …" is true, while
		/// "Лицензия на перестрахование …; Лицензия … Действующая" is false, because the active
		/// status belongs to the later licence.
		/// </summary>
		public static bool IsReinsurerLicence(string licence)
		{
			if (licence.IsNone())
			{
				return false;
			}

			const string txtReinOrg = "Лицензия на перестрахование";
			const string txtLicense = "Лицензия";
			const string txtActive = "Действующая";

			var idxInOrg = licence.IndexOf(txtReinOrg, StringComparison.InvariantCultureIgnoreCase);
			if (idxInOrg == -1)
			{
				return false;
			}

			int idxLicenseStart = licence.IndexOf(txtLicense, idxInOrg + 1, StringComparison.InvariantCultureIgnoreCase);
			int idxActive = licence.IndexOf(txtActive, idxInOrg + 1, StringComparison.InvariantCultureIgnoreCase);

			return idxActive > idxInOrg && (idxLicenseStart == -1 || idxLicenseStart > idxActive);
		}

		/// <summary>
		/// Loads the participants up to the date and checks the licence of the first one sharing
		/// the company's fininstid; an unknown company or missing participant gives false.
		/// </summary>
		public async Task<bool> IsReinsurerCodeAsync(TypedId typedId, DateTime? date = null)
		{
			IEnumerable<ProfParticipantsFields> res = await GetProfParticipantsAsync(date ?? DateTime.Today.ToUnspecified());
			
			return _companiesCache.TryFindItem(typedId, out var company)
				? IsReinsurerLicence(res.FirstOrDefault(v => v.fininstid == company.Item2.fininstid)?.license)
				: false;
		}

		/// <summary>
		/// When no code resolves, each unresolved code gets an error row whose text is the
		/// FindResult name from ToString.
		/// </summary>
		public async Task<IEnumerable<FintoolConvertationFieldsEx>> GetFintoolConvertationAsync(TypedId[] codes)
		{
			if (!_fintoolCache.TryFindItems(codes, out var findResult))
			{
				return findResult.Item2.Keys.Select(k => new FintoolConvertationFieldsEx
				{
					RequestedCode = k.Id,
					RequestedType = k.Type,
					RequestedCodeError = findResult.Item2[k].ToString(),
				});
			}

			// Keyed by fintoolid; each value pairs the requested TypedId with the cache entry,
			// which the loop below uses for code and code type.
			var found = findResult.Item1.ToPrimaryIdDictionary();
			var filter =
				$"fintoolid in ({found.Select(v => v.Key.ToString()).Join(",")})";
			IEnumerable<FintoolConvertationFields> rawData =
				await _infoApi.FintoolConvertationAsync(new FintoolConvertationRequest { filter = filter }).ValueOrThrow();
			var data = rawData.Select(v => _mapper.Map<FintoolConvertationFieldsEx>(v))
				.UpdateRequestedCodesDistinct(_fintoolCache, codes, findResult)
				.ToList();

			// The alternative instrument ids from the conversion rows are resolved through the
			// cache in a second pass.
			TypedId[] tids = data.Select(v => v.id_fintool_alter?.ToString())
				.NoNulls()
				.ToTypedIds("FINTOOLID");

			var cardFound = _fintoolCache.FindItems(tids);
			if (cardFound.Item2.HasAny())
			{
				_logger.Warn(
					"Некоторые сконвертированные id инструментов не найдены: " + cardFound.Item2.Keys.GetJoinedIds()
				);
			}

			// code is the Id the caller sent; code_alter is the alternative instrument's value of
			// the property named after the requested code type, so a request by isincode gets the
			// alternative's isincode.
			var alter = cardFound.Item1.ToPrimaryIdDictionary();
			var props = typeof(FintoolFieldsReduced).GetPropertiesDict();
			data.ForEach(v =>
			{
				if (v.fintoolid != null)
				{
					if (found.TryGetValue(v.fintoolid, out var item))
					{
						v.code = item.Item1.Id;
					}

					if (v.id_fintool_alter != null && alter.TryGetValue(v.id_fintool_alter, out var item2))
					{
						v.code_alter = item2.Item2.GetPropertyValue(item.Item1.Type, props)?.ToString();
					}
				}
			});

			// Sorted by requested code, then by conversion start date.
			return data.OrderBy(v => v.code).ThenBy(v => v.beg_conv_date);
		}

		/// <summary>
		/// Treats the cache entry found by looking up a share's ISIN as an isincode code as that
		/// share's main issue. Each requested code yields that entry or an error row for: no ISIN,
		/// not a share, main issue not found, the cache's lookup error, or "Не найден".
		/// </summary>
		public Task<IEnumerable<SelectFintoolCacheFieldsEx>> GetMainIssuesAsync(TypedId[] codes)
		{
			IEnumerable<SelectFintoolCacheFieldsEx> result = Enumerable.Empty<SelectFintoolCacheFieldsEx>();

			if (!_fintoolCache.TryFindItems(codes, out var findResult))
			{
				return Task.FromResult(result.UpdateRequestedCodesDistinct(_fintoolCache, codes, findResult));
			}

			var untyped = findResult.Item1.Untyped();

			// ISINs are collected only from shares and deduplicated before the second lookup.
			var isins = untyped
				.Where(v => v.Value.IsShare())
				.NoNulls()
				.ToHashSet(v => v.Value.isincode)
				.ToTypedIds("isincode");
			var mainIssues = _fintoolCache.FindItems(isins)
				.Item1.Values.ToDictionary(v => v.isincode);
			// One entry per distinct requested code with its type filled in, so output order
			// follows the input.
			result = FindResultExt.FillIdsTypes(_fintoolCache, codes)
				.Distinct()
				.Select(code =>
				{
					if (untyped.TryGetValue(code, out var instrument))
					{
						if (instrument.isincode.IsNone())
						{
							return MapToError(code, "У инструмента отсутствует код ISIN");
						}

						if (!instrument.IsShare())
						{
							return MapToError(code, "Инструмент не является акцией");
						}

						if (!mainIssues.TryGetValue(instrument.isincode, out var f2))
						{
							return MapToError(code, "Основной выпуск не найден");
						}

						SelectFintoolCacheFieldsEx clone = f2.CreateShallowClone();
						// An id_iss of 0 is shown as empty on the clone, leaving the cached entry
						// unchanged.
						if (f2.id_iss == 0)
						{
							clone.id_iss = null;
						}

						// обязательно проставляем код, чтобы его можно было использовать в составе дальнейших запросов
						clone.RequestedCode = code.Id;
						clone.RequestedType = code.Type;
						clone.IsValid = true;
						return clone;
					}

					// Tries the code as typed and then untyped, because the not-found map may be
					// keyed either way.
					if (findResult.Item2.TryGetValue(code, out var v) || findResult.Item2.TryGetValue(new TypedId(code.Id), out v))
					{
						return MapToError(code, v.GetEnumDescription());
					}

					return MapToError(code, "Не найден");
				})
				.ToArray();

			return Task.FromResult(result);
		}

		/// <summary>
		/// Builds a row marked invalid that carries only the requested code and the error text.
		/// </summary>
		private static SelectFintoolCacheFieldsEx MapToError(TypedId code, string errText)
		{
			return code.NewBlancRequestedItem<SelectFintoolCacheFieldsEx>(errText, false);
		}

		/// <summary>
		/// Missing codes throw. Unresolved codes give rows built only from the find result.
		/// </summary>
		public async Task<IEnumerable<EmissionDocsFieldsEx>> GetEmissionDocsAsync(TypedId[]? instrumentIds = null)
		{
			if (!instrumentIds.HasAny())
			{
				throw new ArgumentException("Не указаны коды инструментов");
			}

			var emptyResult = _fintoolCache.TryFindItems(
				instrumentIds,
				out (IDictionary<TypedId, SelectFintoolCacheFieldsEx> Found, IDictionary<TypedId, FindResult> NotFound) findResult
			);
			if (!emptyResult)
			{
				return Enumerable.Empty<EmissionDocsFieldsEx>()
					.UpdateRequestedCodesDistinct(_fintoolCache, instrumentIds, findResult);
			}

			var found = findResult.Found.ToPrimaryIdDictionary();
			var untyped = findResult.Found.Untyped();
			// The API takes the fintoolids as strings.
			var resource = new EmissionDocsRequest
			{
				ids = findResult.Found.GetPrimaryIds().Select(v => v.ToString()).ToArray(),
			};

			var data = await _infoApi.EmissionDocsAsync(resource).ValueOrThrow();

			// не нашли инструментов и пытаемся найти по присланному коду
			if (found.HasNothing())
			{
				// findResult is replaced as well, so the final UpdateRequestedCodesDistinct works
				// with the ids from the response.
				findResult = _fintoolCache.FindItems(data.EmissionDocs.Select(v => new TypedId(v.fintoolid, "fintoolid")));
				found = findResult.Found.ToPrimaryIdDictionary();
			}

			// Maps the requested code Id to its cache entry, for rows that come back without a
			// fintoolid.
			var codesMap = found.Values
				.ToDistinctDictionary(v => v.Item1.Id, v => v.Item2);

			// Prefers the row's fintoolid and falls back to its requested code; null when neither
			// matches.
			SelectFintoolCacheFieldsEx FindFintool(EmissionDocsFieldsEx v)
			{
				if (v.fintoolid != null)
				{
					return found.GetValueOrDefault(v.fintoolid).Item2;
				}

				if (v.RequestedCode.Is())
				{
					return codesMap.GetValueOrDefault(v.RequestedCode);
				}

				return null;
			}

			// Fills a missing fintoolid from the cache entry found under the row's requested code,
			// then copies the descriptive instrument fields. A row with no matching instrument
			// keeps only what the API returned.
			void Map(EmissionDocsFieldsEx v)
			{
				// для определения вторичных полей2
				v.id = v.RequestedCode;


				// обработать fintoolid
				v.fintoolid ??=
					untyped.GetValueOrDefault(new TypedId(v.id))
						?.fintoolid;

				var f = FindFintool(v);
				if (f is null)
				{
					return;
				}

				v.nickname = f.nickname;
				v.status = f.status;
				v.securitykind = f.securitykind;
				v.securitytype = f.securitytype;
				v.fintooltype = f.fintooltype;
				v.nrdcode = f.nrdcode;
				v.regcode = f.regcode;
				v.isincode = f.isincode;
			}

			// Map runs on each row after the requested codes are set, since it reads
			// RequestedCode.
			return data.EmissionDocs
				.UpdateRequestedCodesDistinct(_fintoolCache, instrumentIds, findResult)
				.ForEach(Map);
		}

		public async Task<IEnumerable<SecuritiesFields>> GetSecuritiesAsync()
		{
			IEnumerable<SecuritiesFields> response = await _infoApi.SecuritiesAsync().ValueOrThrow();
			// Sorted by fintoolid.
			return response.OrderBy(v => v.fintoolid);
		}

		/// <summary>
		/// Local storage is read first. On an API failure, ValueOrNull logs and gives null, which
		/// is returned and not stored; a successful result is saved in the background.
		/// </summary>
		public async Task<IEnumerable<EnumsFields>?> GetEnumsAsync()
		{
			if (_localStorage.EnumsRepository.HasData())
			{
				return _localStorage.EnumsRepository.GetData();
			}

			IEnumerable<EnumsFields>? result = await _infoApi.EnumsAsync().ValueOrNull(_logger, nameof(GetEnumsAsync));

			if (result != null)
			{
				_localStorage.EnumsRepository.SaveDataInBackground(result);
			}

			return result;
		}

		public async Task<IEnumerable<TradingInstrumentsFieldsEx>> GetTradingInstrumentsAsync(
            TypedId[] instrumentTypedIds = null,
            string filter = null)
		{
			var resource = new TradingInstrumentsRequest();
			// Gives found a value when no codes are passed, so the final line can use it either
			// way.
			var found = _fintoolCache.FindItems(Array.Empty<TypedId>());
			IEnumerable<long> instrumentIds = null;
			if (instrumentTypedIds.HasAny())
			{
				// If codes are passed and none resolve, the result is empty and no row is tied to
				// the codes.
				if (!_fintoolCache.TryFindItems(instrumentTypedIds, out found))
				{
					return Enumerable.Empty<TradingInstrumentsFieldsEx>();
				}
				instrumentIds = found.Item1.GetPrimaryIds();
			}

			IEnumerable<TradingInstrumentsFieldsEx> data;
			IEnumerable<InstrumentsFieldsEx> response;
			if (instrumentIds.HasAny())
			{
				// The ids are split into batches of 100 that run in parallel, each fetching every
				// page of 5000 rows: 250 ids give three requests of 100, 100 and 50 ids. The extra
				// filter is appended to each batch's id condition.
				response = (await Task.WhenAll(
						BatchParallelInvoker.PrepareBatch(
								instrumentIds,
								100,
								batch => new TradingInstrumentsRequest
								{
									filter = "fintoolid in (" + batch.Select(id => id.ToString()).Join(",") + ")" + (filter.HasAny() ? "and " + filter : string.Empty),
									pageSize = 5000,
								})
							.Select(r =>
								AllPagesFetcher.FetchAllPages(r, page => _infoApi.InstrumentsAsync(page)).ValueOrThrow())))
					.SelectMany(t => t)
					.ToArray();
			}
			else
			{
				// Without ids, one paged request carries only the caller's filter, which may be
				// null.
				resource.filter = filter;
				resource.pageSize = 5000;
				response = await AllPagesFetcher.FetchAllPages(resource, page => _infoApi.InstrumentsAsync(page)).ValueOrThrow();
			}

			data = response.MapTo<TradingInstrumentsFieldsEx>(_mapper);

			// Rows are tied to the requested codes only when codes were passed.
			return instrumentTypedIds.HasAny() ? data.UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, found) : data;
		}

		/// <summary>
		/// One column definition per classificator. The English fields repeat the Russian names,
		/// and the group code is "g_" plus the group id ("g_3" for group 3). Sorted by short
		/// Russian name.
		/// </summary>
		public async Task<IEnumerable<ClassificationColumnDefinition>> GetClassificationAsync(ClassificationCodesUsage usage)
		{
			var response = (await _infoApi.ClassificationCodesAsync(usage).ValueOrThrow())
				.Groups.SelectMany(
					g =>
						g.Classificators.Select(
							c =>
								new ClassificationColumnDefinition
								{
									Id = c.Id,
									Code = c.Id.ToString(),
									NameRus = c.ShortNameRus,
									FullNameRus = c.FullNameRus,
									NameEng = c.ShortNameRus,
									FullNameEng = c.FullNameRus,
									GroupCode = $"g_{g.Id}",
									GroupName = g.ShortNameRus,
									GroupNameFull = g.FullNameRus,
								}
						)
				)
				.OrderBy(v => v.NameRus);
			return response;
		}

		/// <summary>
		/// Runs the caller's query with the resolved primary ids. Rows are ordered by their role's
		/// position in the role list; a null role counts as 0, and an unlisted role gets index -1,
		/// which sorts it first. The rows are joined to the instrument, company and role caches and
		/// then filtered by cover type and requested roles.
		/// </summary>
		public async Task<IEnumerable<T>> GetOrganizersAsync<T, TCacheItem>(
			BaseOrganizersByIdsSettings settings,
			(IDictionary<TypedId, TCacheItem>, IDictionary<TypedId, FindResult>) findResult,
			Func<IEnumerable<long>, Task<IQueryResult<IEnumerable<T>>>> query
		)
			where T : class, IOrganizersBy, IRequestedCode, new()
			where TCacheItem : ICacheItem
		{
			var roles = await GetOrgRolesAsync();

			IEnumerable<T> rows = await query(findResult.Item1.GetPrimaryIds())
				.ValueOrThrow();

			var rolesOrder = roles.Select(v => v.id).ToList();
			var rolesCache = SimpleCacheFactory.CreateOrgRolesCache(roles);
			var updated = rows
				.OrderBy(v => rolesOrder.IndexOf(v.id_org_role ?? 0))
				.UpdateJoins(_fintoolCache, _companiesCache, rolesCache);

			// Collects the offeror instruments that have an open CALL offer today. If there are no
			// offerors or the cover type is None, the API is not called and the set is empty; a
			// null API result gives null.
			async Task<HashSet<long>?> GetOffercAsync()
			{
				var offercuids = updated.Where(v => v.IsOfferor())
					.Distinct(v => v.fintoolid.Value);

				if (!offercuids.Any() || settings.CoverType == CoverType.None)
				{
					return new HashSet<long>();
				}

				// Today as an SQL date literal, used on both sides of the order window.
				var filterDate = DateTime.Today.ToUnspecified().ToSqlDate();

				IEnumerable<TimeTableFields>? callInfo = await _infoApi.CalendarAsync(new CalendarRequest
				{
					FintoolIds = offercuids,
					EventTypes = new[] { "CALL" },
					Filter = $"TypeOperation='O' and EndOrder >= {filterDate} and " +
					         $"(RateDate <= {filterDate} and endOrder >= {filterDate} or RateDate is null and endOrder >= {filterDate})",
				}).ValueOrThrow();

				return callInfo?.Distinct(v => v.FinToolID.Value).ToHashSetSafe();
			}

			var offercuidsNch = await GetOffercAsync();
			// Requested role codes are resolved through the same roles cache; with no roles in the
			// settings, the codes passed are null.
			var foundRoles = rolesCache.FindItems(settings.Roles?.Codes).Item1
				.Select(v => v.Value.id)
				.ToHashSetSafe();

			return updated
				.FilterByCoverType(settings.CoverType, offercuidsNch)
				.FilterByRoles(foundRoles);
		}

		/// <summary>
		/// Получить коды всех ролей в виде дерева с учетом DfaTypes
		/// </summary>
		/// <param name="withGroupNames">Устанавливает будет ли выводиться заголовок группы OrgRolesGroups перед перечнем ролей группы, если false то перед перечнем ролей группы будет пустая строка.</param>
		/// <param name="getDfaRoles">Устанавливает будут ли выводиться роли Dfa или нет (присутствует в списках ролей для Dfa и для остальных ролей)</param>
		/// <returns>Роли и группы ролей</returns>
		public async Task<IEnumerable<OrgRole>> GetOrgRolesTreeAsync(bool withGroupNames = false, bool getDfaRoles = false)
		{
			// Groups and their role lists come from resource fields, while the roles themselves
			// come from the API.
			IEnumerable<OrgRoleGroup> groups = _resourceProvider.GetFields<OrgRoleGroup>();

			IEnumerable<ListOrgRolesFields> getRoles = await GetOrgRolesAsync();
			IEnumerable<OrgRole> roles = getRoles.MapTo<OrgRole>(_mapper);

			if (getDfaRoles)
			{
				IEnumerable<Efir.DataHub.Models.Models.Dfa.ListOrgRolesFields> dfaRoles = await _dfaApi.OrgRolesAsync().ValueOrThrow();

				// The ids of roles that the Dfa API also lists; only these are marked "X" below.
				var dfaRolesHashSet = dfaRoles.ToHashSet(r => r.Id);

				roles = roles.ForEach(
					r => r.Dfa = r.RoleId.HasValue && dfaRolesHashSet.Contains(r.RoleId.Value)
						? "X"
						: string.Empty);

				// Dfa roles without a code take their short Russian name as the code.
				roles.Where(r => r.Dfa.Is()).ForEach(r => r.Code ??= r.ShortNameRus).ToList();
			}
			else
			{
				// Without Dfa roles, the group coded "Dfa" is left out entirely.
				groups = groups.Where(g => !g.Code.EqualsInvariant("Dfa"));
			}

			// For each group, emits a header row (its GroupCode set only when withGroupNames)
			// followed by the group's roles in Order sequence. A role belonging to several groups
			// appears under each of them.
			return roles == null
				? null
				: groups.SelectMany(
					g => new OrgRole
					{
						GroupCode = withGroupNames ? g.Code : null,
						Code = g.Code,
						NameRus = g.NameRus,
						FullNameRus = g.FullNameRus,
						NameEng = g.NameEng,
						FullNameEng = g.FullNameEng,
					}.Yield()
					 .Concat(
						 roles.Where(role => g.Roles.Contains(role.RoleId.Value))
							  .OrderBy(role => role.Order)
							  .Select(
								  role =>
								  {
									  // Sets GroupCode on the shared role object itself, so a role
									  // listed in several groups ends up with the last group's
									  // code.
									  role.GroupCode = g.Code;
									  return role;
								  }
							  )
					 )
				);
		}

		public Task<IEnumerable<ItemCategory>> GetCategoriesAsync(
			long[] itemIds,
			int[] categoryTypeIds,
			ClassificationCodesUsage usage
		)
		{
			// An empty item or category type list returns nothing without calling the API.
			if (itemIds.HasNothing() || categoryTypeIds.HasNothing())
			{
				return Task.FromResult(Enumerable.Empty<ItemCategory>());
			}

			var categoriesHash = categoryTypeIds.ToHashSetSafe();
			return usage == ClassificationCodesUsage.Emitents
				? GetEmitentsCategoriesAsync()
				: GetFintoolsCategoriesAsync();

			// Each emitent's main category comes first, and only the requested category types are
			// kept. The category name comes from the dictionary and is null for an unknown id.
			async Task<IEnumerable<ItemCategory>> GetEmitentsCategoriesAsync()
			{
				IEnumerable<EmitentCategoryValueFields> data = await _infoApi
					.EmitentCategoryValueAsync(itemIds, categoriesHash)
					.ValueOrThrow();

				IEnumerable<Efir.DataHub.Models.Models.Dictionary.EmitentCategoryFields> cats = await _dictionaryComProvider.GetEmitentCategoryAsync();
				Dictionary<int, string> categories = cats.ToDictionary(v => v.id, v => v.shortname_rus);
				return data.SelectMany(
					v =>
						v.categories.OrderBy(c => c.is_main ? 0 : 1)
						 .Where(c => categoriesHash.Contains(c.id_type_category))
						 .Select(
							 c =>
								 new ItemCategory
								 {
									 ItemId = v.fininstid,
									 CategoryName = categories.GetValueOrDefault(c.id_category),
									 CategoryTypeId = c.id_type_category,
								 }
						 )
				);
			}

			// Same as the emitent case, but with no main-first ordering.
			async Task<IEnumerable<ItemCategory>> GetFintoolsCategoriesAsync()
			{
				IEnumerable<FintoolCategoryValueFields> data = await _infoApi
					.FintoolCategoryValueAsync(itemIds, categoriesHash)
					.ValueOrThrow();

				IEnumerable<Efir.DataHub.Models.Models.Dictionary.FintoolCategoryFields> cats = await _dictionaryComProvider.GetFintoolCategoryAsync();
				Dictionary<int, string> categories = cats.ToDictionary(v => v.id, v => v.shortname_rus);
				return data.SelectMany(
					v =>
						v.categories.Where(c => categoriesHash.Contains(c.id_type_category))
						 .Select(
							 c =>
								 new ItemCategory
								 {
									 ItemId = v.fintoolid,
									 CategoryName = categories.GetValueOrDefault(c.id_category),
									 CategoryTypeId = c.id_type_category,
								 }
						 )
				);
			}
		}

		/// <summary>
		/// Listings of the instruments on the exchanges on the date, with trading statistics when
		/// withStat is set.
		/// </summary>
		public async Task<IEnumerable<FintoolListingFieldsEx>> FintoolListingAsync(IEnumerable<TypedId> instrumentTypedIds, DateTime? date = null, bool withStat = false)
		{
			// Instruments that resolve to the same fintoolid are fetched once; FetchAsync issues
			// one listing request per instrument.
			var codes = instrumentTypedIds.ToArray();
			var found = _fintoolCache.FindItems(codes);
			var fintools = found.Item1.Values.DistinctBy(v => v.fintoolid).ToList();
			var listings = await fintools.FetchAsync(fintool => _infoApi.FintoolListingAsync(new FintoolListingRequestEx
				{
					id = fintool.fintoolid.ToString(),
					idType = "FINTOOLID",
					date = date,
					withStat = withStat ? 1 : 0
				}))
				.ValueOrThrow();

			var byFintoolId = fintools.ToDistinctDictionary(v => v.fintoolid, v => v);
			// The venue's name from the exchange tree; without the tree the listings keep it empty.
			var exchanges = (await _infoApi.ExchangeTreeAsync()).Value?.ToDistinctDictionary(v => v.id, v => v.fullname_rus);
			// Adds ISIN, nickname and exchange name to each listing, then ties the rows to the
			// requested codes.
			return listings
				.ForEach(v =>
				{
					if (v.fintoolid != null && byFintoolId.TryGetValue(v.fintoolid, out var fintool))
					{
						v.isin = fintool.isincode;
						v.nickName = fintool.nickname;
					}
					v.exchangeName = exchanges?.GetValueOrDefault(v.id_exchange_tree);
				})
				.UpdateRequestedCodes(_fintoolCache, codes, found);
		}

		/// <summary>
		/// Organizers of the instruments' issues in the given roles (all roles when none are
		/// given), with the role names.
		/// </summary>
		public async Task<IEnumerable<OrganizersFieldsExRequested>> GetIssueOrgAndRolesAsync(IEnumerable<TypedId> instrumentTypedIds, IEnumerable<TypedId>? roles = null)
		{
			// With no resolved ids, only the requested-code rows are returned and the API is not
			// called.
			var codes = instrumentTypedIds.ToArray();
			var found = _fintoolCache.FindItems(codes);
			var ids = found.Item1.GetPrimaryIds().ToArray();
			if (!ids.Any())
			{
				return Enumerable.Empty<OrganizersFieldsExRequested>().UpdateRequestedCodes(_fintoolCache, codes, found);
			}

			// The fintoolid condition and, when roles are given, the role condition are joined
			// with " and ". Role codes go through GetRoleIds, so aliases such as "issuer" expand.
			// If no role id survives, "id_org_role in (0)" stands in for the role condition.
			var filter = new[]
				{
					ids.CreateInFilter("fintoolid"),
					roles.HasAny() ? GetRoleIds(roles.GetIds().ToArray()).CreateInFilter("id_org_role") ?? "id_org_role in (0)" : null,
				}
				.NoNulls()
				.Join(" and ");
			var organizers = await _infoApi.OrganizersAsync<OrganizersFieldsExRequested>(new OrganizersField { filter = filter }).ValueOrThrow();

			// Maps role id to short Russian name; a row with no role looks up id 0.
			var roleNames = (await GetOrgRolesAsync()).MapTo<OrgRole>(_mapper)
				.Where(v => v.RoleId.HasValue)
				.ToDistinctDictionary(v => v.RoleId.Value, v => v.ShortNameRus);
			return organizers
				.ForEach(v => v.RoleName = roleNames.GetValueOrDefault(v.id_org_role ?? 0))
				.UpdateRequestedCodes(_fintoolCache, codes, found);
		}

		/// <summary>
		/// Classification codes of the instruments or companies (by the cache type) for the given
		/// classificators and period; the period starts today when no start is given.
		/// </summary>
		public async Task<IEnumerable<CommonClassificationFields>> GetClassificationDataAsync<T>(TypedId[] codes, long[] classificationCodes, DateTime? dateFrom, DateTime? dateTo, ITypedCache<T> cache, ClassificationType classification) where T : class, ICacheItem
		{
			// Codes that do not resolve to a primary id are left out; none at all gives an empty
			// result.
			var ids = cache.GetPrimaryIds(codes).ToArray();
			if (!ids.Any())
			{
				return Enumerable.Empty<CommonClassificationFields>();
			}

			// The cache's item type selects both the id column and the endpoint: the emitent
			// endpoint for companies and the instrument endpoint otherwise.
			var idField = typeof(T) == typeof(EmitentsCacheFieldsEx) ? "fininstid" : "fintoolid";
			// With no classificator codes the code condition is null and is dropped when the batch
			// filter is joined.
			var codesFilter = classificationCodes.CreateInFilter("id_code");
			// The period starts today when no start date is given; a null end date is passed
			// through as null.
			var periodRequest = new CommonClassificationRequest { dateFrom = dateFrom ?? DateTime.Today.ToUnspecified(), dateTo = dateTo };
			return await AllPagesFetcher.FetchAsync(
					ids.PrepareInBatch(batch => periodRequest.With(r => r.filter = new[] { batch.CreateInFilter(idField), codesFilter }.NoNulls().Join(" and "))),
					v => idField == "fininstid" ? _infoApi.EmitentClassificationAsync(v) : _infoApi.FintoolClassificationAsync(v))
				.ValueOrThrow<CommonClassificationFields>();
		}

		/// <summary>
		/// Reads every category type (the type filter is null) and flattens each emitent's
		/// categories into rows that carry its inn and ogrn.
		/// </summary>
		public async Task<IEnumerable<EmitentCategoryFields>> GetEmitentsCategoriesAsync(TypedId[] codes)
		{
			var found = _companiesCache.FindItems(codes);
			if (found.Item1.Count == 0)
			{
				return Enumerable.Empty<EmitentCategoryFields>()
					.UpdateRequestedCodes(_companiesCache, codes, found);
			}

			return (
				                                  await _infoApi.EmitentCategoryValueAsync(
					                                  found.Item1.GetPrimaryIds(),
					                                  null
				                                  )
				                                        .ValueOrThrow()
			                                  )
			                                  .SelectMany(
				                                  v =>
					                                  v.categories.Select(
						                                          c =>
							                                          new EmitentCategoryFields
							                                          {
								                                          fininstid = v.fininstid,
								                                          id_category = c.id_category,
								                                          id_type_category = c.id_type_category,
								                                          is_main = c.is_main,
								                                          inn = v.inn,
								                                          ogrn = v.ogrn,
							                                          }
					                                          )
					                                          .ToArray()
			                                  )
			                                  .UpdateRequestedCodesDistinct(_companiesCache, codes, found);
		}

		/// <summary>
		/// Same as the emitent version, but each row carries the instrument's ISIN, NRD and
		/// registration codes.
		/// </summary>
		public async Task<IEnumerable<FintoolCategoryFields>> GetFintoolsCategoriesAsync(TypedId[] codes)
		{
			var found = _fintoolCache.FindItems(codes);
			if (found.Item1.Count == 0)
			{
				return Enumerable.Empty<FintoolCategoryFields>()
					.UpdateRequestedCodes(_fintoolCache, codes, found);
			}

			return (await _infoApi.FintoolCategoryValueAsync(found.Item1.GetPrimaryIds(), null).ValueOrThrow())
			      .SelectMany(
				      v =>
					      v.categories.Select(
							      c =>
								      new FintoolCategoryFields
								      {
									      fintoolid = v.fintoolid,
									      id_category = c.id_category,
									      id_type_category = c.id_type_category,
									      isincode = v.isincode,
									      nrdcode = v.nrdcode,
									      regcode = v.regcode,
								      }
						      )
						      .ToArray()
		      )
		      .UpdateRequestedCodesDistinct(_fintoolCache, codes, found);
		}
		/// <summary>
		/// Получить возможные значения перечислимых полей
		/// </summary>
		/// <returns>Возможные значения перечислимых полей</returns>
		public async Task<IEnumerable<EnumValuesFields>> GetEnumValuesAsync(string dictionaryName, string fieldName)
		{
			// Picks the stored values for this dictionary and field pair, matched
			// case-invariantly.
			IEnumerable<EnumValuesFields> GetCachedValues()
			{
				return _localStorage.EnumValuesRepository.GetData()
				                    .Where(v =>
					                           v.DictionaryName.EqualsInvariant(dictionaryName)
					                           && v.FieldName.EqualsInvariant(fieldName))
				                    .SimpleMapTo<EnumValuesFields>()
				                    .ToList();
			}

			if (_localStorage.EnumValuesRepository.HasData())
			{
				var cached = GetCachedValues();
				// Stored data that has nothing for this pair still leads to an API request.
				if (cached.Any())
				{
					return cached;
				}
			}

			var request = new EnumValuesRequest { dictionaryName = dictionaryName, fieldName = fieldName };
			IEnumerable<EnumValuesFields> data = await _infoApi.EnumValuesAsync(request).ValueOrThrow();

			// The values are tagged with the dictionary and field names so GetCachedValues can
			// find them later.
			IEnumerable<EnumValuesRepoModel> cachedModels = data.SimpleMapTo<EnumValuesRepoModel>()
			                                                    .ForEach(v =>
			                                                    {
				                                                    v.DictionaryName = dictionaryName;
				                                                    v.FieldName = fieldName;
			                                                    });
			// The save runs in the background; the caller gets the API data, not the stored
			// models.
			_localStorage.EnumValuesRepository.SaveDataInBackground(cachedModels);

			return data;
		}
	}
}
