using RennoTra.Caches;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// Indexes looked up by code.
    /// </summary>
    public interface IIndexesCache : ITypedCache<IndexesFieldsEx>
    {
    }
}
