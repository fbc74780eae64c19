/*
 * Builds the list update options for the emission document field dictionary by passing three
 * EmissionDocField property names, with their Russian column labels, to the base class's
 * GetCommonOptions.
 */
using RennoTra.Common;
using RennoTra.EfirFunctions;
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.DictionariesHandler
{
    class EmissionDocsFieldsDictionary : BaseResourceDictionary, IListUpdateCommand, ICommandWithUpdate, IEfirCommand
    {
        public EmissionDocsFieldsDictionary(IResourceFieldsProvider provider) : base(provider)
        {
        }

        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var realnNames = new string[] { "Code", "NameRus", "NameEng" };
            // Labels keep the order of realnNames: Code, NameRus, NameEng.
            var extNamesRus = new string[] { "Код поля", "Русское наименование", "Английское имя" };

            // Nothing is awaited, so the options are wrapped in a completed task.
            return Task.FromResult(GetCommonOptions<EmissionDocField>(extNamesRus, realnNames));
        }
    }
}
