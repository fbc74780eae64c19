/*
 * Shows the LiqRatingField fields from the resource provider, limited to the column names in
 * LiqRatingFieldsFunction.DisplayFields. No remote call is made, so a completed task is returned.
 */
using RennoTra.EfirFunctions;
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.TradingResultsHandler
{
    class LiqRatingFields : IListUpdateCommand
    {
        private readonly IResourceFieldsProvider _provider;
        public LiqRatingFields(IResourceFieldsProvider provider)
        {
            _provider = provider;
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var options = new ListObjectUpdateOptions(_provider.GetFields<LiqRatingField>())
            {
                Fields = LiqRatingFieldsFunction.DisplayFields
            };

            return Task.FromResult(options);
        }
    }
}
