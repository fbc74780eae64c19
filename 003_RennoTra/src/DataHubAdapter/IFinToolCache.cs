/*
 * Financial tool cache that also maps a set of codes through GetSecIds.
 */
using RennoTra.Caches;
using RennoTra.Models;
using System.Collections.Generic;

namespace DataHubAdapter
{
    public interface IFinToolCache : ITypedCache<SelectFintoolCacheFieldsEx>
    {
        Dictionary<string, string> GetSecIds(IEnumerable<string> codes);
    }
}
