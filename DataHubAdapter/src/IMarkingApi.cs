/*
 * Declares marking queries: codes for an optional date, rules for an optional filter, and values
 * per fintool id over an optional date span and filter.
 */
using Efir.DataHub.Models.Models.Marking;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataHubAdapter
{
	public interface IMarkingApi
	{
		Task<IQueryResult<IEnumerable<CodesFields>>> CodesAsync(DateTime? date = null);

		Task<IQueryResult<IEnumerable<RulesFields>>> RulesAsync(string filter = null);

		Task<IQueryResult<IEnumerable<ValuesFieldsEx>>> ValuesAsync(IEnumerable<long> fintoolIds, DateTime? dateFrom = null, DateTime? dateTo = null, string filter = null);
	}
}
