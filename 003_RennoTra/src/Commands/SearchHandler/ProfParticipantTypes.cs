/*
 * Lists the types of professional participants from resources as a two-column table.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RennoTra.Commands.SearchHandler
{
    /// <summary>
    /// Типы профучастников
    /// </summary>
    [Description("Типы профучастников")]
    internal class ProfParticipantTypes : BaseResourceDictionary, IListUpdateCommand
    {
        public ProfParticipantTypes(IResourceFieldsProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Headers are fixed and built synchronously, so no settings or service call are involved.
        /// </summary>
        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync() => 
            Task.FromResult(this.GetCommonOptions<ProfParticipantType>(new[]{ "ID", "Наименование" }));
    }
}
