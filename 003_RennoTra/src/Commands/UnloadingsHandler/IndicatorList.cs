/*
 * Lists the indicators matching the form's filter items and lays them out with the ListFields
 * columns, limited to the selected fields and header type. The fields provider is held both by the
 * base class and by a field used here.
 */
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Indicator;
using RennoTra.Models;
using RennoTra.Providers;
namespace RennoTra.Commands.UnloadingsHandler
{
    class IndicatorList : BaseUniversalFormCommand<IndicatorListSettings, IndicatorListFieldsCmd>
    {
        readonly IIndicatorComProvider _indicatorComProvider;
        readonly IUniversalFieldsProvider _fieldsProvider;

        public IndicatorList(IIndicatorComProvider provider, IUniversalFieldsProvider fieldsProvider) :
            base(fieldsProvider)
        {
            _indicatorComProvider = provider;
            _fieldsProvider = fieldsProvider;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(IndicatorListSettings settings)
        {
            // The provider applies the filter items, so every returned item goes into the table.
            var items = await _indicatorComProvider.GetIndexesAsync(settings.FilterItems);
            return _fieldsProvider.GetFields<ListFields>()
                .GetSelectedTuple(settings.SelectedFields, settings.HeaderType)
                .GetCommonOptions(items, settings);
        }
    }
}
