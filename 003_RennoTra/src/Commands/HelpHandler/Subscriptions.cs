/*
 * Loads the subscription list from the provider and wraps it as list-object data with a fixed set
 * of columns.
 */
using System.Threading.Tasks;
using RennoTra.Providers;

namespace RennoTra.Commands.HelpHandler
{
    internal class Subscriptions : IListUpdateCommand
    {
        private readonly ISubscriptionProvider _provider;

        public Subscriptions(ISubscriptionProvider provider)
        {
            _provider = provider;
        }

        public async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var data = await _provider.GetSubscriptionListAsync();
            // The columns always come from SubscriptionProvider.SubscriptionListFields, whatever
            // data is returned.
            return new ListObjectUpdateOptions(data)
            {
                Fields = SubscriptionProvider.SubscriptionListFields
            };
        }
    }
}
