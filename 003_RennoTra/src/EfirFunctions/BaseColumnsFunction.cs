/*
 * Shared helpers for column-list sheet functions. GetTable and GetHeaderTable build table
 * definitions over the Russian or English field models, chosen by language. GetOperations turns a
 * set of those tables into operations queued on the CallInfo and returns the value for the calling
 * cell itself.
 */
using Common;
using Common.TableExtensions;
using Efir.DataHub.Models.Models;
using RennoTra.Models;
using RennoTra.Models.SheetFunctions;
using RennoTra.Operations;
using RennoTra.Providers;
using ExcelDna.Integration;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.EfirFunctions
{
    internal abstract class BaseColumnsFunction : BaseTableFunction
    {
        public BaseColumnsFunction(FunctionRequirements requirements, IOperationsFactory factory) : base(requirements, factory)
        {
        }

        protected object GetOperations(CallInfo prepared, IEnumerable<ITableDefinition> tables)
        {
            var multiTable = Factory.MultiTableOperation(prepared.Caller, tables);
            // Operations is read just below, so the sub-operations are prepared before the loop
            // styles them.
            multiTable.PrepareOperations();
            prepared.AddOperation(multiTable);
            multiTable.Operations.ForEach(op =>
            {
                // Each sub-operation's reference is widened with ExpandCellToRow (horizontal, 4),
                // and a bold style operation for that range is queued after the table operation.
                var cellRef = op.Reference.ExpandCellToRow(Orientation.Horizontal, 4);
                var style = new RangeStyle { Bold = true };
                prepared.AddOperation(Factory.ApplyStyleOperation(cellRef, style));
            });

            // The caller cell shows the first value of the first table. With no tables, or a null
            // value, it shows an empty string.
            return tables.FirstOrDefault()?.GetFirstValue() ?? "";
        }

        protected ITableDefinition GetTable(Language language, IEnumerable<IFields> data, string[] captions)
        {
            // Any language other than Rus falls back to the English model. Cast throws
            // InvalidCastException when the sequence is enumerated if an item does not implement
            // the chosen interface.
            if (language != Language.Rus)
                return GetTable(data.Cast<IEngBaseFieldsModel>(), captions);
            return GetTable(data.Cast<IRusBaseFieldsModel>(), captions);
        }

        private ITableDefinition GetTable<T>(IEnumerable<T> data, string[] captions) where T : IFields
        {
            return new TableDefinition<T>(data, TypeUsage.Declared)
            {
                FieldsUsage = DataUsage.Use,
                Captions = captions,
                ShowHeader = ShowHeader.Always
            };
        }

        protected ITableDefinition GetHeaderTable(Language language)
        {
            if (language != Language.Rus)
                return GetHeaderTable<IEngBaseFieldsModel>();
            return GetHeaderTable<IRusBaseFieldsModel>();
        }

        private ITableDefinition GetHeaderTable<T>() where T : IFields
        {
            // There is no data, and captions use their alternates with the header always shown, so
            // this gives a header-only table.
            return new TableDefinition<T>(null)
            {
                CaptionsUsage = DataUsage.WithAlternate,
                ShowHeader = ShowHeader.Always
            };
        }
    }
}
