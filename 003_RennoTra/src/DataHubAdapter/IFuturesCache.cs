using RennoTra.Caches;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// MOEX futures looked up by code.
    /// </summary>
    public interface IFuturesCache : ITypedCache<FuturesFieldsEx>
    {
    }
}
