/*
 * Exports the constituents of the chosen indicators over a date range. SetForm gives the nonmodal
 * form the indexes cache and the extended constituent column list. GetUpdateOptionsAsync fetches
 * constituents for the codes between the two dates and maps them onto the selected columns and
 * header type.
 */
using System.Threading.Tasks;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;

namespace RennoTra.Commands.UnloadingsHandler
{
    class IndicatorConstituents : BaseNonmodalCommand<IObjectsPeriodFieldsSettingsForm, ConstituentsSettings, ConstituentColumnsFieldsCmd>
    {
        readonly IIndicatorComProvider _provider;
        readonly IUniversalFieldsProvider _fieldsProvider;
        public IndicatorConstituents(IIndicatorComProvider provider,
                                     IUniversalFieldsProvider fieldsProvider)
        {
            _provider = provider;
            _fieldsProvider = fieldsProvider;
        }
        protected override void SetForm(IObjectsPeriodFieldsSettingsForm form, ConstituentsSettings settings,
            NetOffice.ExcelApi.Worksheet worksheet)
        {
            form.ResolveCache<DataHubAdapter.IIndexesCache>();
            form.SetColumns<ConstituentFieldsCommandEx>();
        }
        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ConstituentsSettings settings)
        {
            // Both date addresses must hold values, and the range runs from the start date to the
            // end date set on the form.
            var indicatorStat = await _provider.GetIndexConstituentsAsync(settings.Codes, 
                                                                          settings.DateFromValueAddress.Value,
                                                                          settings.DateToValueAddress.Value,
                                                                          true);
            // Output columns come from ConstituentColumns, while the form lists columns through
            // ConstituentFieldsCommandEx.
            return _fieldsProvider
                .GetFields<ConstituentColumns>()
                .GetSelectedTuple(settings.SelectedFields, settings.HeaderType)
                .GetCommonOptions(indicatorStat, settings);
        }
    }
}
