/*
 * Resets a range in a fixed order: unmerge, clear comments, clear contents, set the number format
 * to General, then write null as the value with the default ValuePropertyUsage. References that
 * fail IsValid are left untouched.
 */
using Common;
using Common.TableExtensions;
using RennoTra.Log;
using ExcelDna.Integration;

namespace RennoTra.Operations
{
    internal class ClearRangeOperation : BaseOperation
    {
        public ClearRangeOperation(IExcel excel, IAddInLogger logger, ExcelReference reference) : base(excel, logger, reference) { }

        public override void PerformOperation()
        {
            if (!Reference.IsValid()) return;
            // Unmerging comes first so the later steps act on single cells rather than on merged
            // areas.
            Excel.UnMergeRange(Reference);
            Excel.ClearComments(Reference);
            Excel.ClearContents(Reference);
            Excel.SetRangeNumberFormat(Reference, "General");
            Excel.SetRangeValue(Reference, null, default(ValuePropertyUsage));
        }
    }
}
