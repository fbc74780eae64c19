/*
 * Splits a history request into period chunks by its step, fetches every chunk through
 * AllPagesFetcher and merges the results into one. Each chunk is a clone that differs only in
 * dateFrom and dateTo.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Requests.V2.Archive;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataHubAdapter
{
	internal static class HistoryRequestExtensions
	{
		public static async Task<IQueryResult<IEnumerable<TResponse>>> FetchRequestAsync<TResponse>(
			 this HistoryRequestEx request,
			 Func<HistoryRequestEx, Task<IQueryResult<IEnumerable<TResponse>>>> fetch)
		{
			var requests = request.SplitRequest().ToList();
			// An empty split returns null rather than an empty result, so callers must handle
			// null.
			if (!requests.Any())
				return null;

			// дожидаемся результатов, потому что оверлей должен отображаться до получения данных.
			var results = await AllPagesFetcher.FetchAsync<HistoryRequestEx, IQueryResult<IEnumerable<TResponse>>>(requests, fetch).ConfigureAwait(false);

			// The first failed chunk is returned on its own and the other chunks are dropped;
			// otherwise the values of all chunks are concatenated.
			return results.FirstOrDefault(v => v.Fail)
						  ?? new QueryResult<IEnumerable<TResponse>>(results.SelectMany(v => v.Value));
		}

		private static IEnumerable<HistoryRequestEx> SplitRequest(this HistoryRequestEx archiveRequest)
		{
			var period = new Period(archiveRequest.dateFrom, archiveRequest.dateTo);
			return period.SplitByStep(archiveRequest.step)
				.Select(p =>
				{
					var r = archiveRequest.CreateShallowClone();
					r.dateFrom = p.DateFrom;
					r.dateTo   = p.DateTo;
					return r;
				});
		}
	}
}
