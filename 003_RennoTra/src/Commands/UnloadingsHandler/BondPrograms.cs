/*
 * Builds the worksheet table of bond programs. The whole program list is fetched with no filter
 * from the settings. The settings only decide the columns, through SelectedFields and HeaderType,
 * taken from the ProgramsFields set.
 */
using BondCalculator.AccruedInterest.Models;
using DataHubAdapter;
using RennoTra.Commands.UnloadingsHandler;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using System;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Bond;

namespace RennoTra.Commands.UnloadingsHandler
{
    internal class BondPrograms : BaseNonmodalCommand<IGenericFieldsFormNonModal, BondProgramsSettings, BondProgramsFieldsDictionary>
    {
        private readonly IBondApi _bondApi;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public BondPrograms(IBondApi bondApi, IUniversalFieldsProvider fieldsProvider)
        {
            _bondApi = bondApi;
            _fieldsProvider = fieldsProvider;
        }

        protected override void SetForm(IGenericFieldsFormNonModal form, BondProgramsSettings settings, NetOffice.ExcelApi.Worksheet worksheet)
        {
            // The form offers the ProgramsFields columns, which is the same set used later to
            // build the table.
            form.SetColumns<ProgramsFields>();
        }

        public async override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(BondProgramsSettings settings)
        {
            var data = await _bondApi.ProgramsAsync().ValueOrThrow();
            // The field list is loaded asynchronously here, unlike the synchronous GetFields calls
            // in the other commands.
            return CommandsExt.GetCommonOptions((await _fieldsProvider.GetFieldsAsync<ProgramsFields>()).GetSelectedTuple(settings.SelectedFields, settings.HeaderType), data, settings);
        }
    }

}
