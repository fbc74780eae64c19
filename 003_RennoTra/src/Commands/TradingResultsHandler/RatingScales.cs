/*
 * Fills a table with every rating scale from the rating API, passing the records unwrapped by
 * ValueOrThrow straight to the options with no column selection.
 */
using DataHubAdapter;
using RennoTra.Models;
using System.Threading.Tasks;

namespace RennoTra.Commands.TradingResultsHandler
{
    class RatingScales : IListUpdateCommand
    {
        private readonly IRatingApi _ratingApi;

        public RatingScales(IRatingApi api)
        {
            _ratingApi = api;
        }

        public async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var response = _ratingApi.ListScalesAsync();
            return new ListObjectUpdateOptions(await response.ValueOrThrow());
        }
    }
}
