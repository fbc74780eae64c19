/*
 * Lists exchange options contracts in a paged spreadsheet table. Default settings hold two expiry
 * filters built from today's date. GetUpdateOptionsAsync turns the filter items into one AND
 * filter, wraps it in a request, and returns options whose PageFetcher sends that request. Fetched
 * rows are sorted by underlying, last trading date, option type and strike before FinishPaging
 * writes them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using RennoTra.Commands.TradingResultsHandler;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.SystemEx;
using Efir.DataHub.Models.Models.Moex;
using NetOffice.ExcelApi;
using JetBrains.Annotations;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    class MoexOptions : BaseNonmodalCommand<IGenericFieldsFormNonModal, MoexOptionsSettings, MoexOptionFieldsDictionary>, ICommandWithForm,
        IPagingCommand
    {
        private readonly IMoexApi _moexApi;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IAddInLogger _log;

        public MoexOptions(IMoexApi moexApi, IUniversalFieldsProvider fieldsProvider, IAddInLogger log)
        {
            _moexApi = moexApi;
            _fieldsProvider = fieldsProvider;
            _log = log;
        }

        protected override void SetForm(IGenericFieldsFormNonModal form, [NotNull] MoexOptionsSettings settings, Worksheet worksheet)
        {
            // The form offers the OptionsFields columns whatever the saved settings hold.
            form.SetColumns<OptionsFields>();
        }

        protected override MoexOptionsSettings GetDefaultSettings(Worksheet worksheet)
        {
            return new MoexOptionsSettings()
            {
                FilterItems = new[]
                {
                    new FilterItem()
                    {
                        // Both filter values are today's date rendered as dd.MM.yyyy text, fixed
                        // at the moment the defaults are built.
                        FieldName =  nameof(OptionsFields.start_option_exp),
                        Condition = FilterConditions.GreaterOrEqualThen,
                        Values = new[] { DateTime.Today.ToUnspecified().ToString("dd.MM.yyyy")}
                    },
                    new FilterItem()
                    {
                        FieldName = nameof(OptionsFields.end_option_exp),
                        Condition = FilterConditions.LessOrEqualThan,
                        Values = new[] { DateTime.Today.ToUnspecified().ToString("dd.MM.yyyy")}
                    }
                }
            };
        }

        public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MoexOptionsSettings settings)
        {
            // The request object is created once and captured by FetchPage, so every page call
            // sends the same filter.
            var filter = settings.FilterItems.CreateAndFilter<OptionsFields>(false);
            var request = new OptionsCacheRequest()
            {
                filter = filter
            };

            // Assigned as PageFetcher below; it fetches synchronously and does not use its form
            // argument.
            void FetchPage(ListObjectBinding binding, ListObjectUpdateOptions opts, IPagingListForm form)
            {
                var response = _moexApi.GetOptions(request);

                // On an unsuccessful response FinishPaging is not called, so nothing is written
                // for that fetch.
                if (!response.Unsuccessful(_log, nameof(GetUpdateOptionsAsync)))
                {
                    var sorted = response.Value
                        // Инструменты отсортированные по базовому активу, дата истечения, типу опциона (put первый) и цене исполнения.
                        .OrderBy(v => v.underlying_symbol)
                        .ThenBy(v => v.end_trade)
                        .ThenBy(v => OptionTypeOrder(v.option_type))
                        .ThenBy(v => v.strike_price);
                    FinishPaging(binding, opts, sorted);
                }
            }

            // Columns and captions come from the saved field selection and header type through the
            // shared helper.
            var options = CommandsExt.GetCommonOptions<OptionsFields>(
                _fieldsProvider.GetFields<OptionsFields>()
                    .GetSelectedTuple(settings.SelectedFields, settings.HeaderType),
                    settings);
            options.PageFetcher = FetchPage;
            // No request is made here; the returned task is already complete, and fetching waits
            // for PageFetcher.
            return Task.FromResult(options);
        }

        private static int OptionTypeOrder(string opType)
        {
            // Exact, case-sensitive match: only "Call" ranks 1, so "Put", any other spelling and
            // null all rank 0 and sort first.
            return opType == "Call" ? 1 : 0;
        }
    }
}
