/*
 * Provides an Excel array function that returns one row per requested instrument and one text
 * column per requested category type. The base class parses the arguments first. Validation then
 * runs inside the async call. Instruments are resolved through the fin-tool cache, and category
 * types through a cache built from the dictionary provider's category list. An empty, unknown or
 * repeated id ends the call with an error message. Category values for all instruments come from a
 * single info-provider request, and each cell joins the matching category names with "; ". Rows
 * follow the order of the input instrument ids.
 */
using Common;
using DataHubAdapter;
using ExcelDna.Integration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.RowExtensions;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.EfirFunctions.Info;

internal class FintoolCategoryValuesFunction : BaseArrayFunction
{
    private readonly IFinToolCache _finToolCache;
    private readonly IDictionaryComProvider _dictionaryComProvider;
    private readonly IInfoComProvider _infoComProvider;

    public FintoolCategoryValuesFunction(FunctionRequirements requirements, IFinToolCache finToolCache, IDictionaryComProvider dictionaryComProvider, IInfoComProvider infoComProvider) : base(requirements)
    {
        _finToolCache = finToolCache;
        _dictionaryComProvider = dictionaryComProvider;
        _infoComProvider = infoComProvider;
    }

    [ExcelFunction(Description = "Категории инструментов", Category = "EFIR Functions", IsVolatile = false)]
    public object FintoolCategoryValues([RennoTraArgument(Type = typeof(TypedId[]), Name = "Instrument TypedIds", Description = "Коды инструментов")] object instrumentTypedIds,
        [RennoTraArgument(Type = typeof(TypedId[]), Name = "Category Types TypedIds", Description = "Коды групп категорий")] object categoryTypesTypedIds)
    {
        // Raw arguments go in parameter order, and the names later passed to ArgValue are these
        // parameter names.
        var prepared = PrepareParsedCall(MethodBase.GetCurrentMethod(), new[]
        {
            instrumentTypedIds,
            categoryTypesTypedIds
        });

        if (prepared.HasError)
        {
            return ErrorReport(prepared);
        }

        return ReturnCallAsync(prepared, async () =>
        {
            var mapTo = prepared.ArgValue<TypedId[]>("instrumentTypedIds");
            if (mapTo.HasNothing())
            {
                return GenericError(prepared, "Не указано ни одного инструмента");
            }

            // If the cache cannot resolve even one instrument id, the whole call fails with a
            // not-found error that names those ids. No partial table is returned.
            var (foundInstr, notFoundInstr) = _finToolCache.FindItems(mapTo);
            if (notFoundInstr.HasAny())
            {
                return NotFoundInstrumentIdError(prepared, notFoundInstr.Keys.GetIds(), "Instrument TypedIds");
            }
            if (foundInstr.HasNothing())
            {
                return GenericError(prepared, "Не найдено ни одного инструмента");
            }

            var categoriesIds = prepared.ArgValue<TypedId[]>("categoryTypesTypedIds");
            if (categoriesIds.HasNothing())
            {
                return GenericError(prepared, "Не указано ни одной категории");
            }

            // The category cache is rebuilt from a fresh provider call on every invocation. This
            // happens before the duplicate check, so even a rejected call still pays for the
            // fetch.
            var fintoolCategoriesCache = SimpleCacheFactory.CreateFintoolCategoriesCache(await _dictionaryComProvider.GetFintoolTypeCategoryAsync());
            // Grouping by value exposes repeats. For ids [5, 7, 5], one group for 5 has count 2,
            // and the message lists it as "5 (2)".
            var duplicates = categoriesIds.ToLookup(v => v).Where(v => v.Count() > 1);
            if(duplicates.Count() > 0)
            {
                return GenericError(prepared, $"В списке категорий имеются дубликаты: {duplicates.Select(v => $"{v.First().Id} ({v.Count()})").ToCommaDelimitedText()}");
            }
            var (foundCategories, notFoundCategories) = fintoolCategoriesCache.FindItems(categoriesIds);
            if (notFoundCategories.HasAny())
            {
                return GenericError(prepared, $"Указанные категории не найдены: {notFoundCategories.Keys.GetIds().ToCommaDelimitedText()}");
            }
            if (foundCategories.HasNothing())
            {
                return GenericError(prepared, "Не найдено ни одной категории");
            }

            // The generated runtime type gets one string property per found category, named "id_"
            // plus the category id. Category 12 becomes property id_12. These properties form the
            // output columns.
            var itemType = TypeFactory.CreateType<object>(foundCategories.Values.Select(v => (string.Format("id_{0}", v.id), typeof(string))));

            // The local enum value is cast to the request enum, so both enums must use the same
            // underlying number for Instruments.
            var clsValues = await _infoComProvider.GetCategoriesAsync(foundInstr.GetPrimaryIds().ToArray(), foundCategories.Values.Select(v => v.id).ToArray(), (Efir.DataHub.Models.Requests.V2.Info.ClassificationCodesUsage)ClassificationType.Instruments);
            // Keying by the pair (instrument id, category type id) keeps every category an
            // instrument has under one type together. The lookup answers a missing pair with an
            // empty sequence instead of throwing.
            var instrCat = clsValues.ToLookup(v => (v.ItemId, v.CategoryTypeId));
            var foundUntyped = foundInstr.Untyped();


            return mapTo.Select(code =>
            {
                dynamic item = Activator.CreateInstance(itemType);
                var instr = foundUntyped.GetValueOrDefault(code);
                // If an input code has no entry in the untyped map, its row object is returned
                // with no property set.
                if (instr != null)
                {
                    itemType.GetProperties().ForEach(p =>
                    {
                        // The category id is recovered by dropping the three-character "id_"
                        // prefix, so "id_12" gives 12. This depends on the naming used when the
                        // type is built.
                        var t = int.Parse(p.Name.Substring(3));
                        if (instrCat.Contains((instr.fintoolid.Value, t)))
                        {
                            var values = instrCat[(instr.fintoolid.Value, t)];
                            // Two categories "A" and "B" of the same type produce the cell text
                            // "A; B".
                            p.SetValue(item, values.Select(v => v.CategoryName).Join("; "));
                        }
                        else
                        {
                            // An instrument with no category of this type gets an empty string
                            // rather than an unset value.
                            p.SetValue(item, string.Empty);
                        }
                    });
                }
                // The row objects are turned into a value array and stretched to fit the calling
                // range.
                return item;
            }).ToArray().GetValuesArray().ExtendArrayToRange(prepared);
        });
    }
}
