/*
 * Builds the indicator list field list from resources through
 * BaseResourceDictionary.GetCommonOptions and labels the columns with the two captions below.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.DictionariesHandler
{
    class IndicatorListFieldsDictionary : BaseResourceDictionary, IListUpdateCommand
    {
        public IndicatorListFieldsDictionary(IResourceFieldsProvider provider) : base(provider)
        {
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            // No I/O is awaited, so Task.FromResult returns a completed task.
            return Task.FromResult(GetCommonOptions<IndicatorListFields>(_columnsNames));
        }

        private static readonly string[] _columnsNames =
        {
            "Код поля",
            "Русское имя"
        };
    }
}
