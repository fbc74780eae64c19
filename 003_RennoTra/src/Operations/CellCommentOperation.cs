/*
 * Sets the reference's comment to the given notes through IExcel.SetRangeComment, doing nothing
 * for a null reference. Other operations here create it with null notes for a caller cell.
 */
using Common;
using RennoTra.Log;
using ExcelDna.Integration;

namespace RennoTra.Operations
{
    internal class CellCommentOperation : BaseOperation
    {
        private string Notes { get; set; }

        public CellCommentOperation(IExcel excel, IAddInLogger logger, ExcelReference reference, string notes)
            : base(excel, logger, reference)
        {
            Notes = notes;
        }

        public override void PerformOperation()
        {
            if (Reference == null) return;
            Excel.SetRangeComment(Reference, Notes);
        }
    }
}
