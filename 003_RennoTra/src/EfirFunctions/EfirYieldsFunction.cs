/*
 * Provides the EfirYields worksheet function, which returns an instrument's yields for a date as
 * an array. A missing Isin gives a warning and a blank cell instead of an error. An instrument
 * found by CustomInstrumentsProvider for the caller answers directly, with no server call and no
 * ReturnCall. Otherwise the provider's async fetch runs inside ReturnCall and is turned into a
 * value array of the requested fields.
 */
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using RennoTra.Models;
using RennoTra.Models.SheetFunctions;
using RennoTra.Providers;
using ExcelDna.Integration;
using Common.RowExtensions;
using System;

namespace RennoTra.EfirFunctions
{
    internal class EfirYieldsFunction : BaseArrayFunction
    {
        private readonly IElrolorYieldsProvider _efirYieldsProvider;

        public EfirYieldsFunction(FunctionRequirements requirements, IElrolorYieldsProvider efirYieldsProvider) : base(requirements)
        {
            _efirYieldsProvider = efirYieldsProvider;
        }

        [ExcelFunction(
            Description = "Доходности инструмента",
            Category = EfirFunctionsCategory,
            IsVolatile = false,
            IsMacroType = false)]
        public object EfirYields(
            [ExcelArgument(Name = "Isin", Description = "ISIN или RegCode инструмента")] object isin,
            [ExcelArgument(Name = "Date", Description = "Дата расчета доходностей")] object date,
            [ExcelArgument(Name = "Fields", Description = "Список полей")]
            [AcceptableModel(typeof(BondYieldsFieldsEx), new string[] { })]
            object fields)
        {
            var prepared = PrepareCall(MethodInfo.GetCurrentMethod(), isin, date, fields);
            if (prepared.HasError)
                return prepared.Error;

            if (!_efirYieldsProvider.TryCreateRequest(prepared, out EfirYieldsRequest request))
            {
                // Isin is checked only after request creation fails; an empty one logs a warning
                // rather than an error.
                if (request.Isin.IsNone())
                {
                    GenericWarning(prepared, "Аргумент Isin не задан");
                    return "";
                }
                
                return ErrorReport(request);
            }

            // A custom instrument found for this ISIN and caller computes the yields itself, and
            // no queued operations run on this path.
            var sampleInstrument = CustomInstrumentsProvider.GetCustomInstrument(request.Isin, prepared.Caller);
            if (sampleInstrument != null)
                return sampleInstrument.EfirYields(request.Date, request.Fields);

            object CallWrapper()
            {
                var data = Task.Run(async () => await _efirYieldsProvider.GetDataAsync(request)).Result;

                // A null data result leaves result null, so the cell shows an empty string.
                object[,] result = data?.GetValuesArray(request.Fields).ExtendArrayToRange(prepared);

                return result ?? (object)string.Empty;
            }

            return ReturnCall(prepared, request, CallWrapper);
        }
    }
}
