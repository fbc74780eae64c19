/*
 * Describes one block of cells to write into a sheet and applies it through IExcel. The block is
 * given either as a start cell plus orientation and size, or as explicit row and column bounds.
 * Merge clears the block and removes any existing merge. It merges the block again only when it
 * spans more than one cell, applies whichever alignments are set, and then writes Value.
 */
using System;
using ExcelDna.Integration;
using NetOffice.ExcelApi.Enums;

namespace Common
{
    public class MergeCellsRequest
    {
        public int RowFirst { get; set; }

        public int RowLast { get; set; }

        public int ColumnFirst { get; set; }

        public int ColumnLast { get; set; }

        /// <summary>Уникальный идентификатор листа, на котором вставляем значение</summary>
        public IntPtr SheetId { get; set; }
        /// <summary>Выравнивание ячейки по горизонтали</summary>
        public XlHAlign? HorizontalAlignment { get; set; }

        /// <summary>Выравнивание ячейки по вертикали</summary>
        public XlVAlign? VerticalAlignment { get; set; }

        /// <summary>
        /// Комментарий ячейки
        /// </summary>
        public string Comment { get; set; }

        public object Value { get; set; }

        public int MergeSize { get; set; }

        public TableExtensions.Orientation Orientation { get; set; }

        public ExcelReference StartCell { get; set; }

        /// <summary>
        /// Row and column bounds stay zero here, so IsMergeNeeded depends on MergeSize alone.
        /// </summary>
        public MergeCellsRequest(ExcelReference startCell, TableExtensions.Orientation orientation,
            int size, IntPtr sheetId)
        {
            StartCell = startCell;
            Orientation = orientation;
            MergeSize = size;
            SheetId = sheetId;
        }

        public MergeCellsRequest()
        { }

        /// <summary>
        /// MergeSize stays zero here, so Merge uses the rectangle built from the bounds without
        /// expanding it.
        /// </summary>
        public MergeCellsRequest(int rowFirst, int rowLast,
            int columnFirst, int columnLast, IntPtr sheetId)
        {
            RowFirst = rowFirst;
            RowLast = rowLast;
            ColumnFirst = columnFirst;
            ColumnLast = columnLast;
            StartCell = new ExcelReference(rowFirst, rowLast, columnFirst, columnLast, sheetId);
        }

        /// <summary>
        /// True for a multi-row or multi-column rectangle, or when a size above one is set; a start
        /// cell with MergeSize 3 gives true.
        /// </summary>
        public bool IsMergeNeeded =>
            RowFirst != RowLast ||
            ColumnFirst != ColumnLast ||
            MergeSize > 1
            ;

        public void Merge(IExcel excel)
        {
            // Falls back to the rectangle given by the row and column bounds when no start cell was given.
            StartCell = StartCell ?? new ExcelReference(RowFirst, RowLast, ColumnFirst, ColumnLast, SheetId);
            // The start cell is extended by MergeSize - 1 cells along Orientation, so a size of 3
            // grows it by 2 cells.
            var toMerge = IsMergeNeeded && MergeSize > 0
                ? StartCell.ExpandCellToRow(Orientation, MergeSize - 1)
                : StartCell;
            // The block's values are cleared and any existing merge is removed first, so the merge
            // below starts from plain cells.
            excel.SetRangeValue(toMerge, default(object[,]), TableExtensions.ValuePropertyUsage.Value);
            excel.UnMergeRange(toMerge);
            if (IsMergeNeeded)
                excel.MergeRange(toMerge);

            if (HorizontalAlignment.HasValue)
                excel.SetRangeHorizontalAlignment(toMerge, HorizontalAlignment.Value);
            if (VerticalAlignment.HasValue)
                excel.SetRangeVerticalAlignment(toMerge, VerticalAlignment.Value);

            // The value is written last, into the block as merged and aligned above.
            excel.SetRangeValue(toMerge, Value);
        }
    }
}
