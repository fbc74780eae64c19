using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands
{
    /// <summary>
    /// Lists the fields of the professional participants table (ProfParticipantsFields).
    /// </summary>
    internal class ProfParticipantsFieldsCmd : BaseFieldsCommand<Efir.DataHub.Models.Models.Info.ProfParticipantsFields>
    {
        public ProfParticipantsFieldsCmd(IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider)
        {
        }
    }
}
