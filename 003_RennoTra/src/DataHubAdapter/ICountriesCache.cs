using RennoTra.Caches;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// Countries looked up by code.
    /// </summary>
    public interface ICountriesCache : ITypedCache<CountriesFieldsEx>
    {
    }
}
