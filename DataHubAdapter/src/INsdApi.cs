/*
 * Declares Nsd queries for common data by fintool id and emitents by fininst id; either id list
 * may be omitted and defaults to null.
 */
using RennoTra.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    public interface INsdApi
	{
		Task<IQueryResult<IEnumerable<CommonDataFieldsEx>>> GetCommonDataAsync(IEnumerable<long> fintoolIds = null);

		Task<IQueryResult<IEnumerable<NsdEmitentsFieldsEx>>> GetEmitentsAsync(IEnumerable<long> fininstIds = null);
	}
}
