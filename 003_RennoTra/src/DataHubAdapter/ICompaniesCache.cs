using RennoTra.Caches;
using RennoTra.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    /// <summary>
    /// Companies looked up by code.
    /// </summary>
    public interface ICompaniesCache : ITypedCache<EmitentsCacheFieldsEx>
    {
        /// <summary>
        /// Companies by fininstid; ids missing from the cache are asked from the hub.
        /// </summary>
        Task<IDictionary<long, EmitentsCacheFieldsEx>> FindByIdAsync(long[] ids);
    }
}
