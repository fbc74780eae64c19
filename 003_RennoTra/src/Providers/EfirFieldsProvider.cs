/*
 * Fetches visible, active fields from the info API and sorts them by name, ignoring case.
 * FieldsCodes puts those names first, then adds property names of HistoryFullFields that the API
 * did not return. Every EfirFields read and every FieldsCodes call sends a new request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;
using RennoTra.Models;

namespace RennoTra.Providers
{
	public class EfirFieldsProvider : IElrolorFieldsProvider
	{
		private readonly IInfoApi _infoApi;

		public EfirFieldsProvider(IInfoApi infoApi)
		{
			_infoApi = infoApi;
		}

		public async Task<IEnumerable<FieldsFieldsEx>> GetFieldsAsync()
		{
			var response = await _infoApi.FieldsAsync(new FieldsRequest
			{
				filter = "VISIBLE=1 and ACTIVITY=1",
				parameters = "ID;NAME;FULL_NAME_RUS;COMMENT_RUS"
			}).ValueOrThrow();

			return response.OrderBy(field => field.name, System.StringComparer.OrdinalIgnoreCase);
		}

		public Task<IEnumerable<FieldsFieldsEx>> EfirFields
		{
			// Each read starts a new GetFieldsAsync call, so results are not cached.
			get { return GetFieldsAsync(); }
		}

		public async Task<IEnumerable<string>> FieldsCodes()
		{
			var efirFields = (await GetFieldsAsync()).Select(f => f.name);
			var archiveFields = typeof(HistoryFullFields).GetPropertyNames();

			// For example, API names [A, B] and archive names [B, C] give [A, B, C]. Except uses
			// the default case-sensitive comparison and also drops duplicate archive names.
			return efirFields.Concat(archiveFields.Except(efirFields));
		}
	}
}
