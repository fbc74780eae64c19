/*
 * Worksheet helpers over the NetOffice Excel API for finding and reading tables by their header
 * captions, and for resolving named ranges. FindTableMatching and ReadTable build a column list
 * from ExcelTableReader.CreateMap. GetMatchedHeaders then joins those columns to the header-row
 * cells by caption text and stamps each match with the sheet column where it was found. FindTable
 * calls Range.Find for the first caption again and again until a hit's row holds every requested
 * caption. It then sizes the data area below that row. The other members resolve names and
 * references, find last used cells, enumerate custom properties and bring the Excel window
 * forward.
 */
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Common.TableExtensions;
using static System.StringExtensions;

namespace Common
{
    public static class WorksheetExtensions
    {
        
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static bool IsEmpty(this Worksheet worksheet)
        {
            // Excel reports a blank sheet's used range as $A$1; a sheet whose only content is in
            // A1 gives the same address and also returns true.
            return worksheet.UsedRange.Address == "$A$1";
        }

        public static string GetColumnByDefinedName(this Worksheet sheet, string rangeName)
        {
            if (sheet == null)
                return null;
            if (string.IsNullOrEmpty(rangeName))
                return rangeName;
            // Sheet-scoped names are tried before the application's names; when FirstColumnName
            // yields null, the original rangeName is returned unchanged.
            var name = sheet.GetSheetName(rangeName) ?? sheet.GetWorkbookName(rangeName);
            return name.FirstColumnName() ?? rangeName;
        }

        private static Name GetWorkbookName(this Worksheet sheet, string rangeName)
        {
            // Exact, case-sensitive match on Name; null entries in the collection are skipped.
            return sheet.Application.Names.FirstOrDefault(n => n?.Name == rangeName);
        }

        private static Name GetSheetName(this Worksheet sheet, string rangeName)
        {
            // Sheet-level names carry a sheet prefix, so matching is by a trimmed,
            // case-insensitive suffix of "!" plus rangeName: " data " matches "Sheet1!DATA".
            return sheet.Names.FirstOrDefault(name => 
                name != null && name.Name.ToUpperTrimmed().EndsWith("!" + rangeName.ToUpperTrimmed())
                );
        }

        public static bool TryGetNamedRange(this Worksheet sheet, string name, out Range range)
        {
            // The sheet's own names are searched before the workbook's; the result is true only
            // when a name matches and its RefersToRange is not null.
            var element = sheet.Names.FirstOrDefault(v => v.Name.EqualsInvariant(name))
                ?? sheet.GetWorkbook().Names.FirstOrDefault(v => v.Name.EqualsInvariant(name));
            range = element?.RefersToRange;
            return range != null;
        }

        private static string ToUpperTrimmed(this string name) => name.Trim().ToUpperInvariant();

        public static MatchedTable<T> FindTableMatching<T>(this Worksheet worksheet)
            where T: new()
        {
            if (worksheet == null) 
                throw new ArgumentNullException(nameof(worksheet));

            // Each map entry's Value.Value is an ExcelColumnAttribute; the first one's Name is the
            // anchor caption that FindTable searches for.
            var columns = ExcelTableReader.CreateMap<T>().Select(v => v.Value.Value);
            var firstCaption = columns.FirstOrDefault()?.Name;
            var matchedTable = worksheet.FindTable(columns, firstCaption);
            return matchedTable == null 
                ? null 
                : new MatchedTable<T>
                {
                    ColumnAttributes = matchedTable.ColumnAttributes,
                    Range = matchedTable.Range
                };
        }

        /// <summary>
        /// Строки умной таблицы в модели <typeparamref name="T"/>: колонки сопоставляются по заголовкам
        /// из <see cref="ExcelColumnAttribute"/>; колонки без заголовка в таблице не заполняются.
        /// </summary>
        public static IList<T> ReadTable<T>(this ListObject listObject) where T : new()
        {
            var columns = ExcelTableReader.CreateMap<T>().Select(v => v.Value.Value);
            // Headers are matched from the first header cell across the used width, and the
            // RealNumber on each attribute tells ToModel which sheet column feeds each property.
            return listObject.DataBodyRange.ToModel<T>(listObject.HeaderRowRange.GetMatchedHeaders(columns));
        }

        public static MatchedTable FindTable(this Worksheet worksheet, IEnumerable<ExcelColumnAttribute> columns, string firstCaption)
        {
            if (worksheet == null || columns == null || firstCaption.IsNone())
                return null;

            // searchedRange is passed as Find's After argument, so each search resumes past the
            // previous hit.
            Range searchedRange = null;
            var searchedCells = new HashSet<string>();
            ExcelColumnAttribute[] matchedHeaders;
            do
            {
                searchedRange = worksheet.UsedRange.Find(firstCaption, searchedRange, XlFindLookIn.xlValues, XlLookAt.xlWhole);
                if (searchedRange == null)    
                    return null;

                // Find wraps around to earlier hits, so a repeated address means every occurrence
                // was tried without a full header match, and the result is null.
                var initCountSearched = searchedCells.Count;
                searchedCells.Add(searchedRange.Address);
                if (searchedCells.Count == initCountSearched) 
                    return null;

                // A hit is accepted only when the join yields as many headers as there are
                // requested columns.
                matchedHeaders = searchedRange.GetMatchedHeaders(columns);
            }
            while (columns.Count() != matchedHeaders.Count());

            // Headers come back in the order of columns, so the table width is taken from the
            // rightmost matched header cell, not the last requested column.
            var lastMatchedColumn = matchedHeaders.Max(h => h.RealNumber);
            // Data starts one row below the header and runs to the used range's last row. For
            // example, a header in row 3 with UsedRange rows 1..20 gives a height of 1+20-4 = 17.
            // Width runs from the header cell to the rightmost match, so B(2)..E(5) gives 4.
            var topLeft = searchedRange.Offset(1, 0);
            var resized = topLeft.Resize(worksheet.UsedRange.Row 
                                         + worksheet.UsedRange.Rows.Count 
                                         - topLeft.Row, 
                                         lastMatchedColumn - searchedRange.Column + 1);
            return new MatchedTable { Range = resized, ColumnAttributes = matchedHeaders};
        }

        private static ExcelColumnAttribute[] GetMatchedHeaders(this Range startCell, IEnumerable<ExcelColumnAttribute> columns)
        {
            return columns
                .Join(startCell.GetHeaderCells(),
                    column => column.Name,
                    range => range.Value?.ToString(),
                    (attribute, cell) => GetRealColumn(attribute, cell))
                .ToArray();
        }

        private static IEnumerable<Range> GetHeaderCells(this Range startCell)
        {
            // A merged header is yielded once and the scan jumps past its full width, so a caption
            // merged over C:E yields C and the next cell read is F.
            for (var currCol = startCell.Column; currCol < startCell.Column + startCell.Worksheet.UsedRange.Columns.Count;)
            {
                Range cell = startCell.Worksheet.Cells[startCell.Row, currCol];
                yield return cell;
                // MergeCells is not a bool for a mixed area, and the pattern then treats the cell
                // as not merged.
                if (cell.MergeCells is bool mergeCells && mergeCells)
                    currCol += cell.MergeArea.Columns.Count;
                else 
                    ++currCol;
            }
        }

        private static ExcelColumnAttribute GetRealColumn(ExcelColumnAttribute attribute, Range cell)
        {
            // Builds a new attribute so the one passed in stays unchanged; RealNumber records the
            // sheet column where the caption was found.
            return new ExcelColumnAttribute(attribute.Number, attribute.Name)
            {
                Property = attribute.Property,
                RealNumber = cell.Column
            };
        }

        public static Range GetRange(this Worksheet sheet, string reference)
        {
            if (reference == null) 
                throw new ArgumentNullException(nameof(reference));
            
            try
            {
                // A "!" marks a sheet-qualified reference such as "Sheet2!A1", which is resolved
                // through Application so it can point at another sheet; any resolution failure
                // returns null.
                if (reference.Contains('!')) 
                    return sheet.Application.Range(reference);
                return sheet.Range(reference);
            }
            catch
            {
                return null;
            }
        }

        public static Workbook GetWorkbook(this Worksheet sheet)
        {
            // The lambda yields null for a null sheet or for a Parent that isn't a Workbook.
            return SystemExtensions.ComServerAwaiter(() => sheet?.Parent as Workbook);
        }

        public static void AutoFitColumns(this Worksheet sheet, List<int> columnnsAutoFit)
        {
            // Entries are 1-based Excel column numbers.
            columnnsAutoFit.ForEach(column => { sheet.Columns[column].AutoFit(); });
        }

        public static int LastRowInColumn(this Worksheet sheet, string columnIndex)
        {
            // Works like Ctrl+Up from the sheet's bottom row: columnIndex is a column letter such
            // as "C", and an empty column returns 1.
            return sheet.Cells[sheet.Rows.Count, columnIndex].End(XlDirection.xlUp).Row;
        }

        public static int LastColumnInRow(this Worksheet sheet, int rowIndex)
        {
            // Same search leftwards from the last sheet column; an empty row returns 1.
            return sheet.Cells[rowIndex, sheet.Columns.Count].End(XlDirection.xlToLeft).Column;
        }
        
        public static IEnumerable<CustomProperty> GetCustomProperties(this Worksheet worksheet)
        {
            // Enumerates the COM collection lazily, casting each item to CustomProperty.
            foreach (CustomProperty prop in worksheet.CustomProperties) 
                yield return prop;
        }

        public static bool SetExcelForeground(this Worksheet worksheet)
        {
            // Hwnd is the Excel main window handle; the result is false when Windows refuses the
            // foreground switch, or when the system has no user32 (Mono outside Windows).
            try { return SetForegroundWindow(new IntPtr(worksheet.Application.Hwnd)); }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException) { return false; }
        }
    }
}
