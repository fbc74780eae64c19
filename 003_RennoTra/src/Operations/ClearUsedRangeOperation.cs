/*
 * Clears the area a formula filled earlier around its caller cell. The area's size comes from the
 * used-cell counts in the invoke parameters and from the size of the new data. When the formula's
 * arguments overlap that area, it logs an error and changes nothing. Otherwise it hands the work
 * to ClearSheetAreaOperation, which keeps the caller cell's value.
 */
using Common;
using ExcelDna.Integration;
using System;
using Common.TableExtensions;
using RennoTra.EfirFunctions;
using RennoTra.Log;

namespace RennoTra.Operations
{
    internal class ClearUsedRangeOperation : BaseOperation
    {
        private readonly ExcelInvokeParams _invokeParams;
        private readonly int _dataColsCount;
        private readonly int _dataRowsCount;

        public ClearUsedRangeOperation(IExcel excel, IAddInLogger logger, ExcelInvokeParams invokeParams, int dataRowsCount,int dataColsCount)
            : base(excel, logger, invokeParams.Caller)
        {
            _invokeParams = invokeParams;
            _dataColsCount = dataColsCount;
            _dataRowsCount = dataRowsCount;
        }

        public override void PerformOperation()
        {
            (int usedRowsCount, int usedColsCount) = _invokeParams.UsedWorksheetCells;

            // No used rows means there is nothing to clear.
            if (usedRowsCount == 0) return;

            // Columns are capped at the new data width; for vertical orientation a zero data width
            // falls back to all used columns, e.g. used 5 and data 0 gives 5.
            var usedCols = Math.Min(usedColsCount, _dataColsCount);
            if (usedCols == 0 && (_invokeParams as IOriented)?.Orientation == Orientation.Vertical)
            {
                usedCols = usedColsCount;
            }

            // Vertical rows are capped at the data rows, otherwise the larger count wins, e.g.
            // used 8 and data 5 give 5 vertically and 8 otherwise; params that are not IOriented
            // take the non-vertical branch.
            var usedRows = (_invokeParams as IOriented)?.Orientation == Orientation.Vertical
                ? Math.Min(usedRowsCount, _dataRowsCount)
                : Math.Max(usedRowsCount, _dataRowsCount);

            // The range covers the same area that is cleared, starting at the caller. It is used
            // only for the argument overlap check.
            var range = new ExcelReference(
                Reference.RowFirst, Reference.RowFirst + usedRows - 1,
                Reference.ColumnFirst, Reference.ColumnFirst + usedCols - 1,
                Reference.SheetId);


            // The check runs before any change, so an overlap leaves the sheet as it was.
            if (_invokeParams.IntersectsWith(range))
            {
                Logger.Error(BaseParamsParser.ErrorPrefix(_invokeParams.CallInfo) +
                             " Невозможно очистить используемый диапазон: аргументы формулы " +
                             "ссылаются на значения из используемого диапазона");
                return; /* избегаем разрушения формул при самозачистке диапазона */
            }

            new ClearSheetAreaOperation(Excel, Logger, Reference, usedRows, usedCols) // вызывает CellCommentOperation
                .PerformOperation();

        }
    }
}
