/*
 * Returns an Excel array with one row per requested company and one column per requested category
 * group, each cell holding that company's category names. Inside the async body it checks company
 * codes against the companies cache and loads the category dictionary from the dictionary
 * provider. It rejects duplicate or unknown category codes, then fetches category assignments from
 * the info provider. A runtime type with one string property per category id shapes each row,
 * filled from a lookup keyed by company and category type. Any failed check returns an error
 * result in place of the array.
 */
using Common;
using Common.RowExtensions;
using RennoTra.Providers;
using ExcelDna.Integration;
using System;
using DataHubAdapter;
using System.Linq;
using RennoTra.Models;
using RennoTra.Caches;
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Models.Dictionary;
using RennoTra.SystemEx;
using RennoTra.EfirFunctions;

namespace RennoTra.ElrolorFunctions.Info
{
    class CompanyCategoryValuesFunction : BaseArrayFunction
    {
        readonly ICompaniesCache _companiesCache;
        readonly IDictionaryComProvider _dictionaryComProvider;
        readonly IInfoComProvider _infoComProvider;

        public CompanyCategoryValuesFunction(FunctionRequirements requirements
            , ICompaniesCache companiesCache
            , IDictionaryComProvider dictionaryComProvider
            , IInfoComProvider infoComProvider) : base(requirements)
        {
            _companiesCache = companiesCache;
            _dictionaryComProvider = dictionaryComProvider;
            _infoComProvider = infoComProvider;
        }

        [ExcelFunction(Description = "Категории компаний", Category = "ELROLOR Functions", IsVolatile = false)]
        public object CompanyCategoryValues(

            [RennoTraArgument(Type = typeof(TypedId[]), Name = "Company TypedIds", Description = "Коды компаний")]
            object companyTypedIds,

            [RennoTraArgument(Type = typeof(TypedId[]), Name = "Category Types TypedIds", Description = "Коды групп категорий")]
            object categoryTypesTypedIds

            )
        {
            // Both arguments are parsed as TypedId arrays per their attributes; the async body
            // reads them back by parameter name through ArgValue.
            var prepared = PrepareParsedCall(System.Reflection.MethodInfo.GetCurrentMethod(),
                companyTypedIds,
                categoryTypesTypedIds
                );

            if (!prepared.HasError)
            {
                return ReturnCallAsync(prepared, async () =>
                {
                    var uniqueCompanyIds = prepared.ArgValue<TypedId[]>(nameof(companyTypedIds));

                    // An empty company list fails before any cache lookup or provider request is
                    // made.
                    if (uniqueCompanyIds.HasNothing())
                    {
                        return GenericError(prepared, "Не указано ни одной компании");
                    }

                    // Предварительный анализ кодов компаний //
                    var (foundComp, findNot) = _companiesCache.FindItems(uniqueCompanyIds);

                    //Обработка кодов компаний
                    if (findNot.HasAny())
                    {
                        // A single unknown company code fails the whole call, so mixed valid and
                        // invalid codes never produce a partial array.
                        return NotFoundCompanyIdError(prepared, findNot.Keys.GetIds(), "Company TypedIds");
                    }
                    if (foundComp.HasNothing())
                    {
                        return GenericError(prepared, "Не найдено ни одной компании");
                    }

                    // Обработка кодов категорий //
                    var uniqueCategoriesIds = prepared.ArgValue<TypedId[]>(nameof(categoryTypesTypedIds));

                    if (uniqueCategoriesIds.HasNothing())
                    {
                        return GenericError(prepared, "Не указано ни одной категории");
                    }

                    // The category dictionary is requested and wrapped in a new cache on every
                    // call, and only after all company checks pass.
                    var dicCateg = SimpleCacheFactory.CreateCompaniesCategoriesCache(await _dictionaryComProvider.GetEmitentTypeCategoryAsync());

                    // Groups equal TypedIds and keeps groups larger than one; a list holding the
                    // same code with Id 7 twice is reported in the message as 7 (2).
                    var duplicates = uniqueCategoriesIds.ToLookup(v => v).Where(v => v.Count() > 1);
                    if (duplicates.Count() > 0)
                    {
                        return GenericError(prepared, "В списке категорий имеются дубликаты: " + duplicates.Select(v => $"{v.First().Id} ({v.Count()})").ToCommaDelimitedText());
                    }
                    var (foundCateg, findNotCateg) = dicCateg.FindItems(uniqueCategoriesIds);

                    //Обработка кодов категорий
                    if (findNotCateg.HasAny())
                    {
                        return GenericError(prepared, "Указанные категории не найдены: " + findNotCateg.Keys.GetIds().ToCommaDelimitedText());
                    }

                    if (foundCateg.HasNothing())
                    {
                        return GenericError(prepared, "Не найдено ни одной категории");
                    }

                    // Делаем тип
                    var itemType = TypeFactory.CreateType<object>(foundCateg.Values.Select(v => (string.Format("id_{0}", v.id), typeof(string))));

                    // A single request covers all found companies and all found categories
                    // together.
                    var category = await _infoComProvider.GetCategoriesAsync(foundComp.GetPrimaryIds().ToArray(), foundCateg.Values.Select(v => v.id).ToArray(), ClassificationCodesUsage.GraphIssuersCategory);
                    // Keyed by the pair (company item id, category type id); one pair can hold
                    // several entries, which are joined per cell below.
                    var compCat = category.ToLookup(v => (v.ItemId, v.CategoryTypeId));

                    var foundUntyped = foundComp.Untyped();

                    // Rows follow the caller's codes rather than the found set, so they keep input
                    // order and a repeated company code yields a repeated row.
                    return uniqueCompanyIds.Select(code =>
                    {
                        object item = Activator.CreateInstance(itemType);
                        var instr = foundUntyped.GetValueOrDefault(code);
                        // When the code has no matching company entry, the row object keeps its
                        // default property values.
                        if (instr != null)
                        {
                            item.GetType().GetProperties().ForEach(p =>
                            {
                                // Strips the three-character id_ prefix to recover the category
                                // type id, so id_12 gives 12 for the lookup.
                                var id = int.Parse(p.Name.Substring(3));

                                if (compCat.Contains((instr.fininstid.Value, id)))
                                {
                                    var v = compCat[(instr.fininstid.Value, id)];
                                    // Several category names for one company and type are joined
                                    // with a semicolon and space, so names A and B give "A; B".
                                    p.SetValue(item, v.Select(v => v.CategoryName).Join("; "));
                                }
                                else
                                {
                                    // A company with no assignment for this category type gets an
                                    // empty string in that column.
                                    p.SetValue(item, string.Empty);
                                }
                            }
                            );
                        }

                        return item;
                    }).GetValuesArray().ExtendArrayToRange(prepared);
                }
                );
            }

            // Reached only when argument parsing failed; the validation errors inside the async
            // body are returned from the lambda itself.
            return ErrorReport(prepared);
        }
    }
}
