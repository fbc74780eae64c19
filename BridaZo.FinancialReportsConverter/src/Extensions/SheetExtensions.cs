using System;
using System.Globalization;
using NPOI.SS.UserModel;
using BridaZo.FinancialReportsConverter.Exceptions;

namespace BridaZo.FinancialReportsConverter.Extensions
{
    /// <summary>
    /// Cell searches used by the parsers. Text is compared trimmed. A Find method throws
    /// CellNotFoundException when nothing matches, a Try method returns null.
    /// </summary>
    internal static class SheetExtensions
    {
        public static ICell TryFindStringCell(this ISheet sheet, Func<string, bool> predicate)
        {
            for (var r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                var cell = row == null ? null : TryFindRighthandStringCell(row, row.FirstCellNum - 1, predicate);
                if (cell != null)
                    return cell;
            }
            return null;
        }

        public static ICell TryFindStringCell(this ISheet sheet, string value) => sheet.TryFindStringCell(Is(value));

        public static ICell FindStringCell(this ISheet sheet, Func<string, bool> predicate)
            => sheet.TryFindStringCell(predicate) ?? throw new CellNotFoundException("Could not find cell on sheet " + sheet.SheetName + ".");

        public static ICell FindStringCell(this ISheet sheet, string value)
            => sheet.TryFindStringCell(Is(value)) ?? throw new CellNotFoundException($"Could not find cell '{value}'.");

        /// <summary>
        /// Text of the first cell right of the label that passes isValid (by default: not empty).
        /// Null when the label is not on the sheet; throws when the label has no such value.
        /// </summary>
        public static string ParseLabeledValue(this ISheet sheet, string label, Func<string, bool> isValid = null)
        {
            var labelCell = sheet.TryFindStringCell(label);
            if (labelCell == null)
                return null;
            return TryValueRightOf(labelCell, isValid)
                   ?? throw new CellNotFoundException($"Could not find value of '{label}' right of cell {labelCell.Address}.");
        }

        /// <summary>
        /// As ParseLabeledValue, but null also when the label has no value.
        /// </summary>
        public static string TryParseLabeledValue(this ISheet sheet, string label)
        {
            var labelCell = sheet.TryFindStringCell(label);
            return labelCell == null ? null : TryValueRightOf(labelCell, null);
        }

        public static ICell TryFindCell(this IRow row, string value, int startColumn)
            => TryFindRighthandStringCell(row, startColumn - 1, Is(value));

        public static ICell TryFindRighthandStringCell(this ICell cell, Func<string, bool> predicate)
            => TryFindRighthandStringCell(cell.Row, cell.ColumnIndex, predicate);

        public static ICell TryFindRighthandCell(this ICell cell, Func<ICell, bool> predicate)
        {
            for (var c = cell.ColumnIndex + 1; c < cell.Row.LastCellNum; c++)
            {
                var next = cell.Row.GetCell(c);
                if (next != null && predicate(next))
                    return next;
            }
            return null;
        }

        public static ICell FindRighthandCell(this ICell cell, Func<ICell, bool> predicate)
            => cell.TryFindRighthandCell(predicate) ?? throw new CellNotFoundException($"Could not find cell to the right of cell {cell.Address}.");

        /// <summary>
        /// Nearest string cell left of the cell that passes the predicate.
        /// </summary>
        public static ICell FindLefthandStringCell(this ICell cell, Func<string, bool> predicate)
        {
            for (var c = cell.ColumnIndex - 1; c >= 0; c--)
            {
                var next = cell.Row.GetCell(c);
                if (IsString(next) && predicate(next.StringCellValue.Trim()))
                    return next;
            }
            throw new CellNotFoundException($"Could not find cell to the left of cell {cell.Address}.");
        }

        /// <summary>
        /// Nearest cell above in the same column that passes the predicate; a missing cell is
        /// handed to it as null.
        /// </summary>
        public static ICell FindCellInColumnAbove(this ICell cell, Func<ICell, bool> predicate)
        {
            for (var r = cell.RowIndex - 1; r >= 0; r--)
            {
                var above = cell.Sheet.GetRow(r)?.GetCell(cell.ColumnIndex);
                if (predicate(above))
                    return above;
            }
            throw new CellNotFoundException($"Could not find cell above cell {cell.Address}.");
        }

        public static ICell TryFindStringCellInColumnBelow(this ICell cell, string value)
        {
            for (var r = cell.RowIndex + 1; r <= cell.Sheet.LastRowNum; r++)
            {
                var below = cell.Sheet.GetRow(r)?.GetCell(cell.ColumnIndex);
                if (IsString(below) && below.StringCellValue.Trim() == value)
                    return below;
            }
            return null;
        }

        public static ICell FindStringCellInColumnBelow(this ICell cell, string value)
            => cell.TryFindStringCellInColumnBelow(value) ?? throw new CellNotFoundException($"Could not find cell '{value}' below cell {cell.Address}.");

        /// <summary>
        /// First string cell in the rows below the cell, in any column, that passes the predicate.
        /// </summary>
        public static ICell FindStringCellBelow(this ICell cell, Func<string, bool> predicate)
        {
            for (var r = cell.RowIndex + 1; r <= cell.Sheet.LastRowNum; r++)
            {
                var row = cell.Sheet.GetRow(r);
                var found = row == null ? null : TryFindRighthandStringCell(row, row.FirstCellNum - 1, predicate);
                if (found != null)
                    return found;
            }
            throw new CellNotFoundException($"Could not find cell below cell {cell.Address}.");
        }

        static ICell TryFindRighthandStringCell(IRow row, int afterColumn, Func<string, bool> predicate)
        {
            for (var c = Math.Max(afterColumn + 1, 0); c < row.LastCellNum; c++)
            {
                var cell = row.GetCell(c);
                if (IsString(cell) && predicate(cell.StringCellValue.Trim()))
                    return cell;
            }
            return null;
        }

        static string TryValueRightOf(ICell labelCell, Func<string, bool> isValid)
        {
            isValid = isValid ?? (value => !string.IsNullOrEmpty(value));
            for (var c = labelCell.ColumnIndex + 1; c < labelCell.Row.LastCellNum; c++)
            {
                var text = Text(labelCell.Row.GetCell(c));
                if (text != null && isValid(text))
                    return text;
            }
            return null;
        }

        /// <summary>
        /// Text of a string cell, or of a number cell written without separators (codes such as
        /// INN are often typed as numbers).
        /// </summary>
        static string Text(ICell cell)
        {
            if (IsString(cell))
                return cell.StringCellValue.Trim();
            if (cell?.CellType == CellType.Numeric)
                return cell.NumericCellValue.ToString("0.##########", CultureInfo.InvariantCulture);
            return null;
        }

        static bool IsString(ICell cell) => cell != null && cell.CellType == CellType.String;

        static Func<string, bool> Is(string value) => text => text == value;
    }
}
