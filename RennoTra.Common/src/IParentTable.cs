/*
 * Adds call error information to the table contract, which rows pass on when they wrap nested
 * tables.
 */
using Common;

namespace RennoTra.Common
{
    internal interface IParentTable : ITableResult
    {
        IErrorMessage CallInfo { get; }
    }
}
