/*
 * Loads the latest professional participants for a date and a participant type and shows them with
 * the common table options.
 */
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;

namespace RennoTra.Commands.SearchHandler
{
    internal class ProfParticipants : BaseUniversalFormCommand<ProfParticipantsSettings, ProfParticipantsFieldsCmd>
    {
        private readonly IInfoComProvider _infoComProvider;

        public ProfParticipants(IInfoComProvider infoProvider, IUniversalFieldsProvider fieldsProvider) : base(fieldsProvider) => 
            _infoComProvider = infoProvider;

        /// <summary>
        /// Gives the settings a callback that opens the participant-types dictionary, so the user
        /// can look up a type code.
        /// </summary>
        protected override void InitSettings(ProfParticipantsSettings settings) =>
            settings.ProfParticipantsTypes = () => RunCommand<ProfParticipantTypes>();

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ProfParticipantsSettings settings)
        {
            // Both filters are read from the Value of the settings' address fields when the update
            // runs.
            var fields = await _infoComProvider.GetLastProfParticipantsAsync(settings.DateValueAddress.Value, settings.ParticipantTypeValueAddress.Value);
            return this.GetCommonOptions(fields, settings);
        }
    }
}
