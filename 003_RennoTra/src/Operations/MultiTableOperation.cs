/*
 * Lays several table definitions out one after another from one anchor cell and runs a
 * RowsToTableOperation for each. PrepareOperations must be called before PerformOperation. It
 * computes each table's start cell from the summed sizes of the tables before it. It drops tables
 * that have neither data nor captions, and sets which operations write their first value. Until it
 * runs, Operations is null and PerformOperation does nothing.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Log;
using ExcelDna.Integration;
using NetOffice.ExcelApi.Enums;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Operations
{

    internal class MultiTableOperation : BaseOperation, IMultiTableOperation
    {
        private readonly IEnumerable<ITableDefinition> _tableDefs;

        public MultiTableOperation(IExcel excel, IAddInLogger logger, ExcelReference reference
            , IEnumerable<ITableDefinition> data) : base(excel, logger, reference)
        {
            _tableDefs = data;
        }
        public XlVAlign? HeaderVAlign { get; set; }

        public XlHAlign? HeaderHAlign { get; set; }

        public Orientation Orientation { get; set; }

        public List<IRowsToTableOperation> Operations { get; private set; } 

        public void PrepareOperations()
        {
            // Builds a single-cell reference on the anchor's sheet.
            ExcelReference ExcRow(int row, int col) => new ExcelReference(row, row, col, col, Reference.SheetId);

            // The offset of table i is the sum over all earlier tables, e.g. widths 2, 3, 4 give
            // offsets 0, 2 and 5.
            int Widths(int index) => 
                index == 0 ? 0 : _tableDefs.Take(index).Sum(td => td.Width);
            int Heights(int index) =>
                index == 0 ? 0 : _tableDefs.Take(index).Sum(td => td.Height);

            Operations = _tableDefs.Select((td, index) =>
                {
                    // A horizontal layout shifts rows and a vertical one shifts columns; each
                    // table's own orientation picks whether heights or widths of the earlier
                    // tables are summed.
                    return Orientation == Orientation.Horizontal
                        ? td.Orientation == Orientation.Vertical
                            ? ExcRow(Reference.RowFirst + Heights(index), Reference.ColumnFirst)
                            : ExcRow(Reference.RowFirst + Widths(index), Reference.ColumnFirst)

                        : td.Orientation == Orientation.Horizontal
                            ? ExcRow(Reference.RowFirst, Reference.ColumnFirst + Widths(index))
                            : ExcRow(Reference.RowFirst, Reference.ColumnFirst + Heights(index))
                            ;
                })
                .Zip(_tableDefs
                    , (refs, tds) => new RowsToTableOperation(Excel, Logger, refs, tds)
                    {
                        WriteFirstValue = true,
                        HeaderHAlign = this.HeaderHAlign,
                        HeaderVAlign = this.HeaderVAlign
                    })
                .Where(zip => zip.TableDef.Data.HasAny() || zip.TableDef.CaptionsUsage != DataUsage.None)
                .ToList<IRowsToTableOperation>();

            // Only the first kept operation has WriteFirstValue off; all others have it on.
            var firstOp = Operations.FirstOrDefault();
            if (firstOp != null) firstOp.WriteFirstValue = false;
        }

        public override void PerformOperation()
        {
            Operations?.ForEach(op => op.PerformOperation());
        }
    }
}
