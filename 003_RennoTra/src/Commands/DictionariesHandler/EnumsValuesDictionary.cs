/*
 * Shows a modal form to choose a dictionary and a field, then fills the list with that field's
 * enum values from the info provider.
 */
using RennoTra.Forms;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using System.Threading.Tasks;

namespace RennoTra.Commands.DictionariesHandler
{
    class EnumsValuesDictionary : BaseCommandWithSettings<SelectedDictionaryField>, ICommandWithForm
    {
        private readonly IInfoComProvider _provider;
        public EnumsValuesDictionary(IInfoComProvider provider) => _provider = provider;
        public bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            return ShowModalForm<IEnumsDictionaryForm>(binding);
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(SelectedDictionaryField settings)
        {
            // Passes the Dictionary and Field held in the saved settings to the provider as they
            // are, and fits column widths to the content.
            return new ListObjectUpdateOptions(await _provider.GetEnumValuesAsync(settings.Dictionary, settings.Field))
            { AutoFitColumns = true };
        }
    }
}
