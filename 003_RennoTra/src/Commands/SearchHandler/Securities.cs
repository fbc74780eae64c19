/*
 * Fetches the full securities list and shows it with the columns and header type chosen in the
 * settings. The form lists the securities fields for selection, and the update applies that
 * selection through the common table options.
 */
using BondCalculator.AccruedInterest.Models;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Info;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.SearchHandler
{
    class Securities : BaseNonmodalCommand<IGenericFieldsFormNonModal, SecuritiesSettings, SecuritiesFieldsCmd>
    {
        private readonly IInfoComProvider _infoComProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public Securities(IInfoComProvider infoComProvider, IUniversalFieldsProvider fieldsProvider)
        {
            _infoComProvider = infoComProvider;
            _fieldsProvider = fieldsProvider;
        }

        /// <summary>
        /// The form offers the same field set that the update later reads.
        /// </summary>
        protected override void SetForm(IGenericFieldsFormNonModal form, SecuritiesSettings settings, Worksheet worksheet) => 
            form.SetColumns<SecuritiesFields>();

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(SecuritiesSettings settings)
        {
            var data = await _infoComProvider.GetSecuritiesAsync();
            // Unlike the other commands, here the field list is loaded asynchronously.
            var fields = (await _fieldsProvider.GetFieldsAsync<SecuritiesFields>())
                .GetSelectedTuple(settings.SelectedFields, settings.HeaderType);
            return fields.GetCommonOptions(data, settings);
        }
    }
}
