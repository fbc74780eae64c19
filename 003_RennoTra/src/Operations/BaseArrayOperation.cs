/*
 * Adds a settable ValuePropertyUsage to the base operation, so array-writing subclasses pass a
 * chosen value property to SetRangeValue. It holds the enum's default until set.
 */
using Common.TableExtensions;
using Common;
using RennoTra.Log;
using ExcelDna.Integration;

namespace RennoTra.Operations
{
    public abstract class BaseArrayOperation : BaseOperation
    {
        public ValuePropertyUsage ValueProperty { get; set; }
        protected BaseArrayOperation(IExcel excel, IAddInLogger logger, ExcelReference reference)
            : base(excel, logger, reference) { }
    }
}
