/*
 * Merges each requested cell block in sequence and sets each block's comment on its top-left cell.
 * The base reference is the first request's start cell, or null when the sequence is empty.
 */
using Common;
using RennoTra.Log;
using ExcelDna.Integration;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Operations
{
    internal class MergeOperation : BaseOperation
    {
        private readonly IEnumerable<MergeCellsRequest> _merges;

        public MergeOperation(IExcel excel, IAddInLogger logger, IEnumerable<MergeCellsRequest> merges)
            : base(excel, logger, merges.ElementAtOrDefault(0)?.StartCell)
        {
            _merges = merges;
        }

        public override void PerformOperation()
        {
            _merges.ForEach(merge =>
                {
                    merge.Merge(Excel);
                    // The comment goes on the single cell at the merge's RowFirst and ColumnFirst,
                    // on the start cell's sheet.
                    new CellCommentOperation(Excel, Logger, new ExcelReference(merge.RowFirst, merge.RowFirst, merge.ColumnFirst, merge.ColumnFirst, merge.StartCell.SheetId), merge.Comment)
                        .PerformOperation();
                }
            );

        }
    }
}
