/*
 * Lists currencies for a worksheet table through the non-modal field form, without classification
 * columns. GetUpdateOptionsAsync loads the currencies from the country provider, orders them and
 * passes them with the selected fields to the shared common-options builder.
 */
using System.Linq;
using System.Threading.Tasks;
using Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.SearchHandler
{
    internal class CurrenciesDictionary :
        BaseNonmodalCommand<IGenericFieldsFormNonModal, GenericColumnSettings, CurrenciesDictionaryFieldsCmd>
    {
        private readonly ICountryComProvider _provider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public CurrenciesDictionary(
            ICountryComProvider provider,
            IGenericFieldsFormNonModal form,
            IUniversalFieldsProvider fieldsProvider)
        {
            _provider = provider;
            _fieldsProvider = fieldsProvider;
        }

        protected override void SetForm(
            IGenericFieldsFormNonModal form,
            GenericColumnSettings settings,
            Worksheet worksheet)
        {
            form.SetColumns<CurrenciesFieldsEx>();
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(GenericColumnSettings settings)
        {
            // Rows are ordered by status descending, then by not_okv ascending. Only rows equal on
            // both are sorted by full Russian name.
            var currencies = (await _provider.GetCurrenciesAsync())
                .OrderByDescending(v => v.status)
                .ThenBy(v => v.not_okv)
                .ThenBy(v => v.full_name_rus);

            // The selected fields and header type from the settings are matched against the full
            // CurrenciesFieldsEx field list to decide which columns appear and how their headers
            // read.
            var selectedTuple = CommandsExt.GetSelectedTuple(_fieldsProvider.GetFields<CurrenciesFieldsEx>(), settings.SelectedFields, settings.HeaderType);

            return CommandsExt.GetCommonOptions(selectedTuple, currencies, settings);
        }
    }
}
