/*
 * Shows the PfiParamsFields resource dictionary with two column captions. No field list is passed,
 * so GetCommonOptions decides which fields they label, and the result is returned as a completed
 * task.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.TradingResultsHandler
{
    class PfiParamsFieldsDictionary : BaseResourceDictionary, IListUpdateCommand
    {
        public PfiParamsFieldsDictionary(IResourceFieldsProvider provider)
            : base(provider)
        {
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            string[] captions = new string[]{ "Код поля", "Русское имя" };
            ListObjectUpdateOptions options = GetCommonOptions<PfiParamsFields>(captions);
            return Task.FromResult(options);
        }
    }
}
