/*
 * Declares the contract for aggregated archive history. One method queries it directly by
 * instruments, dates, step, fields and trade sites. The other path starts with TryCreateRequest,
 * which builds a HistoryAggRequest from a CallInfo. That request is then passed to GetData or
 * GetResultAsync, or to the batch overload.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models;
using RennoTra.LocalStorage;
using System.Net.Http;
using Newtonsoft.Json;
using DataHubAdapter;
using Common;
using Autofac;
using RennoTra.Models;
using RennoTra.SystemEx;
using Microsoft.Extensions.Configuration;

namespace RennoTra.Providers
{
  public interface IEfirHistoryAggProvider
	{
		Task<IEnumerable<RennoTra.Models.EfirHistoryAggFields>> GetEfirHistoryAggAsync(
				TypedId[] instrumentTypedIds, DateTime dateFrom, DateTime? dateTo,
				string step, string[] fields, string[] tradeSites);
		/// <summary>
		/// Runs prepared requests so that the archive answers are cached for later calls.
		/// </summary>
		Task GetEfirHistoryAggAsync(IEnumerable<HistoryAggRequest> requests, DateTime calcDate, System.Threading.CancellationToken cancellationToken);
		Task<object[]> GetData(HistoryAggRequest request);
		/// <summary>
		/// The returned bool reports whether a request was built from the call.
		/// </summary>
		bool TryCreateRequest(global::Common.CallInfo call, out HistoryAggRequest request);
		Task<DataHubAdapter.IQueryResult<object[]>> GetResultAsync(HistoryAggRequest request);
	}
}
