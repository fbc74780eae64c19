/*
 * Fills a worksheet table with the companies and issuers directory through a non-modal
 * field-selection form that also supports paging. SetForm prepares the form with the reduced
 * issuer columns, the company classification type and two delegates that open the company category
 * and classificator dictionaries. When the table is refreshed, GetUpdateOptionsAsync passes the
 * settings to a shared classified-options helper. The helper also receives the companies cache,
 * the classification and cache-select service calls and the paging finisher. Only the options part
 * of the helper's result is returned.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Requests.V2.Info;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.SearchHandler
{
    /// <summary>
    /// Справочник Эмитенты и Организации
    /// </summary>
    internal class Companies
        : BaseNonmodalCommand<
              IGenericFieldsFormNonModal,
              CompaniesSettings,
              CompanyFieldsDictionary>,
          IPagingCommand
    {
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly ICompaniesCache _companiesCache;
        private readonly IInfoApi _infoApi;
        private readonly IBridaZoApi _bridaZoApi;

        public Companies(IUniversalFieldsProvider universalFieldsProvider, ICompaniesCache companiesCache,
            IInfoApi infoApi, IBridaZoApi bridaZoApi)
        {
            _fieldsProvider = universalFieldsProvider;
            _companiesCache = companiesCache;
            _infoApi = infoApi;
            _bridaZoApi = bridaZoApi;
        }

        protected override void SetForm(
            IGenericFieldsFormNonModal form,
            CompaniesSettings settings,
            Worksheet worksheet)
        {
            // The reduced issuer model sets the columns offered in the form and is also the field
            // list used when the options are built, so the two stay in step.
            form.SetColumns<EmitentsFieldsReduced>();
            form.CodesUsage = ClassificationType.Company;
            // These are method groups, not calls, so the category and classificator dictionary
            // commands run only when the form invokes the delegates, not while SetForm runs.
            form.CategoriesDictionary = RunCommand<DictionariesHandler.CompCategoriesCodes>;
            form.ClassificatorsDictionary = RunCommand<DictionariesHandler.CompClassificatorCodes>;
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(CompaniesSettings settings)
        {
            // Only the options half of the tuple goes back to the caller.
            var (selectedFields, options) = await GetUpdateOptionsWithFieldsAsync(settings);

            return options;
        }

        /// <summary>
        /// Companies matching the filter from the companies cache, or page by page from the
        /// service while the cache is not ready, with the chosen categories and classificators as
        /// extra columns.
        /// </summary>
        private Task<(IEnumerable<BaseColumns> fields, ListObjectUpdateOptions opts)> GetUpdateOptionsWithFieldsAsync(CompaniesSettings settings)
        {
            // The type arguments pair the reduced column model with EmitentsCacheFieldsEx, the
            // settings type and the cache request type. A new empty request is passed on each
            // refresh, and the base FinishPaging is handed over as the helper's last callback.
            return settings.GetClassifiedUpdateOptionsAsync<EmitentsFieldsReduced, EmitentsCacheFieldsEx, CompaniesSettings, EmitentsCacheRequest>(
                new EmitentsCacheRequest(), ClassificationType.Company, _infoApi.EmitentClassificationAsync, _companiesCache,
                _fieldsProvider.GetFields<EmitentsFieldsReduced>(), _bridaZoApi.SelectCompaniesCacheAsync, FinishPaging);
        }
    }
}
