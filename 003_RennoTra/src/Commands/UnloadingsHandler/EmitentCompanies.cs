/*
 * Lists companies from IEmitentComProvider in a table configured through a non-modal generic
 * fields form. SetForm fills the form's column choices from CompaniesFields. GetUpdateOptionsAsync
 * loads the companies from the provider and keeps the selected columns with the chosen header
 * type. It then auto-fits those columns.
 */
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Emitent;
using NetOffice.ExcelApi;
using System.Threading.Tasks;
using Worksheet = NetOffice.ExcelApi.Worksheet;

namespace RennoTra.Commands.UnloadingsHandler
{
    class EmitentCompanies : BaseNonmodalCommand<IGenericFieldsFormNonModal, GenericColumnSettings, EmitentCompaniesFieldsCmd>
    {
        private readonly IEmitentComProvider _emitentProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        public EmitentCompanies(IEmitentComProvider emitentProvider,
            IUniversalFieldsProvider fieldsProvider)
        {
            _emitentProvider = emitentProvider;
            _fieldsProvider = fieldsProvider;
        }

        protected override void SetForm(IGenericFieldsFormNonModal form,
            GenericColumnSettings settings,
            Worksheet worksheet)
        {
            form.SetColumns<CompaniesFields>();
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(GenericColumnSettings settings)
        {
            // Called with null as its only argument; the result becomes the table data as
            // returned, with no sorting here.
            var response = await _emitentProvider.GetCompaniesAsync(null);

            CommandsExt.SelectedTuple columns = CommandsExt.GetSelectedTuple(
                _fieldsProvider.GetFields<CompaniesFields>(),
                settings.SelectedFields,
                settings.HeaderType);

            var options = CommandsExt.GetCommonOptions(columns, response, settings);
            options.AutoFitColumns = true;
            // Applied in the final step: every data row is set to height 14 regardless of its
            // content.
            options.FinalAction = (ListObject listObject) =>
            {
                listObject.DataBodyRange.RowHeight = 14;
            };

            return options;
        }
    }
}
