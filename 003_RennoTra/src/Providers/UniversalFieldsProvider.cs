/*
 * Builds the column lists that table functions expose. For each requested column type it picks one
 * source: a dedicated builder for the special types, otherwise resource-defined fields, otherwise
 * fields reflected from the model type. GetFieldsAsync is the entry point. GetSpecialColumnsAsync
 * matches the exact type and calls a private builder, which merges model fields, resource fields
 * and data-hub API responses. The result is then filtered by the type's exclusion attribute and
 * reordered against default-field lists read once from an embedded JSON resource. Enum values for
 * reference-data and indicator columns come from a per-instance cache that loads on first use, and
 * the synchronous wrappers run the async path on the thread pool and block.
 */
using Autofac;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.CorporateAction;
using Efir.DataHub.Models.Models.Dfa;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Models.Indicator;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Models.RUPrice;
using Efir.DataHub.Models.Requests.V2.Info;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.Ratings;
using RennoTra.Models.SheetFunctions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using AuctionDataFields = Efir.DataHub.Models.Models.Bond.AuctionDataFields;

namespace RennoTra.Providers;

/// <summary>
/// Провайдер полей, т.е. колонок таблиц 
/// </summary>
public class UniversalFieldsProvider : IUniversalFieldsProvider
{
	private readonly IEfirAddin _addin;
	private readonly IAddInLogger _logger;
	private readonly IEfirMapper _mapper;
	private readonly IModelFieldsProvider _modelFieldsProvider;
	private readonly IMoexProvider _moexProvider;
	private readonly IResourceFieldsProvider _resourceFieldsProvider;
	private readonly IMainReferenceFieldsProvider _mainReferenceFieldsProvider;
	private readonly ICorporateActionsProvider _corporateActionsProvider;
	private readonly IDictionaryComProvider _dictionaryComProvider;
	private readonly IInfoComProvider _infoComProvider;
	private readonly IEmitentApi _emitentApi;
	private readonly IRuPriceApi _ruPriceApi;
	/// <summary>
	/// Used only by GetMultiHistoryColumns, which asks it for the snapshot fields of group 0.
	/// </summary>
	private readonly IFieldsProvider _multiHistoryfieldsProvider;
	private readonly IBondApi _bondApi;
	private readonly IInfoApi _infoApi;
	private readonly IDfaApi _dfaApi;

	/// <summary>
	/// Поля по умолчанию для типов колонок
	/// </summary>
	private static readonly Dictionary<string, List<string>> _defaultFields;

	/// <summary>
	/// Only stores the injected services. No remote call happens during construction, because the
	/// enum cache is merely wired to GetEnumValues here.
	/// </summary>
	public UniversalFieldsProvider(
		IEfirAddin addin,
		IAddInLogger logger,
		IEfirMapper mapper,
		IModelFieldsProvider modelFieldsProvider,
		IResourceFieldsProvider resourceFieldsProvider,
		IMainReferenceFieldsProvider mainReferenceFieldsProvider,
		ICorporateActionsProvider corporateActionsProvider,
		IDictionaryComProvider dictionaryComProvider,
		IInfoComProvider infoComProvider,
		IEmitentApi emitentApi,
		IRuPriceApi ruPriceApi,
		IMoexProvider moexProvider,
		IFieldsProvider multiHistoryfieldsProvider,
		IBondApi bondApi,
		IInfoApi infoApi,
		IDfaApi dfaApi)
	{
		_addin = addin;
		_logger = logger;
		_mapper = mapper;
		_modelFieldsProvider = modelFieldsProvider;
		_resourceFieldsProvider = resourceFieldsProvider;
		_mainReferenceFieldsProvider = mainReferenceFieldsProvider;
		_corporateActionsProvider = corporateActionsProvider;
		_dictionaryComProvider = dictionaryComProvider;
		_infoComProvider = infoComProvider;
		_emitentApi = emitentApi;
		_ruPriceApi = ruPriceApi;
		_moexProvider = moexProvider;
		_multiHistoryfieldsProvider = multiHistoryfieldsProvider;
		_bondApi = bondApi;
		_infoApi = infoApi;
		_dfaApi = dfaApi;
		// The Lazy uses the default thread-safe mode, so the first reader of _enumValues.Value
		// runs GetEnumValues once and later readers reuse that dictionary. An exception thrown
		// during that load is cached and rethrown on every later read.
		_enumValues = new Lazy<Dictionary<(string Catalog, string Field), IEnumerable<IEnumItem>>>(GetEnumValues);
	}

	/// <summary>
	/// Runs once per process before the type is first used. It reads the DefaultFields resource as
	/// UTF-8 JSON that maps a column type's full name to an ordered list of field codes. If the
	/// resource is absent, GetString receives null and throws, so the type initializer fails and
	/// every later use of the class throws.
	/// </summary>
	static UniversalFieldsProvider()
	{
		var defaultFieldsResource = ResourceData.ResourceManager.GetObject("DefaultFields");
		_defaultFields = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(Encoding.UTF8.GetString((byte[])defaultFieldsResource));
	}

	/// <summary>
	/// Запустить явно команду, по значению generic типа, для которого чудодейственно создаётся экземпляр <see cref="UniversalFieldsProvider"/> через магию контейнеров ЕФИР.EXCEL
	/// </summary>
	/// <param name="commandTypes">Типы колонок</param>
	public void RunFieldsCommand((Type, Type) commandTypes)
	{
		// Passes the pair of types straight to the add-in; this provider does nothing else with
		// it.
		_addin.RunCommand(commandTypes);
	}

	/// <summary>
	/// Обёртка метода <see cref="GetFieldsAsync{T}"/>
	/// </summary>
	/// <remarks>
	/// Используется для тестов, когда контейнер не заполнен и необходимо создать <see cref="IUniversalFieldsProvider"/> явно
	/// </remarks>
	/// <typeparam name="T">Тип колонки</typeparam>
	/// <returns>Колонки</returns>
	public IEnumerable<T> GetCastedFields<T>()
		where T : BaseColumns =>
		GetFields<T>().Cast<T>();

	/// <summary>
	/// Обёртка метода <see cref="GetFieldsAsync{T}"/>
	/// </summary>
	/// <remarks>
	/// Используется для тестов, когда контейнер не заполнен и необходимо создать <see cref="IUniversalFieldsProvider"/> явно
	/// </remarks>
	/// <typeparam name="T">Тип колонки</typeparam>
	/// <returns>Колонки</returns>
	public IEnumerable<BaseColumns> GetFields<T>() =>
		Task.Run(async () => await GetFieldsAsync<T>()).Result;

	/// <summary>
	/// Обёртка метода <see cref="GetFieldsAsync(Type)" />
	/// </summary>
	/// <remarks>
	/// Используется для тестов, когда контейнер не заполнен и необходимо создать <see cref="IUniversalFieldsProvider" /> явно
	/// </remarks>
	/// <param name="t">Тип колонки</param>
	/// <returns>Колонки</returns>
	public IEnumerable<object> GetFields(Type t) =>
		Task.Run(async () => await GetFieldsAsync(t)).Result;

	/// <summary>
	/// Постоянный приём для создания функции таблицы с заранее определенным <see cref="BaseColumns"/>
	/// </summary>
	/// <typeparam name="T">Тип колонок</typeparam>
	/// <returns>Колонки</returns>
	public Task<IEnumerable<BaseColumns>> GetFieldsAsync<T>() =>
		GetFieldsAsync(typeof(T));


	/// <summary>
	/// Постоянный приём для создания функции таблицы с заранее определенным <see cref="BaseColumns"/>
	/// </summary>
	/// <param name="tFields">Тип колонки</param>
	/// <returns>Колонки</returns>
	public async Task<IEnumerable<BaseColumns>> GetFieldsAsync(Type tFields)
	{
		// Source precedence: a special builder's non-null result always wins. Only when it returns
		// null does the resource provider get a chance, and only if the resource provider lacks
		// the type is the model reflected. A special builder can itself return null (the
		// corporate-actions one does when no action fields arrive), and then these fallbacks are
		// tried for that type too.
		IEnumerable<BaseColumns> columns = await GetSpecialColumnsAsync(tFields) ?? (_resourceFieldsProvider.ContainsObject(tFields)
			? _resourceFieldsProvider.GetFields(tFields).Cast<BaseColumns>()
			: GetEfirModel(tFields));

		// Reached only when the chosen source returned null; an empty sequence is accepted and
		// yields an empty list.
		if (columns == null)
		{
			throw new Exception("Тип " + tFields.FullName + " не реализован в провайдере полей");
		}

		// Exclusion runs before default handling, so excluded codes never take a position in the
		// ordering. ToList enumerates the whole chain once and returns a fixed list with the final
		// Order and IsDefault values.
		return ApplyDefaultFields(ExcludeFields(columns)).ToList();

		IEnumerable<BaseColumns> ExcludeFields(IEnumerable<BaseColumns> fields)
		{
			// The optional ExcludeFieldsAttribute on the column type supplies extra codes to drop;
			// without it the list is just IsEmpty.
			IEnumerable<string> excluded = tFields.GetCustomAttribute<ExcludeFieldsAttribute>()?.ExcludeFields;
			// IsEmpty is always excluded, whatever the attribute lists.
			HashSet<string> fieldsToExclude = new[] { "IsEmpty" }.Concat(excluded ?? Enumerable.Empty<string>()).ToHashSetInvariant();
			// Columns are matched against the exclusion set by Code only.
			return fields.Where(f => !fieldsToExclude.Contains(f.Code));
		}

		IEnumerable<BaseColumns> ApplyDefaultFields(IEnumerable<BaseColumns> fields)
		{
			// The JSON lookup is keyed by the column type's full name, not by its short name.
			if (!_defaultFields.TryGetValue(tFields.FullName, out var defaultFields))
			{
				// With no JSON entry the incoming flags are trusted if any column is already
				// default. Otherwise the first ten in sequence become default: with 15 columns and
				// none flagged, indices 0–9 get IsDefault true and 10–14 false.
				return fields.Any(v => v.IsDefault) ? fields : fields.ForEach((f, i) => f.IsDefault = i < 10);
			}
			// This checks the unfiltered columns, not the filtered sequence. When a RequestedCode
			// column exists, the three request columns are put in front of the JSON list so they
			// sort first.
			if (columns.Any(c => c.Code == "RequestedCode"))
			{
				defaultFields = new List<string> { "RequestedCode", "RequestedType", "RequestedCodeError" }.Concat(defaultFields).ToList();
			}
			// Both the JSON codes and the column codes are upper-cased, so the match ignores case.
			defaultFields = defaultFields.Select(v => v.ToUpper()).ToList();
			// Listed columns sort by their list position (0..n-1). Unlisted columns with an
			// explicit Order get Order+1000, and the rest get 1000, 1001 and so on in encounter
			// order. Example: list [A, B], fields C (Order 5), A, D (no Order), B give keys 1005,
			// 0, 1000, 1, so the sorted result is A, B, D, C.
			int currentNotDefaultFieldIndex = 1000;
			return fields.OrderBy(f =>
			{
				int num = defaultFields.IndexOf(f.Code.ToUpper());
				if (num == -1)
				{
					num = f.Order.HasValue ? f.Order.Value + 1000 : currentNotDefaultFieldIndex++;
					// Any column outside the JSON list loses a default flag it carried, even one
					// set by a special builder.
					f.IsDefault = false;
				}
				else
				{
					f.IsDefault = true;
				}
				// Order briefly holds the sort key; after sorting it is overwritten with the
				// 0-based position, so A, B, D, C end up numbered 0, 1, 2, 3.
				f.Order = num;
				return num;
			}).ForEach((f, i) => f.Order = i);
		}
	}

	/// <summary>
	/// Generic shorthand for the Type overload.
	/// </summary>
	private IEnumerable<BaseColumns> GetEfirModel<T>() =>
		GetEfirModel(typeof(T));

	/// <summary>
	/// Takes the model fields of the type, formats them by the type's property types and numbers
	/// them 0..n-1. For types implementing IRequestedCode the array first passes through
	/// WithRequested without identifier checking. Numbering comes last, so the numbers follow the
	/// sequence WithRequested returns.
	/// </summary>
	private IEnumerable<BaseColumns> GetEfirModel(Type tFields)
	{
		GenericColumnDefinition[] columns = _modelFieldsProvider.GetFields(tFields)
			.FormatByTypes(tFields.GetPropertyTypesDict())
			.ToArray();

		return (!typeof(IRequestedCode).IsAssignableFrom(tFields) ? columns : columns.WithRequested(withCheckIdentifier: false))
			.ForEach(delegate (GenericColumnDefinition v, int i)
			{
				v.Order = i;
			});
	}

	/// <summary>
	/// Projects each model field description into a new TCol that carries only Code, NameRus and
	/// ColumnType; every other property keeps TCol's default value.
	/// </summary>
	private IEnumerable<BaseColumns> GetModelFields<TDh, TCol>()
		where TCol : BaseColumns, new() =>
		from v in _modelFieldsProvider.GetFields<TDh>().Values
		select new TCol
		{
			Code = v.Code,
			NameRus = v.NameRus,
			ColumnType = v.ColumnType
		};

	/// <summary>
	/// Matching is by exact type equality, so a subclass of any listed type is not matched and
	/// falls through to null. Two pairs share a builder: the two metadata types, where the flag
	/// selects the dictionary variant, and the two MSFO report types.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetSpecialColumnsAsync(Type tFields)
	{
		if (tFields == typeof(AuctionDataFieldsEx)) return GetAuctionDataFieldsEx();
		if (tFields == typeof(BondDateField)) return await GetBondDateFieldsAsync();
		if (tFields == typeof(CAFields)) return await GetCorporateActionFieldsAsync();
		if (tFields == typeof(CalculatedBond)) return GetCalculatedBondFields();
		if (tFields == typeof(CompanyColumn)) return GetCompanyColumns();
		if (tFields == typeof(CompanyGroupsChainsEx)) return GetCompanyGroupsChains();
		if (tFields == typeof(ConstituentColumns)) return GetConstituentColumns();
		if (tFields == typeof(CountriesFieldsEx)) return await GetCountriesFieldsAsync();
		if (tFields == typeof(CurrenciesFieldsEx)) return GetCurrenciesFields();
		if (tFields == typeof(TypeGroupsFields)) return await GetDfaTypeGroupsFieldsAsync();
		if (tFields == typeof(DfaTimeTableFieldsEx)) return GetDfaTimeTableFields();
		if (tFields == typeof(EmitentTypeCategoryFields)) return await GetEmitentCategoryTypesAsync();
		if (tFields == typeof(EndOfDayOnExchangeFieldsEx)) return EndOfDayOnExchangeFields();
		if (tFields == typeof(FuturesFieldsRetyped)) return GetFuturesColumns();
		if (tFields == typeof(HolidaysFields)) return GetHolidayFields();
		if (tFields == typeof(InstrumentsColumns)) return GetInstrumentsColumns();
		if (tFields == typeof(ListFields)) return GetIndicatorFields();
		if (tFields == typeof(LiqRatingParamsFields)) return GetLiqRatingParamsFields();
		if (tFields == typeof(MetadataColumns) || tFields == typeof(MetadataDictionaryColumns)) return await GetMainReferenceColumnsAsync(tFields == typeof(MetadataDictionaryColumns));
		if (tFields == typeof(MoexHistoryColumn)) return await GetMoexHistoryColumnsAsync();
		if (tFields == typeof(MultipliersFieldsEx)) return await GetMultipliersFieldsAsync();
		if (tFields == typeof(MultiHistoryField)) return GetMultiHistoryColumns();
		if (tFields == typeof(MsfoReportFields) || tFields == typeof(MsfoReportFieldsHyperEx)) return GetMsfoReportFields();
		if (tFields == typeof(SecColumnsFields)) return await GetSecColumnsFieldsAsync();
		if (tFields == typeof(PriceCenterHistoryField)) return await GetPriceCenterHistoryFieldsAsync();
		if (tFields == typeof(PriceCenterHistoryGroup)) return await GetPriceHistoryColumnGroupsAsync();
		if (tFields == typeof(RsbuColumns)) return GetRSBUColumns();
		if (tFields == typeof(TimeTableFieldsColumns)) return GetTimeTableFields();
		if (tFields == typeof(FintoolTypeCategoryFields)) return await GetFintoolCategoryTypesAsync();
		if (tFields == typeof(EmitentsCacheFieldsEx)) return GetEmitentsCacheFields();
		if (tFields == typeof(EmitentsFieldsReduced)) return GetEmitentsFieldsReduced();
		if (tFields == typeof(FintoolFieldsReduced)) return await GetFintoolFieldsReducedAsync();
		if (tFields == typeof(HistoryFullFieldsEx)) return await GetHistoryFullFieldsAsync();
		if (tFields == typeof(ScaleValueFieldsEx)) return GetScaleValuesFields();

		// Null tells GetFieldsAsync that the type has no dedicated builder and the resource or
		// model fallback applies.
		return null;
	}

	#region Частные случаи

	/// <summary>
	/// Columns follow the property order of CompanyGroupsChainsEx. The Russian name comes from a
	/// Description attribute, else from the model field of the same name, else from the property
	/// name itself. Codes in _groupsChainsTextColumns get text format, and all others get no
	/// explicit format.
	/// </summary>
	private IEnumerable<BaseColumns> GetCompanyGroupsChains()
	{
		 var modelFields = _modelFieldsProvider.GetFields<Efir.DataHub.Models.Models.Emitent.CompanyGroupChainLinkBase>();
		return typeof(CompanyGroupsChainsEx)
			.GetProperties()
			.Select((v, i) => new GenericColumnDefinition
			{
				Code = v.Name,
				NameRus = v.GetCustomAttribute<DescriptionAttribute>()?.Description ?? modelFields.GetValueOrDefault(v.Name)?.NameRus ?? v.Name,
				NumberFormat = _groupsChainsTextColumns.Contains(v.Name) ? ExcelNumberFormat.Text : null,
				Order = i,
			});
	}
	
	/// <summary>
	/// Starts from the model fields of Info.InstrumentsFields and overlays Required, NameEng and
	/// NumberFormat from the resource column with the same code. Model fields without a resource
	/// counterpart keep their model values.
	/// </summary>
	private IEnumerable<BaseColumns> GetInstrumentsColumns()
	{
		var efirModel = GetModelFields<Efir.DataHub.Models.Models.Info.InstrumentsFields, InstrumentsColumns>().ToList();
		var eng = _resourceFieldsProvider.GetFields<InstrumentsColumns>().ToDictionaryInvariant(v => v.Code);
		// The model's is_main code is renamed to main before the overlay, so the resource entry
		// keyed main is the one merged into it. First throws if the model has no is_main field.
		efirModel.First(v => v.Code == "is_main").Code = "main";
		efirModel.ForEach(v =>
		{ 
			if (eng.GetValueOrDefault(v.Code) is not { } c) return;
			v.Required = c.Required;
			v.NameEng = c.NameEng;
			v.NumberFormat = c.NumberFormat;
		});
		return efirModel;
	}

	/// <summary>
	/// Returns null when the provider gives no action fields, which sends CAFields to the resource
	/// or model fallback in GetFieldsAsync. Otherwise the fields are mapped to CAFields and sorted
	/// by their Order.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetCorporateActionFieldsAsync()
	{
		var actionFields = await _corporateActionsProvider.GetActionFieldsAsync();
		return actionFields == null
			? null
			: actionFields.MapTo<CAFields>(_mapper).OrderBy(v => v.Order);
	}
	
	/// <summary>
	/// Builds reference-data columns in four steps. It loads them from the main-reference provider
	/// (the dictionary variant mapped to MetadataDictionaryColumns, the other loaded with privilege
	/// checking), then appends SelectFintoolCacheFields model fields whose codes are not yet
	/// present. It then sets formats, enum values, required flags and a default group. Finally it
	/// regroups the dictionary variant, keeps only property names of SelectFintoolCacheFieldsEx and
	/// renumbers from 0.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetMainReferenceColumnsAsync(bool isDictionary)
	{
		var dhFields = (isDictionary
				? (await LoadColumnsAsync()).Cast<MetadataDictionaryColumns>().WithRequested(true)
				: (await LoadColumnsAsync()).WithRequested(true))
			.ToList();
		// Appended columns continue the numbering after the loaded ones: with 40 loaded columns,
		// the first extra gets Order 40.
		var efirModel = _modelFieldsProvider.GetFields<SelectFintoolCacheFields>()
			.Where(v => !dhFields.Any(f => f.Code.EqualsInvariant(v.Key)))
			.Select((v, i) => CreateAdditionalColumn(v.Key, v.Value.NameRus, i + dhFields.Count, null));
		dhFields.AddRange(efirModel);
		dhFields.ForEach(col =>
		{
			// The format always comes from _formatColumns, whose keys ignore case. A column whose
			// code is absent there gets null, which replaces any format it already had.
			col.NumberFormat = _formatColumns.GetValueOrDefault(col.Code);
			// The first call here triggers the one-time remote enum load. The lookup key is the
			// catalog referencedata plus the upper-cased DbColumn.
			if (_enumValues.Value.TryGetValue(("referencedata", col.DbColumn.ToUpper()), out var enumItems))
			{
				col.EnumItems = enumItems; 
			}
			// The two request columns are forced to be required whatever the loaded definition
			// says.
			if (col.Code.EqualsInvariant("RequestedCode") || col.Code.EqualsInvariant("RequestedType"))
			{
				col.Required = true;
			}
			// Columns whose GroupCode IsNone are placed in the MODEL group, which matters for the
			// group sort below.
			if (col.GroupCode.IsNone())
			{
				col.GroupCode = "MODEL";
			}
		});
		// Only the dictionary variant is regrouped; the other variant keeps the loaded order
		// followed by the appended model fields.
		var orderedFields = !isDictionary
			? dhFields
			: dhFields
				.OrderBy(col =>
				{
					// Known groups sort by their position in _groupsOrder (0–5). Any other group
					// sorts by its first character's code times 1000: MODEL starts with 'M' (77)
					// and gets 77000, so it follows the known groups, and unknown groups cluster
					// by initial letter. SubGroup breaks ties inside a group.
					var order = _groupsOrder.IndexOf(col.GroupCode);
					if (order == -1) order = col.GroupCode.First() * 1000;
					return order;
				})
				.ThenBy(v => v.SubGroup)
				.ToList();
		// The property filter is applied after sorting, so the renumbering gives gap-free
		// positions among the columns that survive.
		var fieldsFilter = typeof(SelectFintoolCacheFieldsEx).GetPropertyNames().ToHashSetInvariant();
		return orderedFields
			.Where(v => fieldsFilter.Contains(v.Code))
			.ForEach((f, i) => f.Order = i)
			.ToList();

		// Both branches return MetadataColumns-typed sequences; the dictionary branch maps to the
		// derived MetadataDictionaryColumns so the caller can cast back.
		async Task<IEnumerable<MetadataColumns>> LoadColumnsAsync()
		{
			if (isDictionary)
			{
				return (await _mainReferenceFieldsProvider.LoadMainReferenceColumnsAsync()).MapTo<MetadataDictionaryColumns>(_mapper);
			}
			return await _mainReferenceFieldsProvider.LoadMainReferenceFieldsWithPrivilegeCheckingAsync();
		}

		// The caption may be a JSON fragment without braces. When it parses, its description_rus
		// becomes the caption (or the code when description_rus is absent), and a field_group that
		// passes Is() replaces the default MODEL group. The same values feed either column class
		// depending on the variant.
		MetadataColumns CreateAdditionalColumn(string code, string caption, int order, string engCaption)
		{
			var groupCode = "MODEL";
			if (TryParseDescription(out var description))
			{
				caption = description.description_rus ?? code;
				if (description.field_group.Is())
				{
					groupCode = description.field_group;
				}
			}
			if (!isDictionary)
			{
				return new MetadataColumns
				{
					Code = code,
					NameRus = caption,
					NameEng = engCaption,
					Order = order,
					GroupCode = groupCode,
				};
			}
			return new MetadataDictionaryColumns
			{
				Code = code,
				NameRus = caption,
				NameEng = engCaption,
				Order = order,
				GroupCode = groupCode,
			};

			bool TryParseDescription(out GroupedFieldDescription value)
			{
				value = null;
				// Only captions containing a colon are tried. For example, the caption
				// "description_rus":"X","field_group":"ID" is wrapped in braces and parsed. Any
				// parse exception is swallowed and the plain caption is kept.
				if (!caption.Contains(":")) return false;

				try
				{
					value = JsonConvert.DeserializeObject<GroupedFieldDescription>("{" + caption + "}");
					return true;
				}
				catch
				{
					return false;
				}
			}
		}
	}
	
	/// <summary>
	/// ValueOrNull is given the logger and this method's name for a failed request. The trailing ??
	/// ensures callers get an empty sequence rather than null when MapTo yields null.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetPriceHistoryColumnGroupsAsync()
	{
		var groups = await _ruPriceApi.HistoryColumnGroupsAsync().ValueOrNull(_logger, nameof(GetPriceHistoryColumnGroupsAsync));
		return groups.MapTo<PriceCenterHistoryGroup>(_mapper) ?? Enumerable.Empty<PriceCenterHistoryGroup>();
	}

	/// <summary>
	/// Resource columns of CompanyColumnGroup come first. EmitentsCacheFields model fields with
	/// codes not already present are appended in the MODEL group, with Order continuing after the
	/// resource count: with 12 resource columns the extras are numbered 12, 13 and so on.
	/// </summary>
	private IEnumerable<CompanyColumn> GetCompanyColumns()
	{
		var resourceFields = _resourceFieldsProvider.GetFields<CompanyColumnGroup>().GetColumns();
		var modelFields = _modelFieldsProvider.GetFields<EmitentsCacheFields>()
			.Where(v => !resourceFields.Any(f => f.Code.EqualsInvariant(v.Key)))
			.Select((v, i) => CreateAdditionalColumn(
				code: v.Key,
				caption: v.Value.NameRus,
				order: i + resourceFields.Count(),
				engCaption: null));
		return resourceFields.Concat(modelFields);

		static CompanyColumn CreateAdditionalColumn(string code, string caption, int order, string engCaption) =>
			new CompanyColumn
			{
				Code = code,
				NameRus = caption,
				NameEng = engCaption,
				Order = order,
				GroupCode = "MODEL",
			};
	}

	/// <summary>
	/// Takes the model RSBU fields except Rows, with NameEng set to the code and text format for
	/// codes in _rsbuTextColumns. The resource RsbuFields mapped to RsbuColumns follow, and the
	/// combined list passes through WithRequested(false).
	/// </summary>
	private IEnumerable<BaseColumns> GetRSBUColumns() =>
		_modelFieldsProvider.GetFields<Efir.DataHub.Models.Models.Emitent.RsbuReportFields>()
			.Where(v => v.Key != "Rows")
			.Select(v => new RsbuColumns
			{
				Code = v.Value.Code,
				NameRus = v.Value.NameRus,
				NameEng = v.Value.Code,
				NumberFormat = _rsbuTextColumns.Contains(v.Value.Code) ? ExcelNumberFormat.Text : null
			})
			.Concat(_resourceFieldsProvider.GetFields<RsbuFields>().MapTo<RsbuColumns>(_mapper))
			.WithRequested(false);

	/// <summary>
	/// Resource defaults come first. Model columns from ConstituentFieldsCommandEx are added only
	/// for codes the resource lacks, and they keep just Code and NameRus.
	/// </summary>
	private IEnumerable<ConstituentColumns> GetConstituentColumns()
	{
		var defaults = _resourceFieldsProvider.GetFields<ConstituentColumns>();
		var defaultsHash = defaults.Select(v => v.Code).ToHashSetInvariant();
		var model = GetEfirModel<ConstituentFieldsCommandEx>()
			.Where(f => !defaultsHash.Contains(f.Code))
			.Select(f => new ConstituentColumns
			{
				Code = f.Code,
				NameRus = f.NameRus,
			});

		return defaults.Concat(model).WithRequested(withCheckIdentifier: false);
	}

	/// <summary>
	/// A null from the MOEX provider becomes an empty sequence; each raw column is wrapped by the
	/// MoexHistoryColumn constructor.
	/// </summary>
	private async Task<IEnumerable<MoexHistoryColumn>> GetMoexHistoryColumnsAsync()
	{
		var columns = await _moexProvider.GetHistoryColumnsAsync();
		return columns?.Select(v => new MoexHistoryColumn(v)) ?? Enumerable.Empty<MoexHistoryColumn>();
	}

	private IEnumerable<BaseColumns> GetMultiHistoryColumns()
	{
		return _multiHistoryfieldsProvider.GetSnapshotFieldsInGroup(0);
	}

	/// <summary>
	/// Same pattern as the history columns: null becomes empty, and each MOEX column is wrapped in
	/// a GenericColumnDefinition.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetSecColumnsFieldsAsync()
	{
		var columns = await _moexProvider.GetSecColumnsAsync();
		return columns?.Select(v => new GenericColumnDefinition(v)) ?? Enumerable.Empty<GenericColumnDefinition>();
	}
	
	/// <summary>
	/// Maps TimeTableFieldsEx model fields to TimeTableFieldsColumns. ID, EventDate and EventType
	/// become required, and ID gets a fixed Russian short name and full name.
	/// </summary>
	private IEnumerable<TimeTableFieldsColumns> GetTimeTableFields()
	{
		return _modelFieldsProvider.GetFields<TimeTableFieldsEx>()
			.Values
			.MapTo<TimeTableFieldsColumns>(_mapper)
			.ForEach(
				v =>
				{
					if (_requiredCalendarFields.Contains(v.Code)) v.Required = true;
					if (v.Code.EqualsInvariant("ID"))
					{
						v.NameRus = "Идентификатор";
						v.FullNameRus = "Идентификатор";
					}
				}
			);
	}

	/// <summary>
	/// source_link moves to the end while the other columns keep their relative order, because
	/// OrderBy is stable. Every column except period_begin and period_end is forced to text format.
	/// </summary>
	private IEnumerable<BaseColumns> GetMsfoReportFields()
		=> _modelFieldsProvider.GetFields<MsfoReportFields>().Values
			.WithRequested(false)
			.OrderBy(v => v.Code == "source_link" ? 1 : 0)
			.ForEach(v => {
				if(!_msfoNotTextColumns.Contains(v.Code))
					v.NumberFormat = ExcelNumberFormat.Text;
			});

	/// <summary>
	/// Required is assigned for every column, so columns outside _requiredEndOfDayFields end up not
	/// required even if the model marked them.
	/// </summary>
	private IEnumerable<BaseColumns> EndOfDayOnExchangeFields()
		=> this.GetEfirModel<EndOfDayOnExchangeFieldsEx>().ToArray()
			.Select(v =>
			{
				v.Required = _requiredEndOfDayFields.Contains(v.Code);
				return v;
			});


	/// <summary>
	/// One column per CalculatedBond property, in reflection order. The name comes from the
	/// Description attribute or the property name, and the Excel format comes from the property
	/// type.
	/// </summary>
	private IEnumerable<BaseColumns> GetCalculatedBondFields() =>
		typeof(CalculatedBond).GetProperties().Select((v, i) =>
			new GenericColumnDefinition
			{
				Code = v.Name,
				Order = i,
				NameRus = v.GetCustomAttribute<DescriptionAttribute>()?.Description ?? v.Name,
				NumberFormat = v.PropertyType.GetExcelFormat()
			});

	/// <summary>
	/// Keeps only model fields whose DbColumn appears in the DefaultFields entry for
	/// HolidaysFields. The dictionary indexer throws KeyNotFoundException if that entry is missing
	/// from the resource.
	/// </summary>
	private IEnumerable<BaseColumns> GetHolidayFields()
	{
		var typeFullName = typeof(HolidaysFields).FullName;
		return this.GetModelFields<HolidaysFields, GenericColumnDefinition>()
			.Where(v => _defaultFields[typeFullName].Contains(v.DbColumn))
			;
	}

	/// <summary>
	/// Needs both the group list and the full column list; if either call is unsuccessful the
	/// result is empty. Each column's GroupCode is the codename of the group whose id equals its
	/// IdGroup, or NEW when none matches. nrdcode and regcode are forced to text, and the columns
	/// are ordered by IdGroup.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetPriceCenterHistoryFieldsAsync()
	{
		var groups = await _ruPriceApi.HistoryColumnGroupsAsync();
		if (groups.Unsuccessful(_logger, nameof(GetPriceCenterHistoryFieldsAsync))) return Enumerable.Empty<PriceCenterHistoryField>();

		var fields = await _ruPriceApi.AllHistoryColumnsAsync();
		if (fields.Unsuccessful(_logger, nameof(GetPriceCenterHistoryFieldsAsync))) return Enumerable.Empty<PriceCenterHistoryField>();

		return fields.Value.Select((f, i) =>
		{
			var field = _mapper.Map<PriceCenterHistoryField>(f);
			field.GroupCode = groups.Value.FirstOrDefault(g => g.id == field.IdGroup)?.codename ?? "NEW";
			if (field.Code.EqualsInvariant("nrdcode") || field.Code.EqualsInvariant("regcode"))
			{
				field.NumberFormat = ExcelNumberFormat.Text;
			}
			return field;
		}).OrderBy(field => field.IdGroup);
	}
	/// <summary>
	/// A failed request yields an empty sequence. Each date option becomes a BondDateField
	/// constructed with its 0-based index.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetBondDateFieldsAsync()
	{
		var fields = await _bondApi.DateOptionsFieldsAsync().ValueOrNull(_logger, nameof(GetBondDateFieldsAsync));
		if(fields == null)
		{
			return Enumerable.Empty<BondDateField>();
		}
		return fields
			.Select((v, i) => new BondDateField(v, i));
	}

	/// <summary>
	/// Кэш значений перечислений
	/// </summary>
	private readonly Lazy<Dictionary<(string Catalog, string Field), IEnumerable<IEnumItem>>> _enumValues;

	/// <summary>
	/// Factory for the Lazy: runs the async load on the thread pool and blocks the reading thread
	/// until it finishes.
	/// </summary>
	private Dictionary<(string Catalog, string Field), IEnumerable<IEnumItem>> GetEnumValues() =>
		Task.Run(async () => await GetEnumValuesAsync()).Result;

	/// <summary>
	/// Loads the enum list, skips fields named in _dontQuery and anything from the securities
	/// dictionary, and fetches values for each remaining (dictionary, field) pair through
	/// AllPagesFetcher. A null enum list gives an empty cache. So does a null value set for any
	/// single field, in which case every enum lookup misses, not just that field's.
	/// </summary>
	private async Task<Dictionary<(string Catalog, string Field), IEnumerable<IEnumItem>>> GetEnumValuesAsync()
	{
		var dict = await _infoComProvider.GetEnumsAsync();
		if (dict == null)
		{
			return new Dictionary<(string Catalog, string Field), IEnumerable<IEnumItem>>();
		}

		var loaded = await AllPagesFetcher.FetchAsync(dict
				.Where(v => !_dontQuery.Contains(v.field_name) && v.dictionary_name != "securities")
				.Select(v => (v.dictionary_name, v.field_name)),
			GetFieldEnumValueAsync);
		return loaded.Any(v => v.Value.Item2 == null)
			? new Dictionary<(string Catalog, string Field), IEnumerable<IEnumItem>>()
			: loaded.Select(v => v.Value).ToDistinctDictionary(v => v.Item1, v => v.Item2);
	}

	/// <summary>
	/// Maps each raw value to an EnumItem&lt;string&gt;: val becomes Name, fullname_rus becomes
	/// Descr and the id becomes the string Val. A null provider result leaves the value null, which
	/// GetEnumValuesAsync treats as failure of the whole cache. The key travels with the value so
	/// results can be matched back to their pair.
	/// </summary>
	private async Task<IQueryResult<((string Catalog, string Field), IEnumerable<IEnumItem>)>> GetFieldEnumValueAsync((string Catalog, string Field) key)
	{
		var value = (await _infoComProvider.GetEnumValuesAsync(key.Catalog, key.Field))?
			.Select(IEnumItem (i) => new EnumItem<string>
			{
				Name = i.val,
				Descr = i.fullname_rus,
				Val = i.id.ToString(),
			});
		return DataHubAdapter.QueryResult.FromResult((key, value));
	}


	/// <summary>
	/// Словарь форматов для колонок
	/// </summary>
	private static readonly Dictionary<string, string> _formatColumns = new(StringComparer.InvariantCultureIgnoreCase)
	{
		{ nameof(IssueAndMarketInfoField.summarketval), ExcelNumberFormat.Financial },
		{ nameof(IssueAndMarketInfoField.sumissueval), ExcelNumberFormat.Financial },
		{ nameof(IssueAndMarketInfoField.facevalue), ExcelNumberFormat.NumberZeroHidden },
		{ nameof(IssueAndMarketInfoField.facevalue_nrd), ExcelNumberFormat.NumberZeroHidden },
		{ nameof(IssueAndMarketInfoField.summarketvol), ExcelNumberFormat.NumberZeroHidden },
		{ nameof(IssueAndMarketInfoField.summarketvol_nrd), ExcelNumberFormat.NumberZeroHidden },
		{ nameof(IssueAndMarketInfoField.sumissuevol), ExcelNumberFormat.NumberZeroHidden },
		{ nameof(IssueAndMarketInfoField.sumissuevol_nrd), ExcelNumberFormat.NumberZeroHidden },
		{ nameof(FintoolsMetadataV2Fields.regcode), ExcelNumberFormat.Text },
		{ nameof(FintoolsMetadataV2Fields.regcode_norm), ExcelNumberFormat.Text },
		{"val_acc", ExcelNumberFormat.NumberZeroHidden },
		{"mcap", ExcelNumberFormat.NumberZeroHidden },
		{"summarketvolorig_nrd", ExcelNumberFormat.NumberZeroHidden },
		{"moex_code", ExcelNumberFormat.Text},
		{"moex_name", ExcelNumberFormat.Text},
		{nameof(FintoolsMetadataV2Fields.facialacc_nrd), ExcelNumberFormat.Text},
		{nameof(FintoolsMetadataV2Fields.issuerinn), ExcelNumberFormat.Text},
		{nameof(FintoolsMetadataV2Fields.borrowerinn), ExcelNumberFormat.Text},
		{nameof(FintoolsMetadataV2Fields.regcode_nrd), ExcelNumberFormat.Text},
		{nameof(FintoolsMetadataV2Fields.borrowerokpo), ExcelNumberFormat.Text},
		{nameof(FintoolsMetadataV2Fields.issuerokpo), ExcelNumberFormat.Text},
		{nameof(FintoolsMetadataV2Fields.yield_agg), ExcelNumberFormat.Text},
		{nameof(FintoolsMetadataV2Fields.issuenumber), ExcelNumberFormat.Text},
		{"ask_vol",ExcelNumberFormat.NumberZeroHidden},
		{"bid_vol",ExcelNumberFormat.NumberZeroHidden},
		{"ask_val", ExcelNumberFormat.FinancialZeroHidden},
		{"bid_val", ExcelNumberFormat.FinancialZeroHidden},
		{"dist_vol", ExcelNumberFormat.NumberZeroHidden},
		{"dist_val", ExcelNumberFormat.FinancialZeroHidden}		
	};

	/// <summary>
	/// Порядок групп в выдаваемых полях
	/// </summary>
	private static readonly List<string> _groupsOrder = new()
	{
		"TYPE",
		"ID",
		"PARAM",
		"ISSUER&SURETY",
		"DISTR&MTY",
		"CUSTODY&REG",
	};

	/// <summary>
	/// Codes marked Required by GetTimeTableFields.
	/// </summary>
	private static readonly HashSet<string> _requiredCalendarFields = new[]
	{
		"ID", "EventDate", "EventType"
	}.ToHashSetInvariant();

	/// <summary>
	/// Колонки, которые не устанавливаются в строковый формат
	/// </summary>
	private static readonly HashSet<string> _msfoNotTextColumns = new(StringComparer.InvariantCultureIgnoreCase)
	{
		 "period_begin", 
		 "period_end"
	};

	/// <summary>
	/// Колонки, в которых выводятся значения в режиме <see cref="ExcelNumberFormat.Text"/>
	/// </summary>
	private static readonly HashSet<string> _rsbuTextColumns = new(StringComparer.InvariantCultureIgnoreCase)
	{
		"period_name", "power", "counterpartyid", "source_link", "inn", "ogrn"
	};

	/// <summary>
	/// Колонки, в которых выводятся значения в режиме <see cref="ExcelNumberFormat.Text"/>
	/// </summary>
	private static readonly HashSet<string> _groupsChainsTextColumns = new(StringComparer.InvariantCultureIgnoreCase)
	{
		"child_inn", "member_inn", "parent_inn", "member_short_name"
	};

	/// <summary>
	/// Codes marked Required by EndOfDayOnExchangeFields; matching ignores case.
	/// </summary>
	private static readonly HashSet<string> _requiredEndOfDayFields = new(StringComparer.InvariantCultureIgnoreCase)
	{
		"RequestedCode", 
		"RequestedType",
		"time",
		"tradeSite"
	};

	/// <summary>
	/// Перечисления, которые по какой-то причине не надо запрашивать, хотя они и есть в результатах запроса
	/// </summary>
	private static readonly HashSet<string> _dontQuery = new[]
	{
		"FACEFTNAME",
		"FACEFTNAME_NRD",
		"COUNTRY",
		"ASSETSSECTOR",
		"ACCRUEDINTCALCTYPE",
	}.ToHashSetInvariant();
	#region Настройки перечня полей рейтингов

	/// <summary>
	/// Removes the id, scale_id and rating_level columns from the model list and keeps the rest in
	/// model order.
	/// </summary>
	private IEnumerable<BaseColumns> GetScaleValuesFields()
	{
		return this.GetEfirModel<ScaleValueFieldsEx>()
			.Where(f => !_excludeScaleValuesFields.Contains(f.Code));
	}

	/// <summary>
	/// Unlike the other sets in this class, this one is an instance field, filled anew for each
	/// provider.
	/// </summary>
	private HashSet<string> _excludeScaleValuesFields = new[]
	{
		"id",
		"scale_id",
		"rating_level"
	}.ToHashSetInvariant();

	#endregion

	#region Колонки перечней кодов валют

	/// <summary>
	/// Sort keys for currency columns, looked up by DbColumn. A column not listed gets IndexOf −1
	/// and therefore sorts before every listed one.
	/// </summary>
	private static readonly List<string> _currenciesFieldsOrder = new()
	{
		"code", "iso_number", "fintoolid", "name_rus", "name_eng", "not_okv",
		"status", "id", "countryid", "full_name_rus", "full_name_eng", "facevalue",
		"add_date", "beg_date", "end_date", "id_parent", "mult", "activity", "note"
	};

	/// <summary>
	/// Uses the default case-sensitive comparer, unlike most sets here, so DbColumn values must
	/// match exactly.
	/// </summary>
	private static readonly HashSet<string> _currenciesFieldsRequred = new()
	{
		"code", "iso_number", "status", "full_name_rus"
	};

	/// <summary>
	/// Orders model currency fields by _currenciesFieldsOrder, numbers them 0..n-1, and marks
	/// required exactly the four codes in _currenciesFieldsRequred.
	/// </summary>
	private IEnumerable<BaseColumns> GetCurrenciesFields()
	{
		return _modelFieldsProvider.GetFields<CurrenciesFieldsEx>().Values
			.OrderBy(v => _currenciesFieldsOrder.IndexOf(v.DbColumn))
			.ForEach((v, i) =>
			{
				v.Order = i;
				v.Required = _currenciesFieldsRequred.Contains(v.DbColumn);
			});
	}

	#endregion
	#region Колонки расчета мультипликаторов

	/// <summary>
	/// The data-hub multiplier list is mandatory, since ValueOrThrow is used. MultipliersFieldsEx
	/// model columns whose codes the hub lacks come first in the group Модель, then hub multipliers
	/// sorted by id with their metadata. Everything is renumbered 0..n-1.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetMultipliersFieldsAsync()
	{
		var dh = await _emitentApi.MultipliersListAsync().ValueOrThrow();
		var dhCodes = dh.Select(v => v.code).ToHashSetInvariant();
		var ef = this.GetEfirModel<MultipliersFieldsEx>()
			.Where(v => !dhCodes.Contains(v.Code))
			.Select(v => new MultipliersColumns
			{
				Code = v.Code,
				GroupCode = "Модель",
				NameRus = v.NameRus,
				NumberFormat = v.NumberFormat,
			});

		return ef.Concat(dh.OrderBy(v => v.id).Select((v, i) => new MultipliersColumns
		{
			Code = v.code,
			GroupCode = v.groupname,
			NameRus = v.note,
			NameEng = v.shortname,
			FullNameEng = v.fullname,
			CalcPeriod = v.calcPeriod,
			Unit = v.unit,
			IsMCapBased = v.ismcapbased,
			IsMsfoBased = v.ismsfobased
		})).ForEach((f, i) => f.Order = i);
	}
	#endregion
	#region Получение колонок. Расчет фьючерсов

	/// <summary>
	/// The futures model list minus every column whose code starts with Requested.
	/// </summary>
	private IEnumerable<BaseColumns> GetFuturesColumns()
		=> this.GetEfirModel<FuturesFieldsRetyped>()
			.Where(v => !v.Code.StartsWith("Requested"));

	#endregion
	#region Колонки. Данные о размещениях

	/// <summary>
	/// Each model column is cloned via CreateShallowClone before formats and names change. Formats
	/// come from _formatColumns, the model title is kept as FullNameRus, and NameRus is replaced by
	/// the short title from _auctionFieldNames when the code is listed there.
	/// </summary>
	private IEnumerable<BaseColumns> GetAuctionDataFieldsEx()
		=> this.GetEfirModel<AuctionDataFieldsEx>()
			.Select(v => v.CreateShallowClone())
			.WithFormats(_formatColumns)
			.ForEach(v =>
			{
				v.FullNameRus = v.NameRus;
				v.NameRus = _auctionFieldNames.GetValueOrDefault(v.Code, v.NameRus);
			});

	/// <summary>
	/// Переопределения колонок из загружаемых сервисов на "странные" длинные названия
	/// </summary>
	private static readonly Dictionary<string, string> _auctionFieldNames = new()
	{
		{ nameof(AuctionDataFields.begdist_date), "Дата нач.размещ." },
		{ nameof(AuctionDataFields.SecurityType), "Тип" },
		{ nameof(AuctionDataFields.Country), "Страна" },
		{ nameof(AuctionDataFields.NickName), "Наименование" },
		{ nameof(AuctionDataFields.ISINCode), "Код ISIN" },
		{ nameof(AuctionDataFields.RegCode), "Гос.рег.номер" },
		{ nameof(AuctionDataFields.id_fintool), "UID облигации" },
		{ nameof(AuctionDataFields.method), "Способ размещ." },
		{ nameof(AuctionDataFields.exch_name), "Площадка" },
		{ nameof(AuctionDataFields.type_operation_name), "Тип операции" },
		{ nameof(AuctionDataFields.beg_bid_date), "Откр.книги заявок" },
		{ nameof(AuctionDataFields.end_bid_date), "Закр.книги заявок" },
		{ nameof(AuctionDataFields.ask_val), "Предлож-е, вал.ном." },
		{ nameof(AuctionDataFields.ask_vol), "Предлож-е, шт." },
		{ nameof(AuctionDataFields.enddist_date), "Конец размещ." },
		{ nameof(AuctionDataFields.dist_val), "Размещено, вал.ном." },
		{ nameof(AuctionDataFields.dist_vol), "Размещено, шт." },
		{ nameof(AuctionDataFields.waprice), "Срвз.цена размещ." },
		{ nameof(AuctionDataFields.yield_waprice), "Срвз.дох-ть" },
		{ nameof(AuctionDataFields.num_trades), "Кол-во сделок" },
		{ nameof(AuctionDataFields.bid_note), "Примечан.размещ." },
		{ nameof(AuctionDataFields.bid_vol), "Спрос, шт." },
		{ nameof(AuctionDataFields.bid_val), "Спрос, вал.ном." },
		{ nameof(AuctionDataFields.min_bid_rate), "Мин.ставка в заявках" },
		{ nameof(AuctionDataFields.max_bid_rate), "Макс.ставка в заявках" },
		{ nameof(AuctionDataFields.min_bid_yield), "Мин.дох-ть в заявках" },
		{ nameof(AuctionDataFields.max_bid_yield), "Макс.дох-ть в заявках" },
		{ nameof(AuctionDataFields.min_bid), "Мин.цена заявки" },
		{ nameof(AuctionDataFields.max_bid), "Макс.цена заявки" },
		{ nameof(AuctionDataFields.note), "Примечание" },
		{ nameof(AuctionDataFields.bid_dates_descr), "Сбор заявок" }
	};
	#endregion
	#region Колонки. Страны/Валюты/Категории инструментов

	/// <summary>
	/// The country classification is mandatory. For each classificator in the first group only, an
	/// entry keyed by ShortNameRus is added or replaced in the model field dictionary; with no
	/// groups nothing is added. All entries are then numbered 0..n-1 in dictionary order.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetCountriesFieldsAsync()
	{
		var dataHubResponse = await _infoApi.ClassificationCodesAsync(ClassificationCodesUsage.Countries).ValueOrThrow();
		var modelFields = _modelFieldsProvider.GetFields<CountriesFieldsEx>();
		dataHubResponse.Groups.FirstOrDefault()?.Classificators.ForEach((v) =>
			modelFields[v.ShortNameRus] = new GenericColumnDefinition
			{
				Code = v.ShortNameRus,
				FullNameRus = v.FullNameRus,
			});
		return modelFields.Values.ForEach((f, i) => f.Order = i);
	}

	/// <summary>
	/// Each category becomes a column whose code is its numeric id; the full name appends the id.
	/// For example, id 5 with short name X and no full name gives "X (id 5)".
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetFintoolCategoryTypesAsync() =>
		 (await _dictionaryComProvider.GetFintoolTypeCategoryAsync())
			.Select(v => new ClassificationColumnDefinition
			{
				Id = v.id,
				Code = v.id.ToString(),
				NameRus = v.shortname_rus,
				FullNameRus = $"{v.fullname_rus ?? v.shortname_rus} (id {v.id})"
			});

	private async Task<IEnumerable<BaseColumns>> GetEmitentCategoryTypesAsync() =>
		(await _dictionaryComProvider.GetEmitentTypeCategoryAsync())
			.Select(v => new ClassificationColumnDefinition
			{
				Id = v.id,
				Code = v.id.ToString(),
				NameRus = v.shortname_rus,
				FullNameRus = $"{v.fullname_rus ?? v.shortname_rus} (id {v.id})"
			});

	/// <summary>
	/// Same shape as the category columns, but the full name always uses the short name because no
	/// full name is read here.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetDfaTypeGroupsFieldsAsync() =>
		(await _dfaApi.TypeGroupsAsync().ValueOrThrow())
			.Select(v => new ClassificationColumnDefinition
			{
				Id = v.Id,
				Code = v.Id.ToString(),
				NameRus = v.ShortNameRus,
				FullNameRus = $"{v.ShortNameRus} (id {v.Id})"
			});

	#endregion

	#region Колонки Перечня эмитентов (документ-приемник поискового запроса "Эмитенты")

	/// <summary>
	/// The reduced emitent columns passed through WithRequested(true).
	/// </summary>
	private IEnumerable<BaseColumns> GetEmitentsCacheFields()
		=> GetEmitentsFieldsReduced().WithRequested(true);

	/// <summary>
	/// Keeps the EmitentsCacheFields model columns whose codes are property names of
	/// EmitentsFieldsReduced, in model order.
	/// </summary>
	private IEnumerable<BaseColumns> GetEmitentsFieldsReduced()
	{
		var existing = typeof(EmitentsFieldsReduced).GetPropertyNames().ToHashSetInvariant();
		return this.GetEfirModel<EmitentsCacheFields>().Where(v => existing.Contains(v.Code));
	}

	#endregion

	#region Перечень инструментов со связанной информацией (документ-приемник поискового запроса "Инструменты")

	/// <summary>
	/// Reuses the dictionary variant of the reference columns, filtered to FintoolFieldsReduced
	/// property names. The Order values from that step are kept, so the numbering can have gaps
	/// until GetFieldsAsync reorders.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetFintoolFieldsReducedAsync()
	{
		var existing = typeof(FintoolFieldsReduced).GetPropertyNames().ToHashSetInvariant();
		return (await GetMainReferenceColumnsAsync(isDictionary: true)).Where(v => existing.Contains(v.Code));
	}

	#endregion

	#region Перечень кодов полей фильтра/группировки/сортировки (документ-приемник поискового запроса "История по МПИ: Полный набор полей")

	/// <summary>
	/// Loads all data-hub field descriptions in one request (count int.MaxValue) and keys them by
	/// name. Each model column becomes a grouped column: group id and name come from the matching
	/// description, or 0 and Прочее when there is none. Full names are taken from the description
	/// only where the model has none. The description's full Russian name replaces NameRus when it
	/// is shorter than the model's.
	/// </summary>
	private async Task<IEnumerable<BaseColumns>> GetHistoryFullFieldsAsync()
	{
		var dhFields = (await _infoApi.FieldsAsync(new FieldsRequest {count = int.MaxValue}).ValueOrThrow())
			.ToDictionaryInvariant(v => v.name);
		return this.GetEfirModel<HistoryFullFieldsEx>()
			.Select(v => new BaseGroupedColumns
			{
				Code = v.Code,
				GroupCode = dhFields.GetValueOrDefault(v.Code)?.id_fields_group.ToString() ?? "0",
				GroupName = dhFields.GetValueOrDefault(v.Code)?.fields_group_name ?? "Прочее",
				FullNameRus = v.FullNameRus ?? dhFields.GetValueOrDefault(v.Code)?.comment_rus,
				FullNameEng = v.FullNameEng ?? dhFields.GetValueOrDefault(v.Code)?.comment_eng,
				Name = v.Name,
				NameEng = v.NameEng,
				NameRus = dhFields.GetValueOrDefault(v.Code) is { } dhField && v.NameRus.Length > dhField.full_name_rus.Length ? dhField.full_name_rus : v.NameRus,
			});

	}

	#endregion

	#region Параметры ликвидности

	/// <summary>
	/// Order and IsDefault from the LiqRatingField resource override the model values. Model
	/// columns missing from the resource go after them at index+100 and are not default; for
	/// example, the model column at index 7 gets Order 107. The result is sorted by Order.
	/// </summary>
	private IEnumerable<BaseColumns> GetLiqRatingParamsFields()
	{
		var efirModel = this.GetEfirModel<LiqRatingParamsFields>();
		var order = _resourceFieldsProvider.GetFields<LiqRatingField>()
			.Select((v, i) => (v.Code, i, v.IsDefault))
			.ToDictionaryInvariant(v => v.Code, v => (v.i, v.IsDefault));
		return efirModel
			.ForEach((v, i) =>
			{
				if (order.TryGetValue(v.Code, out var c))
				{
					v.Order = c.i;
					v.IsDefault = c.IsDefault;
				}
				else
				{
					v.Order = i + 100;
					v.IsDefault = false;
				}
			})
			.OrderBy(v => v.Order);
	}

	#endregion
	#region DfaTimeTableFields

	/// <summary>
	/// Drops the Id column and marks defaults from the DefaultFields entry of
	/// TimeTableFieldsColumns, not from an entry of the DFA type. That indexer throws if the entry
	/// is missing.
	/// </summary>
	private IEnumerable<BaseColumns> GetDfaTimeTableFields()
	{
		var fields = GetEfirModel<DfaTimeTableFieldsEx>()
			.Where(v => !v.Code.EqualsInvariant(nameof(DfaTimeTableFields.Id)));
		var defaults = _defaultFields[typeof(TimeTableFieldsColumns).FullName].ToHashSetInvariant();
		return fields.ForEach(v => v.IsDefault = defaults.Contains(v.Code));
	}

	#endregion
	
	#region Индикаторы
	
	/// <summary>
	/// Attaches enum values from the indicators catalog, keyed by the upper-cased DbColumn. The
	/// first read here can trigger the one-time enum load.
	/// </summary>
	private IEnumerable<BaseColumns> GetIndicatorFields()
	{
		return this.GetEfirModel<ListFields>()
			.ForEach(v =>
			{
				if (_enumValues.Value.TryGetValue(("indicators", v.DbColumn.ToUpper()), out var enumItems))
				{
					v.EnumItems = enumItems;
				}
			});
	}

	#endregion

	#endregion
}
