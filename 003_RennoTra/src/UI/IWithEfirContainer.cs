/*
 * Contract for types that expose a read-only IEfirContainer through EfirContainer.
 */
using RennoTra.Models;

namespace RennoTra.UI
{
    interface IWithEfirContainer
    {
        IEfirContainer EfirContainer { get; }
    }
}
