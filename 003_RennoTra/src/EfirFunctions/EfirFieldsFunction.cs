/*
 * Worksheet function that writes the EFIR instrument field descriptors as a table with a header
 * row, anchored at the calling cell. It takes no arguments, and the descriptor list is awaited
 * from the provider inside the lambda passed to ReturnCallAsync.
 */
using Common.TableExtensions;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using System.Reflection;

namespace RennoTra.EfirFunctions
{
    class EfirFieldsFunction : BaseTableFunction
    {
        private readonly IElrolorFieldsProvider _efirFieldsProvider;

        public EfirFieldsFunction(FunctionRequirements requirements, IElrolorFieldsProvider efirFieldsProvider, 
            IOperationsFactory factory) : base(requirements, factory)
        {
            _efirFieldsProvider = efirFieldsProvider;
        }

        [ExcelFunction(Description = "Загружает список полей инструментов EFIR", Category = "EFIR Functions", IsVolatile = false)]
        public object EfirFields()
        {
            var prepared = PrepareCall(MethodInfo.GetCurrentMethod());
            // Only the preparation error is checked, since there is no argument to build a request
            // from.
            if (prepared.HasError)
                return prepared.Error;
            return ReturnCallAsync(prepared, async () =>
                new TableDefinition<IFieldsFieldsEx>(await _efirFieldsProvider.EfirFields)
                {
                    ShowHeader = ShowHeader.Yes
                }.RowsToTableOperation(prepared.Caller, Factory));
        }
    }
}
