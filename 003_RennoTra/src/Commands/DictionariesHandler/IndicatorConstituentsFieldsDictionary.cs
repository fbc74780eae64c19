/*
 * Builds the indicator constituents field list from resources through
 * BaseResourceDictionary.GetCommonOptions and labels the columns with the two captions below.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.DictionariesHandler
{
    class IndicatorConstituentsFieldsDictionary : BaseResourceDictionary, IListUpdateCommand
    {
        public IndicatorConstituentsFieldsDictionary(IResourceFieldsProvider provider) : base(provider)
        {
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            // Nothing is awaited, so the result is wrapped in an already completed task.
            return Task.FromResult(GetCommonOptions<IndicatorConstituentsFields>(_columnsNames));
        }
        
        private static readonly string[] _columnsNames =
        {
            "Код поля",
            "Русское имя"
        };
    }
}
