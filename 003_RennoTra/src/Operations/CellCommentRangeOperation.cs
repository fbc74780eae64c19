/*
 * Writes a sequence of comments across the reference by passing them as one array to
 * IExcel.SetComments. Nothing happens when the reference is null or the sequence has no items.
 */
using Common;
using RennoTra.Log;
using ExcelDna.Integration;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Operations
{
    internal class CellCommentRangeOperation : BaseOperation
    {
        private IEnumerable<string> Notes { get; set; }

        public CellCommentRangeOperation(IExcel excel, IAddInLogger logger, ExcelReference reference, IEnumerable<string> notes)
            : base(excel, logger, reference)
        {
            Notes = notes;
        }

        public override void PerformOperation()
        {
            if(Reference==null || !Notes.HasAny())
                return;
            // The notes are materialised into an array so the whole set is handed over in a single
            // call.
            Excel.SetComments(Reference, Notes.ToArray());
        }
    }
}
