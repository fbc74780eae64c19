/*
 * Returns an Excel array with one row per requested company and one column per requested issuer
 * classifier, each cell holding the classification codes found for that company. It checks company
 * codes against the companies cache and loads issuer classifiers from the info provider. It
 * rejects duplicate or unknown classifier codes, then requests classification data for the found
 * companies, the found classifiers and the optional date range. A runtime type with one string
 * property per classifier id shapes each row, filled from a lookup keyed by company and
 * classifier.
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
using RennoTra.SystemEx;
using RennoTra.EfirFunctions;

namespace RennoTra.ElrolorFunctions.Info
{
    class CompanyClassificationValuesFunction : BaseArrayFunction
    {
        readonly ICompaniesCache _companiesCache;
        readonly IInfoComProvider _infoComProvider;

        public CompanyClassificationValuesFunction(FunctionRequirements requirements
            , ICompaniesCache companiesCache
            , IInfoComProvider infoComProvider) : base(requirements)
        {
            _companiesCache = companiesCache;
            _infoComProvider = infoComProvider;
        }

        [ExcelFunction(Description = "Классификаторы компаний", Category = "ELROLOR Functions", IsVolatile = false)]
        public object CompanyClassificationValues(

            [RennoTraArgument(Type = typeof(TypedId[]), Name = "Company TypedIds", Description = "Коды компаний")]
            object companyTypedIds,

            [RennoTraArgument(Type = typeof(TypedId[]), Name = "Classificator TypedIds", Description = "Коды классификаторов")]
            object classificatorTypedIds,

            [RennoTraArgument(Type = typeof(DateTime?), Name = "Date From", Description = "Начало периода. По умолчанию текущая дата.", Default = null)]
            object dateFrom,

            [RennoTraArgument(Type = typeof(DateTime?), Name = "Date To", Description = "Окончание периода. По умолчанию null", Default = null)]
            object dateTo

            )
        {
            // Four arguments are parsed against their attributes; the two dates are read back
            // later as nullable DateTime values.
            var prepared = PrepareParsedCall(System.Reflection.MethodInfo.GetCurrentMethod(),
                companyTypedIds,
                classificatorTypedIds,
                dateFrom,
                dateTo
                );

            if (!prepared.HasError)
            {
                return ReturnCallAsync(prepared, async () =>
                {
                    var uniqueCompanyIds = prepared.ArgValue<TypedId[]>(nameof(companyTypedIds));

                    // Предварительный анализ кодов
                    var (foundComp, findNot) = _companiesCache.FindItems(uniqueCompanyIds);

                    //Обработка кодов 
                    if (findNot.HasAny())
                    {
                        // Any unknown company code ends the call with an error naming the missing
                        // ids, before classifiers are loaded.
                        return NotFoundCompanyIdError(prepared, findNot.Keys.GetIds(), "Company TypedIds");
                    }

                    // Получаем список классификаторов
                    var dicClassification = SimpleCacheFactory.CreateClassificatorsCache(
                        await _infoComProvider.ClassificationCodesAsync(ClassificationType.Issuers));


                    // Проверяем кклассификаторы
                    var uniqueClassificatorTypedId = prepared.ArgValue<TypedId[]>(nameof(classificatorTypedIds));
                    // Groups equal TypedIds and keeps groups larger than one, so the same
                    // classifier with Id 3 given twice is reported as 3 (2).
                    var duplicates = uniqueClassificatorTypedId.ToLookup(v => v).Where(v => v.Count() > 1);
                    if (duplicates.Count() > 0)
                    {
                        return GenericError(prepared, "В списке классификаторов имеются дубликаты: " + duplicates.Select(v => $"{v.First().Id} ({v.Count()})").ToCommaDelimitedText());
                    }

                    // Classifiers are matched only after duplicates are ruled out, so each found
                    // classifier maps to exactly one output column.
                    var (foundClassificators, findNotClassificators) = dicClassification.FindItems(uniqueClassificatorTypedId);

                    if (findNotClassificators.HasAny())
                    {
                        return GenericError(prepared, "Указанные классификаторы не найдены: " + findNotClassificators.Keys.GetIds().ToCommaDelimitedText());
                    }

                    // One string property per classifier, named id_ plus its ClassificatorId, so
                    // classifier 4 becomes property id_4 and one output column.
                    var itemType = TypeFactory.CreateType<object>(foundClassificators.Values.Select(v => (string.Format("id_{0}", v.ClassificatorId), typeof(string))));

                    // Both dates go through as nullable values, and the companies cache is passed
                    // along with the company keys and classifier ids.
                    var classifValues = await _infoComProvider.GetClassificationDataAsync<EmitentsCacheFieldsEx>(
                        foundComp.Keys.ToArray()
                        , foundClassificators.Values.Select(v => v.ClassificatorId).ToArray()
                        , prepared.ArgValue<DateTime?>(nameof(dateFrom))
                        , prepared.ArgValue<DateTime?>(nameof(dateTo))
                        , _companiesCache
                        , ClassificationType.Issuers
                        );

                    // Keyed by (fininstid, id_code), so every code returned for one company under
                    // one classifier lands in the same group.
                    var compCat = classifValues.ToLookup(v => (v.fininstid, v.id_code));
                    var foundUntyped = foundComp.Untyped();

                    // Rows follow the caller's codes in their given order, and a repeated company
                    // code produces a repeated row.
                    return uniqueCompanyIds.Select(code =>
                    {
                        object item = Activator.CreateInstance(itemType);
                        var instr = foundUntyped.GetValueOrDefault(code);
                        // When a code has no matching company entry, the row object keeps its
                        // default property values.
                        if (instr != null)
                        {
                            item.GetType().GetProperties().ForEach(p =>
                            {
                                // Drops the three-character id_ prefix to get the classifier id
                                // back, so id_4 gives 4.
                                var id = int.Parse(p.Name.Substring(3));

                                if (compCat.Contains((instr.fininstid.Value, id)))
                                {
                                    var v = compCat[(instr.fininstid.Value, id)];
                                    // Several codes for one company and classifier are joined with
                                    // a semicolon and space, so codes X and Y give "X; Y".
                                    p.SetValue(item, v.Select(v => v.code).Join("; "));
                                }
                                else
                                {
                                    // A company with no code under this classifier gets an empty
                                    // string in that column.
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

            // Reached only when argument parsing failed; validation errors inside the async body
            // are returned from the lambda instead.
            return ErrorReport(prepared);
        }

    }

}
