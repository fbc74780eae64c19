/*
 * Carries the context of one worksheet function call: the caller reference from CallInfo, error
 * text, warnings and output orientation. Arguments read through Parse or TryParse are first
 * checked for ExcelReference values, whose cells are recorded in a CellsProtector. IntersectsWith
 * then tells whether an output range would overlap any of those input cells. Positions taken from
 * the caller fall back to -1 or IntPtr.Zero when there is no caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelDna.Integration;

namespace Common
{
    public class ExcelInvokeParams : IRequest
    {
        public (int row, int col) UsedWorksheetCells { get; set; }

        public (int row, int col) UsedAroundCells { get; set; }

        internal CellsProtector Protector { get; private set; } = new CellsProtector();

        public IntPtr OutSheet => Caller?.SheetId ?? IntPtr.Zero;

        public int OutCellRow => Caller?.RowFirst ?? -1;

        public int RowLast => Caller?.RowLast ?? -1;

        public int OutCellColumn => Caller?.ColumnFirst ?? -1;

        public List<string> Warnings { get; set; } = new List<string>();

        public CallInfo CallInfo { get; set; } = new CallInfo(null);

        public ExcelReference Caller => CallInfo?.Caller;

        /// <summary>
        /// True when the caller spans more than one column. With no caller both sides are null, so
        /// the result is false.
        /// </summary>
        public bool ArrayFunction => Caller?.ColumnFirst != Caller?.ColumnLast;

        /// <summary>
        /// Error and ErrorMsg both read and write the same CallInfo.ErrorMsg text.
        /// </summary>
        public string Error
        {
            get => CallInfo.ErrorMsg;
            set => CallInfo.ErrorMsg = value;
        }

        public string ErrorMsg
        {
            get => Error;
            set => Error = value;
        }

        public void Protect(ref object val)
        {
            if (val is ExcelReference r)
            {
               Protector?.AddCells(r);
            }
        }

        public T Parse<T>(object val, T defaultValue = default)
        {
            Protect(ref val);
            return BaseParamsParser.Parse(val, defaultValue);
        }

        public bool TryParse<T>(object val, out T result)
        {
            Protect(ref val);
            return BaseParamsParser.TryParse(val, out result);
        }

        public bool IntersectsWith(ExcelReference range)
        {
            return Protector?.RangeContainsProtectedCells(range) ?? false;
        }

        /// <summary>
        /// Stores the text as the error and always returns false.
        /// </summary>
        public bool SetGenericError(string text)
        {
            Error = text;
            return false;
        }

        public bool IntersectsWith(IEnumerable<ExcelReference> outputReferences)
        {
            // Null references are dropped first. The result is true if any remaining range
            // overlaps a recorded input cell.
            return outputReferences.NoNulls().Any(IntersectsWith);
        }

        public TableExtensions.Orientation? Orientation { get; set; }

        /// <summary>
        /// Вывод строкой: поля по столбцам, записи по строкам
        /// </summary>
        public bool IsRow => Orientation == TableExtensions.Orientation.Row;

        public void SetOrientation<T>(T[] objects, string[] fields)
        {
            var orient = Orientation;
            // Orientation is decided only once. Nothing happens if it is already set, if
            // HasNothing holds for either array, or if the two counts are equal.
            if (orient != null || objects.HasNothing() || fields.HasNothing() || objects.Count() == fields.Count()) return;
            var width = Caller?.ColumnLast - Caller?.ColumnFirst;
            var height = Caller?.RowLast - Caller?.RowFirst;
            // Width and height are end minus start. A caller over columns 0 to 2 and rows 0 to 1
            // has width 2 and height 1, so 2 objects with 1 field select Horizontal. Any other
            // case, including having no caller, selects Vertical.
            Orientation = width == objects.Count() && height == fields.Count()
                ? TableExtensions.Orientation.Horizontal
                : TableExtensions.Orientation.Vertical;
        }
    }
}
