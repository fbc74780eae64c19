/*
 * Applies one RangeStyle, fixed at construction, to the operation's reference through
 * IExcel.ApplyStyle when the operation is performed.
 */
using Common;
using RennoTra.Log;
using ExcelDna.Integration;

namespace RennoTra.Operations
{
    internal class ApplyStyleOperation : BaseOperation
    {
        private readonly RangeStyle _style;

        public ApplyStyleOperation(IExcel excel, IAddInLogger logger, ExcelReference reference, RangeStyle style)
            : base(excel, logger, reference)
        {
            _style = style;
        }

        public override void PerformOperation()
        {
            Excel.ApplyStyle(Reference, _style);
        }
    }
}
