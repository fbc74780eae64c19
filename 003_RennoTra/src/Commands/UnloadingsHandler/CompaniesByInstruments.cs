/*
 * Builds the worksheet table of organizer companies for the chosen instruments. Settings choose
 * between two paths. Digital-asset instruments go to the DFA provider with optional role codes,
 * while ordinary instruments are resolved through the instrument cache and joined by the info
 * provider. Each path projects its rows through its own field set, using the same SelectedFields
 * and HeaderType.
 */
using DataHubAdapter;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using ExcelDna.Integration;
using NetOffice.ExcelApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Commands.DictionariesHandler;

namespace RennoTra.Commands.UnloadingsHandler
{
    internal class CompaniesByInstruments : BaseNonmodalCommand<IOrganizersByIdsSettingsForm, OrganizersByFintoolIdsSettings, CompaniesByInstrumentsFieldsCmd>
    {
        private readonly IInfoComProvider _infoComProvider;
        private readonly IDfaProvider _dfaProvider;
        private readonly IInfoApi _infoApi;
        private readonly IFinToolCache _fintoolCache;

        private readonly IDfaInstrumentsCache _dfaInstrumentsCache;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public CompaniesByInstruments(IInfoComProvider provider, IDfaProvider dfaProvider, IInfoApi infoApi, IFinToolCache fintoolCache, IDfaInstrumentsCache dfaInstrumentsCache, IUniversalFieldsProvider fieldsProvider)
        {
            _infoComProvider = provider;
            _dfaProvider = dfaProvider;
            _infoApi = infoApi;
            _fintoolCache = fintoolCache;
            _dfaInstrumentsCache = dfaInstrumentsCache;
            _fieldsProvider = fieldsProvider;
        }

        protected override OrganizersByFintoolIdsSettings GetDefaultSettings(Worksheet worksheet = null)
        {
            // New settings start with local and market short-name headers and with the fields
            // flagged IsDefault preselected. These defaults come from the ordinary-instrument
            // field set only.
            var settings = new OrganizersByFintoolIdsSettings();
            settings.HeaderType = HeaderTypes.LocalAndMarketShortNames;
            settings.SelectedFields = _fieldsProvider
                .GetFields<OrganizersByFintoolIdEx>()
                .Where(f => f.IsDefault)
                .Select(f => f.Code)
                .ToArray();

            return settings;
        }

        protected override void SetForm(IOrganizersByIdsSettingsForm form, OrganizersByFintoolIdsSettings settings, Worksheet worksheet)
        {
            // These are delegates, so the role dictionary and the two field pickers open only when
            // the form calls them, not while it is being set up.
            settings.RolesDictionary = () => RunCommand<OrgRolesQualifier>();
            // The pair of command type and fields-command type picks which field set the picker
            // shows; the next line does the same for the digital-asset fields.
            settings.CompanyByInstrumentFieldsCmd = () => _fieldsProvider.RunFieldsCommand((typeof(CompaniesByInstruments), typeof(CompaniesByInstrumentsFieldsCmd)));
            settings.DfaCompanyByInstrumentFieldsCmd = () => _fieldsProvider.RunFieldsCommand((typeof(CompaniesByInstruments), typeof(DfaCompanyByInstrumentFieldsCmd)));
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(OrganizersByFintoolIdsSettings settings)
        {
            // Digital-asset organizers come from their own source, with their own fields.
            if (settings.IsDfa)
            {
                // When no roles are chosen, Roles is null, so null is passed as the role codes.
                var dfaOrganizers = await _dfaProvider.GetCompanyByRoleAsync(settings.Codes, settings.Roles?.Codes);
                return _fieldsProvider.GetFields<DfaCompanyByFintoolOrganizersFieldsEx>().GetSelectedTuple(settings.SelectedFields, settings.HeaderType)
                                      .GetCommonOptions(dfaOrganizers, settings);
            }

            // Instruments missing from the cache are ignored. The provider joins the organizer rows
            // with the cached instruments, companies and roles, and filters them by cover type and roles.
            var organizers = await _infoComProvider.GetOrganizersAsync(settings, _fintoolCache.FindItems(settings.Codes), _infoApi.OrganizersByFintoolIdAsync);
            return _fieldsProvider.GetFields<OrganizersByFintoolIdEx>().GetSelectedTuple(settings.SelectedFields, settings.HeaderType)
                                  .GetCommonOptions(organizers, settings);
        }
    }
}
