/*
 * Applies the table's number formats to the cells a table formula fills. The caller cell always
 * gets only the first format, with Text swapped for General. The data area then gets the full
 * format list along the table's orientation. When the header is hidden or placed before the
 * formula, PutDataHere is used instead: it formats the first record starting at the caller and the
 * remaining records after it.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Log;
using RennoTra.Models;
using ExcelDna.Integration;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Operations
{
    internal class ApplyFormatsOperation : BaseOperation
    {
        private readonly ITableDefinition _table;

        public ApplyFormatsOperation(IExcel excel, IAddInLogger logger, ExcelReference reference, ITableDefinition table)
            : base(excel, logger, reference)
        {
            _table = table;
        }

        public override void PerformOperation()
        {
            using (ExcelAppExtensions.GetExcel())
            {
                ApplyCallerCellFormat();

                // With no data rows nothing more is placed, but the caller cell has already been
                // formatted above.
                if (!_table.Data.HasAny()) return;

                if (_table.ShowHeader.IsHidden() || _table.HeaderBeforeFormula)
                {
                    PutDataHere(Reference);
                    return;
                }

                // With a visible header after the formula, all Data.Count records sit after the
                // caller, e.g. 5 records of width 3 give a 5-by-3 block.
                var dataRef = Reference.TableAfter(_table.Data.Count, _table.Width, _table.Orientation);
                Excel.ApplyFormats(dataRef, _table.Formats, _table.Orientation);
            }


            void ApplyCallerCellFormat()
            {
                // Take(1) yields an empty sequence when Formats is empty, so the caller cell then
                // receives no format.
                var callerFormat = _table.Formats.Take(1)
                    .Select(format => format == ExcelNumberFormat.Text ? ExcelNumberFormat.General : format);

                Excel.ApplyFormats(Reference, callerFormat, _table.Orientation);
            }
        }

        private void PutDataHere(ExcelReference range)
        {
            var width = _table.Width;
            if (width > 1)
            {
                // The first record begins at the caller itself; the caller's cell already got
                // format 0, so only formats from the second onward are used, e.g. formats A, B, C
                // give B and C here.
                var dataRef = range.FirstRecordHere(width, _table.Orientation);
                Excel.ApplyFormats(dataRef, FirstColRowFormats(), _table.Orientation);
            }

            if (_table.Data.Count <= 1) return;
            // The remaining Count - 1 records go after the caller, e.g. 5 records give a table of
            // 4 records; a single record stops at the check above.
            var bodyRange = range.TableAfter(_table.Data.Count - 1, width, _table.Orientation);
            Excel.ApplyFormats(bodyRange, _table.Formats, _table.Orientation);


            IEnumerable<string> FirstColRowFormats() => _table.Formats.Skip(1);
        }
    }
}
