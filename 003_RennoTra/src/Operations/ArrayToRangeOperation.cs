/*
 * Writes a two-dimensional array into the rectangle whose top-left cell is the reference, sized
 * from the array's bounds. When the formula sits in the first cell, that cell is never written.
 * The first row is written from its second column, and the remaining rows are written whole in a
 * second call. ValueProperty, inherited from BaseArrayOperation, is passed to every SetRangeValue
 * call.
 */
using Common;
using RennoTra.Log;
using ExcelDna.Integration;

namespace RennoTra.Operations
{
    /// <summary>
    /// вывести матрицу в прямоугольный диапазон
    /// </summary>
    public class ArrayToRangeOperation : BaseArrayOperation
    {
        private readonly object[,] _array;
        private readonly bool _formulaInFirstCell;

        public ArrayToRangeOperation(IExcel excel, IAddInLogger logger, ExcelReference reference
            , object[,] array, bool formulaInFirstCell = false) : base(excel, logger, reference)
        {
            _array = array;
            _formulaInFirstCell = formulaInFirstCell;
        }

        public override void PerformOperation()
        {
            // A null reference, a null array or an empty array writes nothing.
            if (Reference == null || (_array?.Length ?? 0) == 0) return;

            // GetUpperBound + 1 gives the count for a zero-based array, e.g. a 3-by-4 array at
            // RowFirst 4, ColumnFirst 2 covers rows 4..6 and columns 2..5.
            var rowsCount = _array.GetUpperBound(0) + 1;
            var columnsCount = _array.GetUpperBound(1) + 1;
            var wholeRectangle = new ExcelReference(
                Reference.RowFirst, Reference.RowFirst + rowsCount-1,
                Reference.ColumnFirst,Reference.ColumnFirst+columnsCount-1,
                Reference.SheetId);


            if (!_formulaInFirstCell)
            {
                Excel.SetRangeValue(wholeRectangle, _array, ValueProperty);
            }
            else
            {
                FirstRowSkipFirstCell();

                // A single-row array is fully handled by the first-row step, so the rest-of-rows
                // step would have nothing to write.
                if (rowsCount == 1) return;
                SkipFirstRow();
            }



            void FirstRowSkipFirstCell()
            {
                // With one column the first row holds only the formula cell, so nothing is written
                // for it.
                if (columnsCount == 1) return;
                var firstRow = new ExcelReference(
                    wholeRectangle.RowFirst, wholeRectangle.RowFirst,
                    wholeRectangle.ColumnFirst + 1, wholeRectangle.ColumnLast,
                    wholeRectangle.SheetId);
                // Row 0 is copied shifted left by one, e.g. 4 columns give 3 values written from
                // ColumnFirst + 1.
                var dataRow = new object[1, columnsCount - 1];
                for (var colIndex = 1; colIndex < columnsCount; colIndex++)
                {
                    dataRow[0, colIndex - 1] = _array[0, colIndex];
                }
                Excel.SetRangeValue(firstRow,dataRow, ValueProperty);
            }

            void SkipFirstRow()
            {
                var allRowsButFirst = new ExcelReference(
                    wholeRectangle.RowFirst + 1, wholeRectangle.RowLast,
                    wholeRectangle.ColumnFirst, wholeRectangle.ColumnLast,
                    wholeRectangle.SheetId);
                // Rows 1 onward are copied shifted up by one, so restData row 0 holds array row 1,
                // written from RowFirst + 1.
                var restData = new object[rowsCount - 1, columnsCount];
                for (var rowIndex = 1; rowIndex < rowsCount; rowIndex++)
                {
                    for (var colIndex = 0; colIndex < columnsCount; colIndex++)
                    {
                        restData[rowIndex - 1, colIndex] = _array[rowIndex, colIndex];
                    }
                }
                Excel.SetRangeValue(allRowsButFirst, restData, ValueProperty);
            }
        }
    }
}
