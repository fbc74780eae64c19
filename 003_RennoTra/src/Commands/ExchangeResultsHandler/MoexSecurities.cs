/*
 * Fills a paged spreadsheet table with exchange securities, optionally narrowed to trading boards.
 * GetUpdateOptionsAsync first asks the securities cache for rows matching the filter items and
 * resolves board ids through GetBoardIdsAsync. A cache hit is filtered by board in memory and
 * returned as ready data. A miss builds a server-side filter joining a BOARDID IN clause with the
 * field filter, sets a PageFetcher that sends it, and starts a cache refresh just before
 * returning.
 */
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Commands.TradingResultsHandler;
using RennoTra.Commands.SearchHandler;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.UI;
using RennoTra.Providers;
using RennoTra.SystemEx;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Caches;
using NetOffice.ExcelApi;
using System;

namespace RennoTra.Commands.ExchangeResultsHandler
{
    class MoexSecurities : BaseNonmodalCommand<IGenericFieldsFormNonModal, MoexSecuritiesSettings, SecColumnsFieldsCmd>,
        ICommandWithForm,
        IPagingCommand
    {
        private readonly IMoexApi _moexApi;
        private readonly IAddInLogger _log;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly IMoexSecuritiesCache _moexSecuritiesCache;
        private readonly IMoexProvider _moexProvider;

        public MoexSecurities(IMoexApi moexApi, IAddInLogger log, IUniversalFieldsProvider fieldsProvider, IMoexSecuritiesCache moexSecuritiesCache,
            IMoexProvider moexProvider)
        {
            _moexApi = moexApi;
            _log = log;
            _fieldsProvider = fieldsProvider;
            _moexSecuritiesCache = moexSecuritiesCache;
            _moexProvider = moexProvider;
        }

        protected override void SetForm(IGenericFieldsFormNonModal form, MoexSecuritiesSettings settings, Worksheet worksheet)
        {
            form.SetColumns<SecuritiesFields>();
            // The exchange dictionary callback runs the ExchangeTree command each time the form
            // invokes it.
            form.ExchangesDictionary = () => RunCommand<ExchangeTree>();
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MoexSecuritiesSettings settings)
        {
            var options = CommandsExt.GetCommonOptions<SecuritiesFields>(
                _fieldsProvider.GetFields<SecuritiesFields>()
                    .GetSelectedTuple(settings.SelectedFields, settings.HeaderType), settings);

            // Board ids are resolved on both paths, so invalid board settings throw even when the
            // cache can answer.
            var fromCache = _moexSecuritiesCache.TryGetByFilter(settings.FilterItems, out var data);

            var boards = await GetBoardIdsAsync(settings);
            var boardIds = boards?.ToHashSetInvariant();

            if (fromCache)
            {
                // A null or empty board set means no board filter, so every cached row passes.
                if (boardIds.HasAny())
                {
                    data = data.Where(v => boardIds!.Contains(v.boardid));
                }

                // Materialising here runs the board filter once; this path sets Data and never
                // sets a PageFetcher or starts a cache update.
                options.Data = data.ToArray();
                return options;
            }

            // Указанные режимы торгов.
            // Если не укзан хотя бы один, то игнорировать наполнение режимов торгов при фильтрации.
            var boardFilter = FilterExtensions
                .CreateInFilter(boardIds, "BOARDID", true);

            // Null filter parts are dropped and the rest are joined with " and "; if the board
            // part is null, the request carries only the field filter.
            var filter = new[]
            {
                boardFilter,
                settings.FilterItems.CreateAndFilter<SecuritiesFields>(false)
            }.NoNulls().Join(" and ");
            var request = new MoexSecuritiesCacheRequest()
            {
                filter = filter
            };


            void FetchPage(ListObjectBinding binding, ListObjectUpdateOptions opts, IPagingListForm form)
            {
                var response = _moexApi.GetSecurities(request);
                if (!response.Unsuccessful(_log, nameof(GetUpdateOptionsAsync)))
                {
                    // Rows are ordered by id_iss before FinishPaging, and a failed response writes
                    // nothing.
                    FinishPaging(binding, opts, response.Value.OrderBy(v => v.id_iss));
                }
            }

            options.PageFetcher = FetchPage;

            // The cache refresh starts only on a cache miss, after the fetcher is in place.
            _moexSecuritiesCache.StartUpdate();
            return options;
        }

        /// <summary>
        /// Получить набор идентификаторов торговых режимов, по которым нужны инструменты.
        /// </summary>
        private async Task<string[]> GetBoardIdsAsync(MoexSecuritiesSettings settings)
        {
            // Only an explicitly empty code list returns null; a null Boards or null Codes fails
            // this test and goes on to load the tree.
            if (settings.Boards?.Codes?.HasNothing() == true)
            {
                // Ни один режим не указан.
                return null;
            }

            var boardsTree = await _moexProvider.GetMarketsTreeAsync();
            var boardsCache = SimpleCacheFactory.CreateMoexBoardsCache(boardsTree);
            // A validation failure is raised as a plain Exception carrying the validator's
            // message.
            if (!SettingsValidator.TryValidateBoardsSettings(settings, boardsCache, out var error))
            {
                throw new Exception(error);
            }
            // Matches may include records above board level; only board-level ones contribute ids,
            // so the result can be empty.
            var findedBoards = boardsCache.FindItems(settings.Boards?.Codes).Item1.Values.Cast<MoexBoardTreeRecord>();

            // Выделить коды режимов торгов.
            return findedBoards.Where(v => v.IsBoardLevel()).Select(v => v.BoardId).ToArray();
        }
    }
}
