/*
 * Builds the options for refreshing a search-result table and can add classification and category
 * columns to each row. GetClassifiedUpdateOptionsAsync reads cached rows matching the settings'
 * filter and resolves the selected classifiers and categories. If any are selected, it replaces
 * each row with an instance of a generated type that carries one string property per selected
 * column. It then assembles the field list, captions, formats and a final action that colours the
 * header blocks and freezes panes. On a cache miss it wires a page fetcher that maps, filters,
 * enriches and sorts each fetched page before handing it to finishPaging, then starts the cache
 * update.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using ExcelDna.Integration;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Report;
using Efir.DataHub.Models.Requests.V2;
using Efir.DataHub.Models.Requests.V2.Dictionary;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Requests.V2.Report;
using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using BridaZo.Common;

namespace RennoTra.Commands.SearchHandler
{
	internal static class ClassificationExt
	{
		/// <summary>
		/// Resolved once, when the class is first used, and shared by every call.
		/// </summary>
		private static readonly IUniversalFieldsProvider _fieldsProvider = Container.Resolve<IUniversalFieldsProvider>();
		private static readonly IInfoComProvider _infoComProvider = Container.Resolve<IInfoComProvider>();
		private static readonly IDfaProvider _dfaProvider = Container.Resolve<IDfaProvider>();

		private static readonly IEfirMapper _mapper = Container.Resolve<IEfirMapper>();

		public static async Task<(IEnumerable<BaseColumns> fields, ListObjectUpdateOptions opts)> GetClassifiedUpdateOptionsAsync<TItem, TPagedCacheItem, TSettings, TRequest>(this TSettings settings, TRequest request,
			ClassificationType usage,
			Func<CommonClassificationRequest, Task<IQueryResult<IEnumerable<CommonClassificationFields>>>> classificationAsync,
			ITypedCache<TPagedCacheItem> cache,
			IEnumerable<BaseColumns> allFields,
			Func<TRequest, CancellationToken?, Task<IQueryResult<IEnumerable<TItem>>>> fetch,
			Action<ListObjectBinding, ListObjectUpdateOptions, IEnumerable<TPagedCacheItem>> finishPaging)
			
			where TItem : class, IPagingBase
			where TPagedCacheItem : class, ICacheItem, IPagingBase
			where TSettings : class, IFilterSettings, IFullHeader, ICategoriesSettings, IOutput
			where TRequest : BaseCacheRequest, new()
		{
			var cached = cache.TryGetByFilter(settings.FilterItems, out var result);
			var res = result?.ToList();
			var selectedClassificators = await GetSelectedClassificationAsync(usage, settings);
			var selectedCategories = await GetSelectedCategoriesAsync(usage, settings);

			if (selectedClassificators.HasAny() || selectedCategories.HasAny())
			{
				// If the cache returned no rows, res stays null and the table gets no initial
				// data; the page fetcher supplies rows later.
				res = result != null ? Task.Run(async () => await GetClassifiedListAsync(result, selectedClassificators, usage, classificationAsync, selectedCategories)).Result : null;
			}

			var requested = typeof(IRequestedCode).GetPropertyNames().ToHashSetInvariant();
			var fields = allFields
				.Where(v => !requested.Contains(v.Code));
			var codes = settings.SelectedFields ?? fields.Where(v => v.IsDefault).Select(v => v.Code).ToArray();
			var selectedFields = fields.GetSelected(codes)
				.Concat(selectedCategories)
				.Concat(selectedClassificators)
				.ToList();
			var selectedOutputs = selectedFields.GetSelectedTuple(settings.HeaderType);
			var opts = new ListObjectUpdateOptions(res?.OrderBy(v => v.GetPrimaryId()))
			{
				// Classification columns are addressed by NameRus, which is also the name of the
				// matching property on the generated row type. Other fields use DbColumn, falling
				// back to Code.
				Fields = selectedFields
					.Select(
						v => { return v is ClassificationColumnDefinition ? v.NameRus : (v.DbColumn ?? v.Code); }),
				CaptionsUsage = DataUsage.Name, Captions = selectedOutputs.Captions,
				Tooltips = selectedOutputs.Tooltips, TooltipsUsage = settings.GetTooltipsUsage(), 
				Formats = selectedOutputs.Formats, AutoFitColumns = true, HeaderType = settings.HeaderType, DataType = typeof(TPagedCacheItem),
				FirstCellAddress = settings.FirstCellAddress,
				FinalAction = listObject =>
				{
					// Number of category columns; it is 0 when no address or value is set, so the
					// classification block below starts right after the plain fields.
					var catsColumns = settings.CategoriesValueAddress?.Value?.Length ?? 0;
					// Форматирование заголовков условной группы "Категории"
					if (settings.CategoriesValueAddress?.Value?.HasAny() == true)
					{
						// Header cells are 1-based: with 5 selected fields and 3 categories,
						// columns 6 to 8 are coloured. The field count comes from codes, which
						// already applies the default fallback when no fields are selected.
						listObject
							.HeaderRowRange
							.Range(listObject.HeaderRowRange.Cells[1, codes.Length + 1],
								listObject.HeaderRowRange.Cells[1, codes.Length + catsColumns])
							.Interior.Color = ClassificationColors.CategoriesColor;
					}

					// The classification block follows the categories. With 5 fields, 3 categories
					// and 2 classifiers, it covers header columns 9 to 10.
					if (settings is IClassificationSettings classSettigs)
					{
						// Форматирование заголовков условной группы "Классификация"
						if (classSettigs.ClassificatorsValueAddress?.Value?.HasAny() == true)
						{
							listObject
								.HeaderRowRange
								.Range(listObject.HeaderRowRange.Cells[1, codes.Length + catsColumns + 1],
									listObject.HeaderRowRange.Cells[1, codes.Length +
									                                   catsColumns + classSettigs.ClassificatorsValueAddress.Value.Length])
								.Interior.Color = ClassificationColors.ClassificatorsColor;
						}
					}

					// Splits the window at the table's first row, so all rows down to and
					// including the header stay frozen while scrolling.
					listObject.Application.ActiveWindow.SplitRow = listObject.Range.Row;
					listObject.Application.ActiveWindow.FreezePanes = true;
				}
			};

			if (!cached)
			{
				// With no filter items, the request keeps its default filter.
				if (settings.FilterItems.HasAny())
				{
					request.filter = settings.FilterItems.CreateAndFilter<TItem>(false);
				}

				// Привязка ивента обновления по нажатию на кнопку/ссылку.
				// скрипт обновления кэша
				opts.PageFetcher = (binding, uOpts, form) =>
				{
					// AddPaging is given fetch and request; the callback below receives each
					// response it produces.
					form.AddPaging(binding.CommandName, binding.Worksheet.Name, fetch, request,
						response =>
						{
							if (response.Fail)
							{
								// On a failed response, finishPaging is not called and the binding
								// keeps its current contents.
								return;
							}

							// Raw items are mapped to the cache item type so the page can be
							// filtered and displayed like cached rows.
							IEnumerable<TPagedCacheItem> all = response.Value.Cast<object>().MapTo<TPagedCacheItem>(_mapper);

							// The filter is applied again on the client side, to the mapped items.
							var filteredData = all.CreateAndFilter(settings.FilterItems).ToList();

							if (selectedClassificators.HasAny() || selectedCategories.HasAny())
							{
								// Fetched pages get the same enrichment as cached rows, so both
								// paths produce the same columns.
								filteredData = Task.Run(async () =>
									await GetClassifiedListAsync(filteredData, selectedClassificators, usage,
										classificationAsync, selectedCategories)).Result;
							}						

							// Sorted by primary id, matching the order used for cached rows.
							finishPaging(binding, uOpts, filteredData.OrderBy(v => v.GetPrimaryId()));
						});
				};
				// Called only on a cache miss, after PageFetcher has been assigned.
				cache.StartUpdate();
			}

			return (selectedFields, opts);
		}
		/// <summary>
		/// Creates a type from T with one string property per selected classifier and category,
		/// copies each row into it and fills those properties from lookups keyed by row id.
		/// </summary>
		private static async Task<List<T>> GetClassifiedListAsync<T>(this IEnumerable<T> result, IEnumerable<ClassificationColumnDefinition> selectedClass, ClassificationType usage,Func<CommonClassificationRequest, Task<IQueryResult<IEnumerable<CommonClassificationFields>>>> classificationAsync, IEnumerable<ClassificationColumnDefinition> selectedCategories) where T : class,ICacheItem
		{

			// The third element marks categories (true) versus classifiers (false). A missing Id
			// becomes 0.
			var classProps = selectedClass
					.Select(v => (v.Id ?? 0, v.NameRus, false))
					.Concat(selectedCategories.Select(v => (v.Id ?? 0, v.NameRus, true)))
					.ToList();

			// Property names are the display NameRus values, so they must be unique across the
			// selected classifiers and categories.
			var classType = TypeFactory.CreateType<T>(classProps.Select(v => (v.Item2, typeof(string))));
			// Only the properties of T's base type are copied into the new instances.
			var propsSrc = typeof(T).BaseType.GetProperties().ToList();

			var propsTrgt = classType.GetProperties().GetPropertiesDict();

			var classification = await GetCommonClassifications();
			var categories = await GetCategories();

			// Both lookups are keyed by (row id, column id), and CreateItem probes them with the
			// column's Id. Classifier Ids must therefore equal id_code, and category Ids must
			// equal CategoryTypeId.
			var lkupClass = classification
				.ToLookup(v => (v.GetPrimaryId().Value, v.id_code.Value));
			var lkupCat = categories
				.ToLookup(v => (v.ItemId, (long)v.CategoryTypeId));

			return result.Select(v => v.CreateItem(classType, propsSrc, classProps, lkupClass, lkupCat, propsTrgt)).ToList();

			Task<IEnumerable<CommonClassificationFields>> GetCommonClassifications()
			{
				var codes = GetValidCodes(selectedClass);
				switch (usage)
				{
					default:
						if (codes != null)
						{
							// Requests classifications valid as of today.
							var request = new CommonClassificationRequest { dateFrom = DateTime.Today.ToUnspecified(), idCodes = codes };
							request.pageNum = 1;
							// Page size is 100 for Esa and 10000 otherwise. FetchAllPages gathers
							// every page, and a failed result throws.
							request.pageSize = usage == ClassificationType.Esa ? 100 : 10000;
							return AllPagesFetcher.FetchAllPages(request, classificationAsync, null).ValueOrThrow();
						}

						// Reached only when no classifier list was passed, so no request is made.
						return Task.FromResult(Enumerable.Empty<CommonClassificationFields>());
				}
			}

			Task<IEnumerable<ItemCategory>> GetCategories()
			{
				var codes = GetValidCodes(selectedCategories);
				if (codes == null)
				{
					return Task.FromResult(Enumerable.Empty<ItemCategory>());
				}

				// Asks only for the categories of the rows being enriched.
				var ids = result.Select(v => v.GetPrimaryId()).ToArray();
				// GetValidCodes keeps only codes that parse as int, so int.Parse cannot fail here.
				var catIds = codes.Select(v => int.Parse(v)).ToArray();
				if (usage == ClassificationType.Esa)
				{
					return _dfaProvider.GetCategoriesAsync(ids, catIds);
				}

				return _infoComProvider.GetCategoriesAsync(ids, catIds, (ClassificationCodesUsage)usage);
			}
		}

		/// <summary>
		/// Keeps only integer-parsable codes, re-printed in normalized form: "042" becomes "42" and
		/// "abc" is dropped. Null input gives null, which callers treat as nothing to fetch; empty
		/// input gives an empty array.
		/// </summary>
		private static string[]? GetValidCodes(this IEnumerable<ClassificationColumnDefinition> selected)
		{
			if (selected == null)
			{
				return null;
			}

			return selected
				.Select(v => { return (int.TryParse(v.Code, out var intCode) ? intCode : (int?)null)?.ToString(); })
				.NoNulls()
				.ToArray();
		}

		/// <summary>
		/// Создать объект типа <see cref="T"/>, но использовать тип <see cref="classType"/>
		/// </summary>
		private static T CreateItem<T>(this T row,
			Type classType,
			List<PropertyInfo> propsSrc,
			List<(long Item1, string Item2, bool)> classProps,
			ILookup<(long Item1, long Item2), CommonClassificationFields> lookupClass,
			ILookup<(long Item1, long Item2), ItemCategory> lookupCat,
			Dictionary<string, PropertyInfo> propsTrgt) where T : class, ICacheItem
		{
			// The target type must have a public parameterless constructor for
			// Activator.CreateInstance.
			var item = Activator.CreateInstance(classType);
			propsSrc.ForEach(prop => prop.SetValue(item, prop.GetValue(row)));
			classProps.ForEach(cp =>
			{
				var k = (row.GetPrimaryId(), cp.Item1);
				// A classifier column takes the code of the first matching record. A column with
				// no match keeps the property's default value.
				if (!cp.Item3 && lookupClass.Contains(k))
				{
					var val = lookupClass[k].FirstOrDefault();
					if (val != null)
					{
						propsTrgt[cp.Item2].SetValue(item, val.code);
					}
				}
				else if (cp.Item3 && lookupCat.Contains(k))
				{
					// Several categories for one row are joined, for example "A; B".
					var val = lookupCat[k].Select(v => v.CategoryName).Join("; ");
					propsTrgt[cp.Item2].SetValue(item, val);
				}
			});

			// The as-cast yields null if the generated type cannot be assigned to T.
			return item as T;
		}

		private static async Task<IEnumerable<ClassificationColumnDefinition>> GetSelectedClassificationAsync<TSettings>(ClassificationType usage, TSettings settings)
			where TSettings : class, IFilterSettings, IFullHeader
		{
			// Settings without classification support, or without an address, give no classifier
			// columns.
			if (!(settings is IClassificationSettings classSettigs) ||
				classSettigs.ClassificatorsValueAddress == null ||
				classSettigs.ClassificatorsValueAddress.Value?.HasNothing() == true)
			{
				return Enumerable.Empty<ClassificationColumnDefinition>();
			}

			// Esa reuses the FinTool classifier list.
			var codesUsage = (ClassificationCodesUsage)(usage == ClassificationType.Esa ? 
								ClassificationType.FinTool : 
								usage);
			var res = (await _infoComProvider.GetClassificationAsync(codesUsage))
				.GetSelected(classSettigs!.ClassificatorsValueAddress.Value)
				.ForEach(v =>
				{
					// For example, group "G", name "N" and code "5" give "G - N (id 5)". This text
					// becomes both the column caption and the generated property name.
					v.NameRus = v.NameEng = $"{v.GroupName} - {v.NameRus} (id {v.Code})";
					v.FullNameRus = v.FullNameEng = $"{v.GroupNameFull} - {v.FullNameRus} (id {v.Code})";
				});

			return res;
		}

		private static async Task<IEnumerable<ClassificationColumnDefinition>> GetSelectedCategoriesAsync<TSettings>(ClassificationType usage, TSettings settings)
			where TSettings : class, IFilterSettings, IFullHeader, ICategoriesSettings
		{
			// Returns no category columns when no address is set or its value is empty.
			if (settings.CategoriesValueAddress == null || settings.CategoriesValueAddress.Value.HasNothing())
			{
				return Enumerable.Empty<ClassificationColumnDefinition>();
			}

			if (usage == ClassificationType.Esa)
			{
				// For Esa, categories come from the DFA provider's common category list.
				var res = (await _dfaProvider.GetCommonCategoriesAsync())
					.GetSelected(settings.CategoriesValueAddress.Value)
					.ForEach(v =>
					{
						v.NameRus = $"{v.NameRus} (id {v.Code})";
					});

				return res;
			}
			else
			{
				IEnumerable<BaseColumns> fieldsEnumerable;
				// FinTool uses instrument category fields; every other non-Esa usage uses issuer
				// category fields.
				if (usage == ClassificationType.FinTool)
				{
					fieldsEnumerable = await _fieldsProvider.GetFieldsAsync<FintoolTypeCategoryFields>();
				}
				else
				{
					fieldsEnumerable = await _fieldsProvider.GetFieldsAsync<EmitentTypeCategoryFields>();
				}

				var res = fieldsEnumerable.Cast<ClassificationColumnDefinition>()
					.GetSelected(settings.CategoriesValueAddress.Value)
					.ForEach(v =>
					{
						// The id suffix keeps category names unique when two categories share a
						// name.
						v.NameRus = $"{v.NameRus} (id {v.Code})";
					});

				return res;
			}
		}
	}
}
