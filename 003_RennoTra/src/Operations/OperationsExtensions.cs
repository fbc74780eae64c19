/*
 * Helpers that run operations as Excel macros and plan which parts of an area to clear around a
 * formula's caller cell. PerformOperationsAsMacro queues one macro that runs a whole batch with
 * automatic calculation and alerts turned off. RowsToTableOperation queues a table write and
 * returns the table's first value at once. ClearSheetArea splits a clear range into pieces around
 * the caller cell and runs them as one batch.
 */
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.TableExtensions;
using RennoTra.Log;
using ExcelDna.Integration;
using NetOffice.ExcelApi;

namespace RennoTra.Operations
{
    internal static class OperationsExtensions
    {
        /// <summary>
        /// Производит все операции, если их уже нельзя объединить в операцию над диапазоном или массивом
        /// </summary>
        public static void PerformOperationsAsMacro(this IEnumerable<IExcelOperation> operations)
        {
            // An empty batch queues nothing, which also guarantees First() below finds an
            // operation.
            if (!operations.HasAny()) return;
            ExcelAsyncUtil.QueueAsMacro(() =>
            {
                // The first operation's logger reports errors for the whole batch.
                var logger = operations.First().Logger;
                try
                {
                    var excel = ExcelAppExtensions.GetExcel();
                    var wb = excel.GetActiveWorkbook();
                    // Both scopes are disposed when the batch ends, including when an operation
                    // throws.
                    using (new DisableAutoCalc(() => wb.Application))
                    using (new AlertsDisabler(() => wb.Application))
                    {
                        // An exception stops the remaining operations in the batch and is logged
                        // once below.
                        operations.ForEach(operation => operation.PerformOperation());
                    }
                }
                catch (System.Exception e)
                {
                    logger.ErrorException("При выполнении операции произошла ошибка: ", e);
                }
            });

        }

        /// <summary> Производит форматирование и запись данных в диапазон и заполняет данными диапазоны заголовков </summary>
        public static object RowsToTableOperation(this ITableDefinition table
            , ExcelReference reference, IOperationsFactory factory)
        {
            // A null table queues nothing and yields null.
            if (table == null)
                return null;

            factory.RowsToTableOperation(reference, table)
                .PerformOperationAsMacro();

            // The write is only queued at this point, so the returned value comes from the table
            // definition, not from the sheet.
            return table.GetFirstValue("");
        }

        /// <summary> сначала производит очистку лишнего диапазона , и последнее - форматирование и запись данных в диапазон </summary>
        public static void ClearSheetArea(this ExcelReference caller, ExcelReference clearRange, IOperationsFactory factory)
        {
            if (caller == null || clearRange == null) return;

            // Если клетка выводимой формулы не входит в чистящийся диапазон и дальше,
            //  то нужно бы их расширить, чтобы вывести потом формулу.
            if (caller.RowFirst < clearRange.RowFirst || caller.RowLast > clearRange.RowLast
                                                      || caller.ColumnFirst < clearRange.ColumnFirst ||
                                                      caller.ColumnLast > clearRange.ColumnLast)
            {
                factory.ClearRangeOperation(clearRange).PerformOperationAsMacro();
                return;
            }

            // иначе - искать дырки в чистящем диапазоне относительно выводимой формулы
            var operations = new List<IExcelOperation>();

            // Example: clear range rows 2..6, columns 1..4, caller at row 4, column 2; this piece
            // is rows 2..3 across columns 1..4.
            if (caller.RowFirst > clearRange.RowFirst)
            {
                operations.Add(factory.ClearRangeOperation(new ExcelReference(
                    clearRange.RowFirst, caller.RowFirst - 1,
                    clearRange.ColumnFirst, clearRange.ColumnLast,
                    clearRange.SheetId)));
            }
            // In the example, column 1 of row 4, left of the caller.
            if (caller.ColumnFirst > clearRange.ColumnFirst)
            {
                operations.Add(factory.ClearRangeOperation(new ExcelReference(
                    caller.RowFirst, caller.RowFirst,
                    clearRange.ColumnFirst, caller.ColumnFirst - 1,
                    clearRange.SheetId)));
            }
            // In the example, columns 3..4 of row 4; the piece starts at caller.ColumnFirst + 1.
            if (caller.ColumnLast < clearRange.ColumnLast)
            {
                operations.Add(factory.ClearRangeOperation(new ExcelReference(
                    caller.RowFirst, caller.RowFirst,
                    caller.ColumnFirst + 1, clearRange.ColumnLast,
                    clearRange.SheetId)));
            }
            // In the example, rows 5..6 across columns 1..4, so all four pieces leave only the
            // caller cell.
            if (clearRange.RowLast > caller.RowFirst)
            {
                operations.Add(factory.ClearRangeOperation(new ExcelReference(
                    caller.RowFirst + 1, clearRange.RowLast,
                    clearRange.ColumnFirst, clearRange.ColumnLast,
                    clearRange.SheetId)));
            }

            // The caller's comment is reset last, while its value stays in place.
            operations.Add(factory.CellCommentOperation(caller, null));
            operations.PerformOperationsAsMacro();
        }

        /// <summary>
        /// Each operation's full range comes from its table definition applied to its start
        /// reference; the sequence is evaluated lazily.
        /// </summary>
        public static IEnumerable<ExcelReference> GetEntireArea(this IEnumerable<IRowsToTableOperation> operations) 
            => operations.Select(op => op.TableDef.GetEntireRange(op.Reference));
    }
}
