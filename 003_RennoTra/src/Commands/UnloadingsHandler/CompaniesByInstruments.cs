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
    /// <summary>
    /// Nonmodal command that lists the companies involved in the given instruments, for example
    /// organizers in their roles.
    /// </summary>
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

        /// <summary>
        /// Defaults use local and market short-name headers and the fields marked as default. This
        /// way a first run has columns without the user opening the field picker.
        /// </summary>
        protected override OrganizersByFintoolIdsSettings GetDefaultSettings(Worksheet worksheet = null)
        {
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
            // These are stored as delegates, so the roles dictionary and the field commands only
            // run when the form invokes them.
            settings.RolesDictionary = () => RunCommand<OrgRolesQualifier>();
            settings.CompanyByInstrumentFieldsCmd = () => _fieldsProvider.RunFieldsCommand((typeof(CompaniesByInstruments), typeof(CompaniesByInstrumentsFieldsCmd)));
            settings.DfaCompanyByInstrumentFieldsCmd = () => _fieldsProvider.RunFieldsCommand((typeof(CompaniesByInstruments), typeof(DfaCompanyByInstrumentFieldsCmd)));
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(OrganizersByFintoolIdsSettings settings)
        {
            // RequestTypeId and ResultTypeId must both be set, because .Value throws on null.
            var organizers = await _infoComProvider.GetCompaniesByInstrumentAsync(settings.Codes, settings.RequestTypeId.Value, settings.ResultTypeId.Value);
            // Instruments missing from the cache are ignored. They only lose their instrument
            // details in the joined output.
            var (fintoolDict, _) = _fintoolCache.FindItems(settings.Codes);
            var (selectedFields, _, _) = _fieldsProvider.GetFields<OrganizersByFintoolIdEx>().GetSelectedTuple3(settings.SelectedFields, settings.HeaderType);
            // Organizer rows are linked to the cached instruments through the FintoolId column,
            // which is rendered as text.
            return organizers.GetCommonOptions((IEnumerable<FintoolFieldsReduced>)fintoolDict.Values, (IEnumerable<OrganizersByFintoolIdEx>)organizers, settings, selectedFields, (((string, Func<OrganizersByFintoolIdEx, string>))("FintoolId", v => $"{v.FintoolId}")).ToEnumerable());
        }
    }
}
