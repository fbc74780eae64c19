/*
 * Provides an Excel array function that returns, for each requested instrument, its codes under
 * each requested classifier over an optional date range. The base class parses the arguments.
 * Inside the async call, instruments are resolved through the fin-tool cache, and classifiers
 * through a cache built from the info provider's instrument classifier list. Unknown instrument or
 * classifier ids, and repeated classifier ids, end the call with an error. One provider request
 * loads the classification data, which is grouped by instrument and classifier, and each cell
 * joins the codes with "; ". Empty instrument or classifier lists are not rejected up front.
 */
using Common;
using DataHubAdapter;
using ExcelDna.Integration;
using System;
using System.Linq;
using System.Reflection;
using Common.RowExtensions;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.EfirFunctions.Info;

internal class FintoolClassificationValuesFunction : BaseArrayFunction
{
    private readonly IFinToolCache _finToolCache;
    private readonly IInfoComProvider _infoComProvider;

    public FintoolClassificationValuesFunction(FunctionRequirements requirements, IFinToolCache finToolCache, IInfoComProvider infoComProvider) : base(requirements)
    {
        _finToolCache = finToolCache;
        _infoComProvider = infoComProvider;
    }

    [ExcelFunction(Description = "Классификаторы инструментов", Category = "EFIR Functions", IsVolatile = false)]
    public object FintoolClassificationValues([RennoTraArgument(Type = typeof(TypedId[]), Name = "Instrument TypedIds", Description = "Коды инструментов")] object instrumentTypedIds,
        [RennoTraArgument(Type = typeof(TypedId[]), Name = "Classificator TypedIds", Description = "Коды классификаторов")] object classificatorTypedIds,
        [RennoTraArgument(Type = typeof(DateTime?), Name = "Date From", Description = "Начало периода. По умолчанию текущая дата.", Default = null)] object dateFrom,
        [RennoTraArgument(Type = typeof(DateTime?), Name = "Date To", Description = "Окончание периода. По умолчанию null", Default = null)] object dateTo)
    {
        var prepared = PrepareParsedCall(MethodBase.GetCurrentMethod(), new[]
        {
            instrumentTypedIds,
            classificatorTypedIds,
            dateFrom,
            dateTo
        });

        if (prepared.HasError)
        {
            return ErrorReport(prepared);
        }

        return ReturnCallAsync(prepared, async () =>
        {
            var mapTo = prepared.ArgValue<TypedId[]>("instrumentTypedIds");
            // If the cache cannot resolve even one instrument id, the call fails with a not-found
            // error listing those ids.
            var (foundInstr, notFoundInstr) = _finToolCache.FindItems(mapTo);
            if (notFoundInstr.HasAny())
            {
                return NotFoundInstrumentIdError(prepared, notFoundInstr.Keys.GetIds(), "Instrument TypedIds");
            }

            // The classifier cache is rebuilt from a provider call on every invocation, before the
            // classifier ids are validated.
            var clsCodesCache = SimpleCacheFactory.CreateClassificatorsCache(await _infoComProvider.ClassificationCodesAsync(ClassificationType.Instrument));
            var clsCodes = prepared.ArgValue<TypedId[]>("classificatorTypedIds");
            // Grouping by value exposes repeats. For ids [3, 3, 3], one group with count 3 is
            // reported as "3 (3)".
            var duplicates = clsCodes.ToLookup(v => v).Where(v => v.Count() > 1);
            if (duplicates.Count() > 0)
            {
                return GenericError(prepared, $"В списке классификаторов имеются дубликаты: {duplicates.Select(v => $"{v.First().Id} ({v.Count()})").ToCommaDelimitedText()}");
            }
            var (foundCls, notFoundCls) = clsCodesCache.FindItems(clsCodes);
            if (notFoundCls.HasAny())
            {
                return GenericError(prepared, $"Указанные классификаторы не найдены: {notFoundCls.Keys.GetIds().ToCommaDelimitedText()}");
            }

            // Each found classifier becomes a string property named "id_" plus its
            // ClassificatorId, such as id_40. These properties define the output columns.
            var itemType = TypeFactory.CreateType<object>(foundCls.Values.Select(v => (string.Format("id_{0}", v.ClassificatorId), typeof(string))));
            // Instruments are passed by their cache keys and classifiers by id. Both dates are
            // passed through as given, possibly null, and the fin-tool cache goes along with them.
            var clsValues = await _infoComProvider.GetClassificationDataAsync<SelectFintoolCacheFieldsEx>(foundInstr.Keys.ToArray(), foundCls.Values.Select(v => v.ClassificatorId).ToArray(),
                prepared.ArgValue<DateTime?>("dateFrom"),
                prepared.ArgValue<DateTime?>("dateTo"), _finToolCache, ClassificationType.Instruments);
            //instrumentid, classificatorId
            var instrCat = clsValues.ToLookup(v => (v.fintoolid, v.id_code));
            // The untyped view is indexed by the original input codes, so rows can be looked up in
            // input order.
            var foundUntyped = foundInstr.Untyped();

            return mapTo.Select(code =>
            {
                dynamic item = Activator.CreateInstance(itemType);
                var instr = foundUntyped.GetValueOrDefault(code);
                if (instr != null)
                {
                    itemType.GetProperties().ForEach(p =>
                    {
                        // Dropping the three-character "id_" prefix recovers the classifier id, so
                        // "id_40" gives 40. The lookup key is built from it.
                        var t = int.Parse(p.Name.Substring(3));
                        if (instrCat.Contains((instr.fintoolid.Value, t)))
                        {
                            var values = instrCat[(instr.fintoolid.Value, t)];
                            // Several codes under one classifier are joined, so codes "X" and "Y"
                            // produce "X; Y".
                            p.SetValue(item, values.Select(v => v.code).Join("; "));
                        }
                        else
                        {
                            // A classifier with no code for this instrument yields an empty cell
                            // text.
                            p.SetValue(item, string.Empty);
                        }
                    });
                }
                // An input code missing from the untyped map returns its row object with no
                // property set.
                return item;
            }).ToArray().GetValuesArray().ExtendArrayToRange(prepared);
        });
    }
}
