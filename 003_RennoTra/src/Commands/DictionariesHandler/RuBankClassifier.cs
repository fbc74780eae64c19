/*
 * Builds the bank instruments classifier list from resources through
 * BaseResourceDictionary.GetCommonOptions and labels the two columns with the captions below.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.DictionariesHandler
{
    class RuBankClassifier : BaseResourceDictionary, IListUpdateCommand
    {
        public RuBankClassifier(IResourceFieldsProvider provider) : base(provider)
        {
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            // Nothing is awaited, so Task.FromResult returns a completed task.
            return Task.FromResult(GetCommonOptions<RuBankInstrumentsClassifier>(_columnsNames));
        }

        private static readonly string[] _columnsNames =
        {
            "Код",
            "Описание типа ценных бумаг"
        };
    }
}
