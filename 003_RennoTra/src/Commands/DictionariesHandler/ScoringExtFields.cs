/*
 * Supplies list-update options for scoring extension fields: each request fetches the rows through
 * the injected emitent API and wraps them with auto-fitted columns.
 */
using System.Windows.Forms;
using DataHubAdapter;
using RennoTra.SystemEx;
using Efir.DataHub.Models.Models.Emitent;

namespace RennoTra.Commands.DictionariesHandler
{
    class ScoringExtFields : IListUpdateCommand
    {
        private readonly IEmitentApi _emitentApi;

        public ScoringExtFields(IEmitentApi emitentApi)
        {
            _emitentApi = emitentApi;
        }

        public async System.Threading.Tasks.Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var data  = await _emitentApi.ScoringExtFieldsAsync<ScoringExtFieldsFields>();
            // Only the Value of the API response becomes the list data.
            return new ListObjectUpdateOptions<ScoringExtFieldsFields>(data.Value)
            {
                AutoFitColumns = true
            };
        }
    }
}
