/*
 * Lists exchange futures, optionally filtered, through a paged update. GetUpdateOptionsAsync first
 * rewrites any currency filters from codes to cached ids. It then builds an AND filter over
 * FuturesFieldsRetyped and the selected-field options, and attaches a page fetcher. The data
 * request runs only when that fetcher is invoked, not when the options are returned. One
 * descriptor type drives the form columns, the filter and the mapped rows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using DocumentationToolbox;
using DocumentationToolbox.Attributes;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Caches;
using RennoTra.Commands.BaseCommands;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    [CommandRole(CommandRole.NonmodalCommand, CommandRole.ConfigurableCommand)]
    [Documentation(NameText = "Фьючерсы Московской Биржи",
        AdditionalText = @"<FilesTable.""Фьючерсы Московской Биржи.xlsx"">
Получает информацию о фьючерсах Московской биржи. 
Существует возможность получения среза информации о фьючерсах Московской биржи на дату в рамках интервала 2020-01-01 - сегодня." + "@@MoexFutures.Form@@",
        ExampleText = @"@@MoexFutures.Table@@
@@FieldsExamples.CommonExample()@@",
        RemarkText = @"Выходная таблица Фьючерсы_Московской_Биржи включает следующие столбцы:
@@MoexFutures.Remarks@@
")]
    internal class MoexFutures : BaseNonmodalCommand<IGenericFieldsFormNonModal, MoexFuturesSettings, MoexFuturesFieldsCmd>, IPagingCommand
    {
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly ICurrenciesCache _currenciesCache;
        private readonly IMoexApi _moexApi;
        private readonly IEfirMapper _mapper;

        public MoexFutures(IUniversalFieldsProvider fieldsProvider, ICurrenciesCache currenciesCache, IMoexApi moexApi, IEfirMapper mapper)
        {
            _fieldsProvider = fieldsProvider;
            _currenciesCache = currenciesCache;
            _moexApi = moexApi;
            _mapper = mapper;
        }

        protected override void SetForm(IGenericFieldsFormNonModal form, MoexFuturesSettings settings, Worksheet worksheet)
        {
            form.SetColumns<FuturesFieldsRetyped>();
        }

        
        /// <summary>
        /// В настройках меняем коды валют на их Id
        /// </summary>
        private void ReplaceFilterCurrenciesCodesToIds(MoexFuturesSettings settings)
        {
            // Only these two fields hold currency codes, and filters on any other field are left
            // untouched.
            var fieldsOfFilter = new [] {"ba_currency","ba_trade_currency"};
            foreach(var fieldName in fieldsOfFilter)
            {
                var filter = settings.FilterItems.FirstOrDefault(i => i.FieldName == fieldName);
                if (filter != null)
                {
                    // The raw filter values are parsed as a string array, so one or several codes
                    // are accepted, and the codes are then resolved to primary ids through the
                    // currency cache.
                    var currenciesCodes = global::Common.BaseParamsParser.ParseType(typeof(string).MakeArrayType(), filter.Values, null).EnumerateArray().Select(i=>i.ToString());
                    var ids = _currenciesCache.GetPrimaryIds(currenciesCodes.ToTypedIds(null));
                    if (ids.Any())
                    {
                        // The filter is changed in place, so after this call the settings hold ids
                        // instead of the codes the user entered.
                        filter.Values = ids.Select(i => i.ToString()).ToArray();
                    }
                    else
                    {
                        // When the cache yields no ids at all, the update stops with an
                        // ArgumentException before any request is built.
                        throw new ArgumentException($"Не указано ни одной корректной валюты в фильтре по полю {filter}");
                    }
                }
            }
        }

        public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MoexFuturesSettings settings)
        {
            // This must run before CreateAndFilter, which reads the rewritten values.
            ReplaceFilterCurrenciesCodesToIds(settings);
            var filterValue = settings.FilterItems.CreateAndFilter<FuturesFieldsRetyped>();
            var request = new FuturesCacheRequest {filter = filterValue};
            var fields = _fieldsProvider.GetFields<FuturesFieldsRetyped>()
                                        .GetSelectedTuple(settings.SelectedFields, settings.HeaderType);
            var result = fields.GetCommonOptions<FuturesFieldsRetyped>(settings);

            // The fetcher captures request. Each run makes one API call, and ValueOrThrow throws
            // on a failed response. The rows are mapped and passed to FinishPaging in a single
            // call, ordered by id_iss.
            result.PageFetcher = async (binding, opts, form) =>
                                 {
                                     var response = await _moexApi.GetFuturesFrom(request.filter);
                                     var data = response.ValueOrThrow()
                                                        .MapTo<FuturesFieldsRetyped>(_mapper);
                                     FinishPaging(binding, opts, data.OrderBy(v => v.id_iss));
                                 };

            return Task.FromResult(result);
        }
    }
}
