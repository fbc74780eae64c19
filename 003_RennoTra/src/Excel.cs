/*
 * Wraps Excel operations for cells given as Excel-DNA ExcelReference values behind IExcel and
 * IExcelCaller. Most methods go through ToRange, which turns the reference into A1 text with
 * xlfReftext and looks that text up as a NetOffice Range on the running application. The methods
 * then set values, comments, merging, alignment, formats or styles on that range. The rest call
 * the C API directly through XlCall to find the caller, clear volatility, get sheet names, or turn
 * formula text back into a reference.
 */
using System;
using System.Collections.Generic;
using Common;
using ExcelDna.Integration;
using RennoTra.Providers;
using RennoTra.SystemEx;
using NetOffice.ExcelApi.Enums;
using System.Linq;
using TableExtensions = Common.TableExtensions;

namespace RennoTra
{
    public class Excel : IExcel, IExcelCaller
    {
        private void SetRangeValue(ExcelReference reference, object[,] data) =>
            ToRange(reference).SetRangeValue(data);

        public void SetRangeValue(ExcelReference reference, object value)
        {
            ToRange(reference).Value = value;
        }

        private void SetRangeValue2(ExcelReference reference, object[,] data) =>
            ToRange(reference).SetRangeValue(data, TableExtensions.ValuePropertyUsage.Value2);

        /// <summary>
        /// A formatting argument equal to the enum's default value writes through the plain Value
        /// path; any other value writes through Value2.
        /// </summary>
        public void SetRangeValue(ExcelReference reference, object[,] data, TableExtensions.ValuePropertyUsage formatting = default)
        {
            if (formatting == default)
            {
                SetRangeValue(reference, data);
            }
            else
            {
                SetRangeValue2(reference, data);
            }
        }

        public void MarkFunctionAsNonVolatile()
        {
            XlCall.Excel(XlCall.xlfVolatile, false);
        }

        public ExcelReference GetCaller()
        {
            try
            {
                // The as cast gives null when the caller is not a cell reference, and the catch
                // gives null when xlfCaller itself throws.
                return XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void UnMergeRange(ExcelReference reference)
        {
            // xlSheetNm returns the name with the workbook in brackets, so everything up to the
            // last ']' is dropped: "[Book1.xlsx]Sheet1" becomes "Sheet1", the key App.Sheets is
            // indexed with.
            var sht = XlCall.Excel(XlCall.xlSheetNm, reference) as string;
            {
                var i = sht.LastIndexOf(']');
                sht = sht.Substring(i + 1);
            }
            var ws = App.Sheets[sht] as NetOffice.ExcelApi.Worksheet;
            // ExcelReference rows and columns are zero-based and Cells is one-based, hence the +1;
            // the first and last corner cells are unmerged on their own before the whole range.
            var rng1 = ws.Cells[reference.RowFirst + 1, reference.ColumnFirst + 1];
            var rng2 = ws.Cells[reference.RowLast + 1, reference.ColumnLast + 1];
            rng1.UnMerge();
            rng2.UnMerge();
            var range = ToRange(reference);
            // The range is unmerged only when MergeCells comes back as a boolean true; any other
            // result leaves it as it is.
            if (range.MergeCells is bool merged && merged) range.UnMerge();
        }

        public void SetComments(ExcelReference reference, string[] notes)
        {
            // Each cell takes the note at the index ForEach passes with it, so notes needs an
            // entry for every cell of the range.
            ToRange(reference).ForEach((cell, index) => cell.SetComment(notes[index]));
        }

        public void ClearComments(ExcelReference reference)
        {
            ToRange(reference).ClearComments();
        }

        public void SetRangeComment(ExcelReference reference, string comment)
        {
            ToRange(reference).SetComment(comment);
        }

        public void MergeRange(ExcelReference reference)
        {
            ToRange(reference).Merge();
        }

        public void SetRangeHorizontalAlignment(ExcelReference reference, XlHAlign value)
        {
            ToRange(reference).HorizontalAlignment = value;
        }

        public void SetRangeVerticalAlignment(ExcelReference reference, XlVAlign value)
        {
            ToRange(reference).VerticalAlignment = value;
        }

        public void ClearContents(ExcelReference reference)
        {
            ToRange(reference).ClearContents();
        }

        public void SetRangeNumberFormat(ExcelReference reference, string format)
        {
            ToRange(reference).NumberFormat = format;
        }

        /// <summary>
        /// Every range method goes through here; an invalid reference raises ArgumentException
        /// carrying its R1C1 start plus last row and column instead of reaching Excel.
        /// </summary>
        NetOffice.ExcelApi.Range ToRange(ExcelReference reference)
        {
            if (reference.IsValid())
            {
                return (NetOffice.ExcelApi.Range)App.Range(XlCall.Excel(XlCall.xlfReftext, reference, true));
            }
            else
            {
                throw new ArgumentException($"Попытка привести к типу Range некорректную ссылку " +
                                            $"({reference.GetR1C1Address()}-R{reference.RowLast}C{reference.ColumnLast})");
            }
        }

        public void ApplyStyle(ExcelReference reference, RangeStyle style)
        {
            ToRange(reference).ApplyStyle(style);
        }
        
        public void ApplyFormats(ExcelReference reference, IEnumerable<string> formats, TableExtensions.Orientation orientation)
        {
            ToRange(reference).ApplyFormats(formats, orientation);
        }

        public string GetA1Address(ExcelReference reference)
        {
            if (reference == null) return null;
            // The sheet name is prefixed exactly as xlSheetNm returns it, workbook brackets
            // included.
            return (string)XlCall.Excel(XlCall.xlSheetNm, reference) + '!' + reference.GetA1Address();
        }

        public ExcelReference GetPrecedentReference(ExcelReference cellReference, int rowOffset, int columnOffset)
        {
            if (cellReference == null) return null;
            var formula = ToRange(cellReference).Formula as string;
            ExcelReference reference = null;
            // The formula is read without its first character, the '=', so only a formula that is
            // a bare reference such as "=Sheet2!B5" becomes a reference; a result that is not an
            // ExcelReference becomes null through the cast.
            if (!string.IsNullOrEmpty(formula) && formula.Length > 1)
            {
                reference = XlCall.Excel(XlCall.xlfTextref, formula.Substring(1), true) as ExcelReference;
            }
            if (reference == null) return null;
            // The offsets are only checked, not applied: with RowFirst 0 and rowOffset -1 the sum
            // is -1 and null comes back, otherwise the unshifted reference is returned.
            return (reference.RowFirst + rowOffset >= 0 && reference.ColumnFirst + columnOffset >= 0) ? reference : null;
        }
        public bool IsInFunctionWizard => EfirApi.IsInFunctionWizard;
        private NetOffice.ExcelApi.Application App => ExcelAppExtensions.GetExcel();
    }
}
