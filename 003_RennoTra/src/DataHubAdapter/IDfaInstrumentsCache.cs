using RennoTra.Caches;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// Digital financial assets (DFA) looked up by code.
    /// </summary>
    public interface IDfaInstrumentsCache : ITypedCache<DfaCommonDataFieldsEx>
    {
    }
}
