/*
 * Loads reference data on instruments, filtered by status, category and classificator codes, into
 * a worksheet table. SetForm first requires a subscription to the global instruments reference. It
 * then sets up the form with the reduced instrument columns, Russian codes and the dictionary
 * commands for categories and classificators. GetDefaultSettings supplies the starting status
 * filter. GetUpdateOptionsAsync hands the settings to the shared classified-update routine and
 * returns only its options.
 */
using System.Collections.Generic;
using DataHubAdapter;
using RennoTra.Commands.DictionariesHandler;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;
using System;
using System.Threading.Tasks;

namespace RennoTra.Commands.SearchHandler
{
    class ReferenceParams : BaseNonmodalCommand<IGenericFieldsFormNonModal, ReferenceParamsSettings, LoadMainReferenceFields>, IPagingCommand
    {
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly ISubscriptionProvider _subscriptionProvider;
        private readonly IFinToolCache _fintoolCache;
        private readonly IInfoApi _infoApi;
        private readonly IBridaZoApi _bridaZoApi;

        public ReferenceParams(IUniversalFieldsProvider fieldsProvider, ISubscriptionProvider subscriptionProvider, IFinToolCache fintoolCache,
            IInfoApi infoApi, IBridaZoApi bridaZoApi)
        {
            _fieldsProvider = fieldsProvider;
            _subscriptionProvider = subscriptionProvider;
            _fintoolCache = fintoolCache;
            _infoApi = infoApi;
            _bridaZoApi = bridaZoApi;
        }

        /// <summary>
        /// Throws before the form is set up when the subscription check is false, so the user never
        /// gets a form without access.
        /// </summary>
        protected override void SetForm(IGenericFieldsFormNonModal form, ReferenceParamsSettings settings, Worksheet worksheet)
        {
            // The async privilege check is waited on synchronously. An exception from it arrives
            // wrapped in an AggregateException.
            if (!Task.Run(async () => await _subscriptionProvider.HasPrivilegeToViewReferenceDataAsync()).Result)
                throw new Exception($"Отсутствует подписка на справочник глобальных инструментов. Обратитесь в службу поддержки.");
            form.SetColumns<FintoolFieldsReduced>();
            form.CodesUsage = ClassificationType.RuCode;
            // The category and classificator buttons run the code dictionary commands so the user
            // can pick codes for the filter.
            form.CategoriesDictionary = () => RunCommand<InstrCategoriesCodes>();
            form.ClassificatorsDictionary = () => RunCommand<InstrClassificatorCodes>();
        }

        /// <summary>
        /// By default, only instruments in one of the listed statuses are shown (InList), so redeemed,
        /// cancelled and terminated ones are left out. An empty result can come from this filter, not
        /// only from missing data.
        /// </summary>
        protected override ReferenceParamsSettings GetDefaultSettings(Worksheet worksheet) =>
            new ReferenceParamsSettings
            {
                FilterItems = new[]
                {
                    new FilterItem
                    {
                        // The field name and condition must match what the instrument data and
                        // filter engine expect, or the default filter selects nothing.
                        FieldName = "status", Condition = FilterConditions.InList,
                        Values = new[]
                        {
                            "В обращении",
                            "Размещается",
                            "Размещен",
                            "Готовится",
                            "Приостановлен",
                            "Не определено",
                            "Дефолт"
                        }
                    }
                }
            };

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(ReferenceParamsSettings settings)
        {
            // The selected fields are returned as well but are not needed here.
            var (selectedFields, options) = await GetUpdateOptionsWithFieldsAsync(settings);

            return options;
        }

        /// <summary>
        /// Instruments matching the filter from the instruments cache, or page by page from the
        /// service while the cache is not ready, with the chosen categories and classificators as
        /// extra columns.
        /// </summary>
        private Task<(IEnumerable<BaseColumns> fields, ListObjectUpdateOptions opts)> GetUpdateOptionsWithFieldsAsync(ReferenceParamsSettings settings)
        {
            // The settings carry the filters. The arguments supply the classification lookup, the
            // instruments cache, the full reduced field list and the paged service query.
            // FinishPaging, which belongs to the paging contract this class implements, is passed
            // in as a callback for the routine.
            return settings.GetClassifiedUpdateOptionsAsync<FintoolFieldsReduced, SelectFintoolCacheFieldsEx, ReferenceParamsSettings, FintoolsCacheRequest>(
                new FintoolsCacheRequest(), ClassificationType.RuCode, _infoApi.FintoolClassificationAsync, _fintoolCache,
                _fieldsProvider.GetFields<FintoolFieldsReduced>(), _bridaZoApi.SelectFintoolCacheAsync, FinishPaging);
        }
    }
}
