/*
 * Abstract base for sheet functions that return an array; it adds nothing to BaseFunction.
 */
namespace RennoTra.EfirFunctions
{
    internal abstract class BaseArrayFunction : BaseFunction
    {
        protected BaseArrayFunction(FunctionRequirements requirements) : base(requirements)
        {
        }
    }
}
