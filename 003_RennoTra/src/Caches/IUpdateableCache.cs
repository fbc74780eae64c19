/*
 * Cache type and state, primary id loading, and the id fields that codes can match.
 */
using System.Collections.Generic;

namespace RennoTra.Caches
{
    public interface IUpdateableCache 
    {
        CacheType CacheType { get; }
        CacheState CacheState { get; set; }

        void LoadPrimaryIds();
        IEnumerable<CacheIdField> IdFields { get; }
    }
}
