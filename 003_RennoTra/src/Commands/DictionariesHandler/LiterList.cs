/*
 * Fetches the liter list from the dictionary provider and shows one column for each
 * LiterListFields property.
 */
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Providers;

namespace RennoTra.Commands.DictionariesHandler
{
    class LiterList : IListUpdateCommand
    {
        private readonly IDictionaryComProvider _dictionaryComProvider;

        public LiterList(IDictionaryComProvider dictionaryComProvider)
        {
            _dictionaryComProvider = dictionaryComProvider;
        }

        public async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            // Column names come from reflection over LiterListFields in GetProperties order, and
            // the property named counter is left out of the output.
            return new ListObjectUpdateOptions(await _dictionaryComProvider.GetLiterListAsync())
            {
                Fields = typeof(LiterListFields).GetProperties().Select(v => v.Name).Where(v => v != "counter")
            };
        }
    }
}
