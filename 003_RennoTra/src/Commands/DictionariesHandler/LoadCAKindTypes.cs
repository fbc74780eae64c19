/*
 * Loads corporate action kinds grouped by category and flattens every group into one ordered list
 * of CAKind rows with four captioned columns.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands.DictionariesHandler
{
    [Description("Виды корпоративных действий")]
    class LoadCAKindTypes : IListUpdateCommand
    {
        private readonly ICorporateActionsProvider _provider;
        public LoadCAKindTypes(ICorporateActionsProvider provider) => _provider = provider;

        private static readonly string[] _fields = 
        {
            nameof(CAKind.Group), nameof(CAKind.Code), nameof(CAKind.NameRus), nameof(CAKind.NameEng)
        };
        private static readonly string[] _captions = { "Group", "Code", "Name Rus", "Name Eng" };
        
        public async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var kinds = await _provider.GetActionKindsAsync();
            // A null provider result gives null options, not an empty list.
            if (kinds == null) return null;
            // Groups and kinds without an Order sort as 1000, so they land after ordered items
            // below 1000; for example, orders 2, null and 5 come out as 2, 5, null. OrderBy is
            // stable, so ties keep the provider's order.
            var data = kinds.OrderBy(v => v.Order ?? 1000)
                .SelectMany(group => group.Kinds.OrderBy(kind => kind.Order ?? 1000));

            return new ListObjectUpdateOptions<CAKind>(data)
            {
                Fields = _fields, 
                Captions = _captions, 
                AutoFitColumns = true
            };
        }
    }
}
