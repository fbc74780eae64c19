using System;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Commands.DictionariesHandler;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.UnloadingsHandler
{
    /// <summary>
    /// Loads the companies linked to the given instruments, optionally with digital-asset
    /// instrument data, joined with cached company details.
    /// </summary>
    class InstrumentsByCompanies : BaseNonmodalCommand<IOrganizersByIdsSettingsForm, 
                                                       OrganizersByFininstIdsSettings, 
                                                       InstrumentsByCompaniesFieldsCmd>
    {
        readonly IInfoComProvider _infoComProvider;
        readonly DataHubAdapter.IInfoApi _infoApi;
        readonly IDfaProvider _dfaProvider;
        readonly DataHubAdapter.ICompaniesCache _companiesCache;
        readonly IUniversalFieldsProvider _fieldsProvider;

        public InstrumentsByCompanies(IInfoComProvider infoComProvider, IDfaProvider dfaProvider,
                                      DataHubAdapter.IInfoApi infoApi, DataHubAdapter.ICompaniesCache companiesCache,
                                      IUniversalFieldsProvider fieldsProvider)
        {
            _infoComProvider = infoComProvider;
            _dfaProvider = dfaProvider;
            _infoApi = infoApi;
            _companiesCache = companiesCache;
            _fieldsProvider = fieldsProvider;
        }

        protected override OrganizersByFininstIdsSettings GetDefaultSettings(Worksheet worksheet = null)
        {
            var settings = new OrganizersByFininstIdsSettings();
            // b-52329 Сводная аналитика: по инструментам в группе по умолчанию выводить сводные данные по компаниям, связанным с инструментами
            settings.HeaderType = HeaderTypes.FullCode;
            settings.SelectedFields = _fieldsProvider.GetFields<OrganizersByFininstIdFieldsEx>()
                .Where(f => f.IsDefault).Select(f => f.Code).ToArray();
            return settings;
        }

        protected override void SetForm(IOrganizersByIdsSettingsForm form, OrganizersByFininstIdsSettings settings, Worksheet worksheet)
        {
            // These delegates let the form open the role dictionary and the two field pickers
            // without holding the commands itself.
            settings.RolesDictionary = () => RunCommand<OrgRolesQualifier>();
            settings.InstrumentByCompanyFieldsCmd = () => 
                _fieldsProvider.RunFieldsCommand((typeof(CompaniesByInstruments), typeof(InstrumentsByCompaniesFieldsCmd)));
            settings.DfaInstrumentByCompanyFieldsCmd = () => 
                _fieldsProvider.RunFieldsCommand((typeof(CompaniesByInstruments), typeof(DfaInstrumentByCompanyFieldsCmd)));
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(OrganizersByFininstIdsSettings settings)
        {
            var emitents = await _infoComProvider.GetOrganizersByFininstIDAsync(
                settings.Codes.Select(code => code.Id).ToArray(),
                     settings.RoleId?.Value is null ? null : new[] { settings.RoleId.Value },
                     settings.StartDate?.Value, settings.EndDate?.Value, settings.Lang?.Value, settings.IssueDate?.Value);

            // The extra digital-asset call is made only when its field is selected, so other runs
            // skip that request.
            if (settings.SelectedFields.ContainsInvariant(CompaniesByInstrumentsEx.DfaFintoolByCompany_FieldCode))
            {
                var org = await _dfaProvider.GetDfaFintoolByCompanyByOrganizerIdAsync(emitents.Select(cache => cache.OrgInstr.Id).ToArray(),
                                                                                      settings.RoleId?.Value is null ? default(long?) : settings.RoleId.Value);
                var orgByNum = org.ToArray();
                // Results are matched to emitents by position, which relies on the provider
                // returning one entry per requested id in the same order. A shorter result throws
                // an index error here.
                for (var i = 0; i < emitents.Count(); i++)
                {
                    var em = emitents.ElementAt(i);
                    var match = orgByNum[i];
                    em.DfaFintoolByCompanyOrganizersFields = match;
                }
            }

            // Company details for every emitent come in one batch lookup. The indexer below throws
            // if a category id is absent from the returned map.
            var infos = await _companiesCache.FindByIdAsync(emitents.Select(ormByInst => ormByInst.OrgCategory.Id).ToArray());
            var items = emitents.Select(item => item.GetDataRow(infos[item.OrgCategory.Id]));

            return _fieldsProvider.GetFields<CompaniesByInstrumentsEx>().GetSelectedTuple(settings.SelectedFields, 
                                                                                          settings.HeaderType)
                                  .GetCommonOptions(items, settings);
        }
    }
}
