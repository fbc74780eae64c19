using RennoTra.Caches;
using RennoTra.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    /// <summary>
    /// MOEX options looked up by code.
    /// </summary>
    public interface IOptionsCache : ITypedCache<OptionsFieldsEx>
    {
        /// <summary>
        /// Option values on the requested dates, one request per option.
        /// </summary>
        Task<IEnumerable<OptionsFieldsEx>> FindValuesAsync(IEnumerable<OptionValuesRequestEx> requests);
    }
}
