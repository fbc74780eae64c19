/*
 * Provides a macro-type Excel helper that reads a single cell found by shifting a referenced cell
 * by row and column offsets. It can optionally substitute a caller-given value when that target
 * cell is empty. The passed reference is first resolved through GetPrecedentReference, and the
 * offsets are applied to the top-left cell of the result.
 */
using Common;
using ExcelDna.Integration;

namespace RennoTra.EfirFunctions
{
    internal class LinkOffsetFunction : BaseFunction
    {
        public LinkOffsetFunction(FunctionRequirements requirements) : base(requirements)
        {
            
        }

        /// <summary>
        /// The macro type is what allows the function to read other cells' values through
        /// ExcelReference.GetValue.
        /// </summary>
        [ExcelFunction(Description = "Содержимое ячейки по ссылке со сдвигом", Category = "EFIR Helpers", IsMacroType = true)]
        public object LinkOffset(
            [ExcelArgument(
                Name = "Cell", 
                Description = "Ячейка со ссылкой", 
                AllowReference = true)] 
            object cell,

            [ExcelArgument(
                Name = "Row Offset", 
                Description = "Сдвиг строки")] 
            int rowOffset,

            [ExcelArgument(
                Name = "Column Offset", 
                Description = "Сдвиг столбца")] 
            int columnOffset,

            [ExcelArgument(
                Name = "Empty Value",
                Description = "(необязательный) Значение, отображаемое для пустых ячеек")] 
            object emptyValue
        )
        {
            // This marks the macro-type call as non-volatile before PrepareCall and ReturnCall
            // run.
            MarkFunctionAsNonVolatile();
            var prepared = PrepareCall(System.Reflection.MethodBase.GetCurrentMethod(), 
                cell,
                rowOffset,
                columnOffset,
                emptyValue);
            
            return ReturnCall(prepared, () =>
            {
                // cell is an ExcelReference only when Excel passes a reference, which
                // AllowReference permits. Any other value turns into null through the as-cast, and
                // a null precedent reference produces #REF!.
                var reference = GetPrecedentReference(cell as ExcelReference, rowOffset, columnOffset);
                if (reference == null)
                    return ExcelError.ExcelErrorRef;

                // Only the top-left cell of the resolved reference is used. For example, a
                // precedent at row 10, column 2 with offsets 1 and -1 gives the single cell at row
                // 11, column 1 on the same sheet.
                var newReference = new ExcelReference(
                    reference.RowFirst + rowOffset, 
                    reference.RowFirst + rowOffset,
                    reference.ColumnFirst + columnOffset, 
                    reference.ColumnFirst + columnOffset, 
                    reference.SheetId);
                
                var value = newReference.GetValue();
                // The substitute value is used only when one was actually supplied. An omitted
                // argument arrives as ExcelMissing, and then the empty cell value itself is
                // returned.
                if (value is ExcelEmpty && emptyValue != null && !(emptyValue is ExcelMissing))
                    return emptyValue;
                
                return value;
            });
        }
    }
}
