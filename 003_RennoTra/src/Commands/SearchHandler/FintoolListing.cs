/*
 * Loads listings of the given instrument codes for a date and shows them in a table with Russian
 * column headers. SetForm only wires the form's field-dictionary button. The column list is not
 * taken from the settings.
 */
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.SearchHandler
{
    class FintoolListing : BaseNonmodalCommand<IFintoolListingSettingsForm, FintoolListingSettings, FintoolListingFieldsCmd>
    {
        private readonly IInfoComProvider _provider;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        
        public FintoolListing(IInfoComProvider provider, IFintoolListingSettingsForm form, IUniversalFieldsProvider fieldsProvider)
        {
            _provider = provider;
            _fieldsProvider = fieldsProvider;
        }

        /// <summary>
        /// The button opens the field dictionary for this command through the fields provider.
        /// </summary>
        protected override void SetForm(IFintoolListingSettingsForm form, FintoolListingSettings settings, Worksheet worksheet) => 
            form.ShowFieldsDictionary = () => _fieldsProvider.RunFieldsCommand((GetType(), typeof(FintoolListingFieldsCmd)));

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(FintoolListingSettings settings)
        {
            // Only the header type is passed, so all columns of the fields provider's selection
            // are used, whatever was chosen on the form.
            var fields = _fieldsProvider.GetFields<FintoolListingFieldsEx>()
                              .GetSelectedTuple(header: HeaderTypes.Russian);
            // Rows are grouped by instrument. Within one instrument the main listing comes first,
            // then higher 90-day volume and trade count. Exchange tree id, board and listing level
            // break the remaining ties in ascending order.
            return new ListObjectUpdateOptions<FintoolListingFieldsEx>(
                    (await _provider.FintoolListingAsync(settings.Codes, settings.Date, settings.WithStat))
                    .OrderBy(v => v.fintoolid)
                    .ThenByDescending(v => v.if_main)
                    .ThenByDescending(v => v.volume_90)
                    .ThenByDescending(v => v.numtrades_90)
                    .ThenBy(v => v.id_exchange_tree)
                    .ThenBy(v => v.boardid)
                    .ThenBy(v => v.listing_level)
                )
            {
                Fields = fields.Codes, Captions = fields.Captions, FieldsWidth = fields.Widths, Formats = fields.Formats
            };
        }
    }
}
