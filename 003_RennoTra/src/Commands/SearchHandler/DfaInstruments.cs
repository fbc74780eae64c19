/*
 * Searches digital financial asset instruments through a paged non-modal field form. It follows
 * the same classified-options path as the companies directory. SetForm sets the common-data
 * columns and the asset-instrument classification type, and wires the asset category directory and
 * the instrument classificator directory as form delegates. On refresh, the settings go to the
 * shared classified-options helper together with the instrument cache, the classification and
 * paged common-data service calls and the base FinishPaging callback. Only the options part of the
 * helper's result is returned.
 */
using System.Collections.Generic;
using DataHubAdapter;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using System.Threading.Tasks;

namespace RennoTra.Commands.SearchHandler
{
    /// <summary>
    /// Поиск инструментов ЦФА
    /// </summary>
    internal class DfaInstruments :
        BaseNonmodalCommand<IGenericFieldsFormNonModal, DfaInstrumentsSettings, DfaInstrumentsFieldsCmd>,
        IPagingCommand
    {
        private readonly IDfaApi _dfaApi;
        private readonly IDfaProvider _dfaProvider;
        private readonly IDfaInstrumentsCache _dfaInstrumentsCache;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        /// <summary>
        /// The field provider is passed to the base constructor and also kept locally for the
        /// GetFields call that builds the options.
        /// </summary>
        public DfaInstruments(IDfaApi dfaApi, IDfaProvider dfaProvider, IDfaInstrumentsCache dfaInstrumentsCache, IUniversalFieldsProvider fieldsProvider)
            : base(fieldsProvider)
        {
            _dfaApi = dfaApi;
            _dfaProvider = dfaProvider;
            _dfaInstrumentsCache = dfaInstrumentsCache;
            _fieldsProvider = fieldsProvider;
        }

        protected override void SetForm(
            IGenericFieldsFormNonModal form,
            DfaInstrumentsSettings settings,
            Worksheet worksheet)
        {
            form.SetColumns<DfaCommonDataFields>();
            form.CodesUsage = ClassificationType.DfaInstruments;
            // The category delegate opens DfaCategories from this namespace, while classificators
            // come from the instrument classificator dictionary rather than the company one.
            form.CategoriesDictionary = RunCommand<DfaCategories>;
            form.ClassificatorsDictionary = RunCommand<DictionariesHandler.InstrClassificatorCodes>;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(DfaInstrumentsSettings settings)
        {
            // The field list in the tuple is dropped, and only the options reach the caller.
            var (selectedFields, options) = await GetUpdateOptionsWithFieldsAsync(settings);

            return options;
        }

        /// <summary>
        /// Digital-asset instruments matching the filter from their cache, or page by page from
        /// the service while the cache is not ready, with the chosen categories and classificators
        /// as extra columns.
        /// </summary>
        private Task<(IEnumerable<BaseColumns> fields, ListObjectUpdateOptions opts)> GetUpdateOptionsWithFieldsAsync(DfaInstrumentsSettings settings)
        {
            // Here the paged source is CommonDataPagingAsync, and DfaCommonDataFields serves both
            // as the form's column model and as the field list passed to the helper.
            return settings.GetClassifiedUpdateOptionsAsync<DfaCommonDataFields, DfaCommonDataFieldsEx, DfaInstrumentsSettings, DfaCommonDataCacheRequest>(
                new DfaCommonDataCacheRequest(), ClassificationType.DfaInstruments, _dfaApi.CommonClassificationAsync, _dfaInstrumentsCache,
                _fieldsProvider.GetFields<DfaCommonDataFields>(), _dfaApi.CommonDataPagingAsync, FinishPaging);
        }
    }
}
