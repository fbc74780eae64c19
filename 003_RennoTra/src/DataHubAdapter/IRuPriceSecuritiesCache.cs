using RennoTra.Caches;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// Price center (NSD) securities looked up by code.
    /// </summary>
    public interface IRuPriceSecuritiesCache : ITypedCache<RUPriceSecuritiesFieldsEx>
    {
    }
}
