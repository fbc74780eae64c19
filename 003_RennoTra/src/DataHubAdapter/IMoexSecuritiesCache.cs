using RennoTra.Caches;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// MOEX securities looked up by code.
    /// </summary>
    public interface IMoexSecuritiesCache : ITypedCache<SecuritiesFieldsEx>
    {
    }
}
