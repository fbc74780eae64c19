/*
 * Clears a block of cleanHeight by cleanWidth cells anchored at the reference, while keeping the
 * top-left cell's value. It clears the rows below the first row and the rest of the first row to
 * the right. Only the top-left cell's comment is reset. The two sub-ranges are computed once in
 * the constructor and exposed as properties; each stays null when its dimension is 1 or less.
 */
using System.Collections.Generic;
using Common;
using RennoTra.Log;
using ExcelDna.Integration;

namespace RennoTra.Operations
{
    internal class ClearSheetAreaOperation : BaseOperation, IClearSheetAreaOperation
    {
        private readonly ExcelReference _reference;
        public ExcelReference RangeBelowFirstRow { get; private set; }
        public ExcelReference RangeFirstRowWithoutFirstCell { get; private set; }

        public ClearSheetAreaOperation(IExcel excel, IAddInLogger logger, ExcelReference reference, int cleanHeight, int cleanWidth)
            : base(excel, logger, reference)
        {
            _reference = reference;

            // Example: anchor at row 10, column 2, height 3, width 4 gives rows 11..12 across
            // columns 2..5.
            if (cleanHeight > 1)
                RangeBelowFirstRow = new ExcelReference(
                    _reference.RowFirst + 1, _reference.RowFirst + cleanHeight - 1,
                    _reference.ColumnFirst, _reference.ColumnFirst + cleanWidth - 1,
                    _reference.SheetId);
            // Same example: row 10, columns 3..5, leaving the anchor cell itself out.
            if (cleanWidth > 1)
                RangeFirstRowWithoutFirstCell = new ExcelReference(
                    _reference.RowFirst, _reference.RowFirst,
                    _reference.ColumnFirst + 1, _reference.ColumnFirst + cleanWidth - 1,
                    _reference.SheetId);
        }

        public override void PerformOperation()
        {
            // The anchor's comment operation, with null notes, is always first in the list.
            var ops = new List<IExcelOperation>
            {
                new CellCommentOperation(Excel, Logger, _reference, null),
            };
            // ClearRangeOperation внутри проверяет диапазон
            if (RangeBelowFirstRow != null) ops.Add(new ClearRangeOperation(Excel, Logger, RangeBelowFirstRow));
            if (RangeFirstRowWithoutFirstCell != null) ops.Add(new ClearRangeOperation(Excel, Logger, RangeFirstRowWithoutFirstCell));

            // The operations run directly in list order; none is queued as a macro here.
            ops.ForEach(op=>op.PerformOperation());
        }
    }
}
