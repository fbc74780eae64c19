/*
 * Exports instruments linked to a set of companies, taking one of two paths depending on the IsDfa
 * setting. Digital-asset runs read instruments by role from the DFA provider and use their own
 * fields. Other runs load organizer rows through the info provider, the companies cache and the
 * info API, then copy them into the extended row type. They can also add each company's
 * digital-asset instrument names. SetForm attaches role and field-list callbacks to the settings,
 * and GetDefaultSettings picks the initial columns.
 */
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

        /// <summary>
        /// New settings show full-code headers and only the fields flagged as default in the
        /// extended organizer field set.
        /// </summary>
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
            // These callbacks go on the settings object, not the form, and run only when invoked.
            // Each field command is paired with the CompaniesByInstruments type.
            settings.RolesDictionary = () => RunCommand<OrgRolesQualifier>();
            settings.InstrumentByCompanyFieldsCmd = () => 
                _fieldsProvider.RunFieldsCommand((typeof(CompaniesByInstruments), typeof(InstrumentsByCompaniesFieldsCmd)));
            settings.DfaInstrumentByCompanyFieldsCmd = () => 
                _fieldsProvider.RunFieldsCommand((typeof(CompaniesByInstruments), typeof(DfaInstrumentByCompanyFieldsCmd)));
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(OrganizersByFininstIdsSettings settings)
        {
            // Digital-asset instruments come from their own source, with their own fields.
            if (settings.IsDfa)
            {
                var dfaInstruments = await _dfaProvider.GetFintoolByRoleAsync(settings.Codes, settings.Roles?.Codes);
                return _fieldsProvider.GetFields<DfaFintoolByCompanyOrganizersFieldsEx>().GetSelectedTuple(settings.SelectedFields, settings.HeaderType)
                                      .GetCommonOptions(dfaInstruments, settings);
            }

            // The provider joins the organizer rows with the cached companies, instruments and
            // roles, and filters them by cover type and roles.
            var emitents = await _infoComProvider.GetOrganizersAsync(settings, _companiesCache.FindItems(settings.Codes), _infoApi.OrganizersByFininstIdAsync);
            // Each row is copied into CompaniesByInstrumentsEx through the organizer field set.
            // The list is materialized so that ForEach below can fill in the extra column.
            var items = emitents.Select(em => (CompaniesByInstrumentsEx)em.CopyTo<OrganizersByFininstIdFieldsEx>(new CompaniesByInstrumentsEx())).ToList();

            // The extra digital-asset call is made only when its field is selected, so other runs
            // skip that request. Each company gets the names of its digital-asset instruments.
            if (settings.SelectedFields.ContainsInvariant(CompaniesByInstrumentsEx.DfaFintoolByCompany_FieldCode))
            {
                // This call repeats the same codes and roles, and the lookup is keyed by nullable
                // id to match each row's fininstid. A company with instruments X and Y gets "X;
                // Y". A missing key gives an empty sequence rather than an error.
                var org = (await _dfaProvider.GetFintoolByRoleAsync(settings.Codes, settings.Roles?.Codes)).ToLookup(v => (long?)v.Fininstid);
                items.ForEach(em => em.DfaFintoolByCompany = org[em.fininstid].Select(v => v.FintoolShortNameRus).Join("; "));
            }

            // Output columns come from the extended row type, so the added digital-asset column
            // can be selected.
            return _fieldsProvider.GetFields<CompaniesByInstrumentsEx>().GetSelectedTuple(settings.SelectedFields, 
                                                                                          settings.HeaderType)
                                  .GetCommonOptions(items, settings);
        }
    }
}
