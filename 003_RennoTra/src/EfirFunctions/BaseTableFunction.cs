/*
 * Base for functions that write tables to the sheet; it holds the operations factory they build
 * sheet operations with.
 */
using RennoTra.Operations;

namespace RennoTra.EfirFunctions
{
    internal abstract class BaseTableFunction : BaseFunction
    {
        protected IOperationsFactory Factory { get; private set; }

        public BaseTableFunction(FunctionRequirements requirements, IOperationsFactory factory)
            : base(requirements)
        {
            Factory = factory;
        }
    }
}
