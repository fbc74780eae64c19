/*
 * Loads fintool conversion data for the codes in the settings and turns it into table update
 * options. Those options use the FintoolConvertationFieldsEx fields, limited to the selected
 * fields and header type. SetForm gives the selection form the same column set and a fintool cache
 * to resolve codes.
 */
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using System.Threading.Tasks;

namespace RennoTra.Commands.EventsHandler
{
    internal class FintoolConvertation
        : BaseNonmodalCommand<ISelectObjectsForm, FintoolConvertationSettings, FintoolConvertationFieldsCmd>
    {
        private readonly IInfoComProvider _provider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public FintoolConvertation(IInfoComProvider provider, IUniversalFieldsProvider fieldsProvider)
        {
            _provider = provider;
            _fieldsProvider = fieldsProvider;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(FintoolConvertationSettings settings)
        {
            var data = await _provider.GetFintoolConvertationAsync(settings.Codes);

            // Only the fields in settings.SelectedFields are shown, with headers in the chosen
            // header type.
            return _fieldsProvider.GetFields<FintoolConvertationFieldsEx>()
                                  .GetSelectedTuple(settings.SelectedFields, settings.HeaderType)
                                  .GetCommonOptions(data, settings);
        }

        protected override void SetForm(ISelectObjectsForm form, FintoolConvertationSettings settings, Worksheet worksheet)
        {
            // The form's columns come from the same field type as the output table, so both show
            // the same fields.
            form.SetColumns<FintoolConvertationFieldsEx>();
            form.ResolveCache<IFinToolCache>();
        }
    }
}
