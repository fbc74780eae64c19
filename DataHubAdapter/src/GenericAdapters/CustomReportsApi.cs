/*
 * Wraps the "custom-reports" controller for RSBU and MSFO custom reports and for custom scoring:
 * PUT uploads, DELETE removals, POST queries, paged report lists and calculation status. Every
 * call uses DefaultToken and goes straight to Client rather than through the base caching helpers.
 * The list and status calls pass a starting request and a one-page callback to
 * AllPagesFetcher.FetchAllPages and return what it yields. That callback receives each page's
 * request object and posts it unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RennoTra.Models;
using Efir.DataHub.Models.Models.CustomScoring;
using Efir.DataHub.Models.Models.Report;
using Efir.DataHub.Models.Requests.V2.Report;
using Efir.DataHub.Models.Requests.V2.Scoring;

namespace DataHubAdapter.GenericAdapters
{
	public class CustomReportsApi : BaseAdapter, ICustomReportsApi
	{
		public CustomReportsApi(IDataHubAdapter client, IMemoryCache cache, ICancellationSource cancellation) : base(client, cache, cancellation)
		{
		}

		internal override string Controller => "custom-reports";

		public Task<IQueryResult<CustomReportUploadResponse>> UploadRsbuAsync(CustomReportUploadRequest request)
		{
			// The RSBU and MSFO variants differ only in the relative path, and the request body
			// has the same type for both.
			return Client.Put<CustomReportUploadResponse>("rsbu", DefaultToken, request);
		}

		public Task<IQueryResult<CustomReportUploadResponse>> UploadMsfoAsync(CustomReportUploadRequest request)
		{
			return Client.Put<CustomReportUploadResponse>("msfo", DefaultToken, request);
		}

		public Task<IQueryResult<CustomReportDeleteResponse>> DeleteRsbuAsync(string reportId)
		{
			// reportId becomes the last path segment, so "abc" gives "rsbu/abc"; DeleteMsfoAsync
			// builds "msfo/abc" the same way.
			return Client.Delete<CustomReportDeleteResponse>($"rsbu/{reportId}", DefaultToken);
		}

		public Task<IQueryResult<CustomReportDeleteResponse>> DeleteMsfoAsync(string reportId)
		{
			return Client.Delete<CustomReportDeleteResponse>($"msfo/{reportId}", DefaultToken);
		}

		public Task<IQueryResult<RennoTra.Models.CustomMsfoReportFieldsEx>> GetMsfoCustomReportAsync(CustomReportRequest request)
		{
			// The MSFO and RSBU report reads share CustomReportRequest and differ only in path and
			// result type.
			return Client.Post<RennoTra.Models.CustomMsfoReportFieldsEx>("msfo-report", DefaultToken, request);
		}

		public Task<IQueryResult<RennoTra.Models.CustomRsbuReportFieldsEx>> GetRsbuCustomReportAsync(CustomReportRequest request)
		{
			return Client.Post<RennoTra.Models.CustomRsbuReportFieldsEx>("rsbu-report", DefaultToken, request);
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<CustomReportListFields>>> GetCustomRsbuReportListAsync(CustomReportListRequest request)
		{
			// The lambda is invoked with each page's request and posts it to "rsbu-report-list".
			// The caller's request is only the starting point handed to the fetcher.
			return AllPagesFetcher.FetchAllPages<CustomReportListRequest, CustomReportListFields>(request, async (page) =>
			{
				return await Client.Post<System.Collections.Generic.IEnumerable<CustomReportListFields>>("rsbu-report-list", DefaultToken, page);
			});
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<CustomReportListFields>>> GetCustomMsfoReportListAsync(CustomReportListRequest request)
		{
			// The same paging pattern as the RSBU list above, posting to "msfo-report-list".
			return AllPagesFetcher.FetchAllPages<CustomReportListRequest, CustomReportListFields>(request, async (page) =>
			{
				return await Client.Post<System.Collections.Generic.IEnumerable<CustomReportListFields>>("msfo-report-list", DefaultToken, page);
			});
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<CustomReportStatusFields>>> GetCustomReportStatusAsync(string filter)
		{
			// The caller supplies only a filter, and the request is built here with pageSize fixed
			// at 300 for the fetcher to page through.
			return AllPagesFetcher.FetchAllPages<CustomReportStatusRequest, CustomReportStatusFields>(new CustomReportStatusRequest
			{
				Filter = filter,
				pageSize = 300
			}, async (page) =>
			{
				return await Client.Post<System.Collections.Generic.IEnumerable<CustomReportStatusFields>>("calculation-status", DefaultToken, page);
			});
		}

		public Task<IQueryResult<CustomScoringCalculateResponse>> CalculateCustomScoringAsync(CustomScoringCalculateRequest request)
		{
			// Starting a scoring calculation is a PUT. Reading scores through
			// GetCustomScoringAsync and GetCustomScoringExtAsync is a POST of the same
			// CustomScoringRequest type, differing only in path and row type.
			return Client.Put<CustomScoringCalculateResponse>("scoring-calculate", DefaultToken, request);
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<CustomScoringFields>>> GetCustomScoringAsync(CustomScoringRequest request)
		{
			return Client.Post<System.Collections.Generic.IEnumerable<CustomScoringFields>>("scoring", DefaultToken, request);
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<CustomScoringExtFields>>> GetCustomScoringExtAsync(CustomScoringRequest request)
		{
			return Client.Post<System.Collections.Generic.IEnumerable<CustomScoringExtFields>>("scoring-ext", DefaultToken, request);
		}
	}
}
