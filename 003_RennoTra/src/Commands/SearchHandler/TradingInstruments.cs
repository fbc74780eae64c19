/*
 * Builds the table-update options for the trading instruments search. The exchange and
 * instrument-type selections stored in the settings are resolved through cached trees and combined
 * into one filter string. When a page is fetched, that filter is sent to the instruments API. The
 * filter is computed once, when the options are built, so every later fetch reuses the same
 * request. Returned rows are mapped to the extended field type, ordered by id and handed to
 * FinishPaging.
 */
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Caches;
using RennoTra.Commands.TradingResultsHandler;
using RennoTra.EfirFunctions;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using NetOffice.ExcelApi;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace RennoTra.Commands.SearchHandler
{
    class TradingInstruments : BaseUniversalFormCommand<TradingInstrumentsSettings, TradingInstrumentsFields>, IPagingCommand
    {
        private readonly IAddInLogger _log;
        private readonly IInfoApi _api;
        private readonly IEfirMapper _mapper;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly ITradingInstrumentsProvider _tradingInstrumentsProvider;
        public TradingInstruments(IAddInLogger log,
            IInfoApi api,
            IEfirMapper mapper,
            IUniversalFieldsProvider fieldsProvider,
            ITradingInstrumentsProvider tradingInstrumentsProvider)
            : base(fieldsProvider)
        {
            _log = log;
            _api = api;
            _mapper = mapper;
            _fieldsProvider = fieldsProvider;
            _tradingInstrumentsProvider = tradingInstrumentsProvider;
        }

        /// <summary>
        /// Used when a sheet has no saved settings; this single Equal condition on the visible
        /// field is turned into a filter clause by CreateAndFilter inside CreateFilter.
        /// </summary>
        protected override TradingInstrumentsSettings GetDefaultSettings(Worksheet worksheet)
            => new TradingInstrumentsSettings
            {
                FilterItems = new[]
                {
                    new FilterItem() {
                        FieldName = "visible",
                        Condition = FilterConditions.Equal,
                        Value = "Видимый"
                    }
                }
            };

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(TradingInstrumentsSettings settings)
        {
            // Item1 of FindItems holds the tree nodes matched by the stored exchange selection;
            // their distinct ids become the EXCH IN list.
            var foundExch = SimpleCacheFactory.CreateExchangeTreeCache(await _tradingInstrumentsProvider.GetExchangeTreeAsync())
                .FindItems(settings.ExchangesValueAddress.Value)
                .Item1;
            var foundTypes = SimpleCacheFactory.CreateTypeTreeCache(await _tradingInstrumentsProvider.GetTypeTreeAsync())
                .FindItems(settings.ExchangeTypesValueAddress.Value)
                .Item1;

            // CreateFilter runs here, so foundExch and foundTypes must already be set; this
            // request object is captured by PageFetcher and reused unchanged on every fetch.
            var request = new TradingInstrumentsRequest
            {
                filter = CreateFilter()
            };

            CommandsExt.SelectedTuple columns = CommandsExt.GetSelectedTuple(_fieldsProvider.GetFields<InstrumentsColumns>(), settings.SelectedFields, settings.HeaderType);
            var options = CommandsExt.GetCommonOptions<InstrumentsColumns>(columns, settings);
            options.AutoFitColumns = true;
            options.PageFetcher = async (binding, opts, form) =>
            {
                var response = await _api.InstrumentsAsync(request);

                // On a failed response FinishPaging is skipped, and the method name is passed to
                // Unsuccessful together with the logger.
                if (response.Unsuccessful(_log, nameof(GetUpdateOptionsAsync)))
                {
                    return;
                }

                var data = response.Value
                    .MapTo<TradingInstrumentsFieldsEx>(_mapper)
                    .OrderBy(v => v.id);

                FinishPaging(binding, opts, data);
            };

            return options;

            string CreateFilter()
            {
                string exchFilter = foundExch.Values.Select(v => v.GetId().ToString()).Distinct().CreateInFilter("EXCH");

                // Each type with a mask becomes a regex test on CFI_IFX, with underscores turned
                // into dots; for example, a mask of ES_ yields REGEXP_LIKE(CFI_IFX, 'ES.').
                string maskFilter = foundTypes.Values.Cast<TypeTreeFieldsEx>()
                    .Where(v => v.iss_mask.Is())
                    .Select(v => $"REGEXP_LIKE(CFI_IFX, '{v.iss_mask.Replace('_', '.')}')")
                    .Join(" or ");

                if (maskFilter.Is())
                {
                    // When type masks are present, instruments with no CFI_IFX value still pass.
                    maskFilter = $"({maskFilter} or CFI_IFX is null)";
                }

                // A non-null settings.Filter replaces both the exchange and mask filters; the
                // clause built from FilterItems is still prepended below.
                string filter = settings.Filter ?? new[] { exchFilter, maskFilter }.Join(" and ");

                string rateFilter = settings.FilterItems.CreateAndFilter<InstrumentsFields>();
                filter = new[] { rateFilter, filter }.Join(" and ");

                return filter;
            }
        }
    }
}
