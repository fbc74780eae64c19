/*
 * Reads MOEX reference data (engines, markets, board groups, boards, column descriptions and
 * derivative underlying assets) through IMoexApi. It exposes this data trimmed to supported
 * markets, either as flat board rows or as a four-level tree. EnginesAsync does the filtering that
 * GetBoardsAsync and GetMarketsTreeAsync build on; when it yields null, both of them return null.
 * Underlying assets are served from local storage when present and are otherwise fetched and
 * stored for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.Models.UI;
using Efir.DataHub.Models.Models.Moex;

namespace RennoTra.Providers
{
	public class MoexProvider : IMoexProvider
	{
		private readonly IMoexApi _moexApi;
		private readonly IAddInLogger _logger;
		private readonly ILocalStorage _localStorage;
		private readonly IWorkingDaysProvider _workingDaysProvider;

		public MoexProvider(IMoexApi moexApi, IAddInLogger logger, ILocalStorage localStorage, IWorkingDaysProvider workingDaysProvider)
		{
			_moexApi = moexApi;
			_logger = logger;
			_localStorage = localStorage;
			_workingDaysProvider = workingDaysProvider;
		}

		/// <summary>
		/// Последний торговый день: сегодня, если это рабочий день, иначе предыдущий рабочий день
		/// </summary>
		public Task<DateTime> GetLastTradingDayAsync()
			=> _workingDaysProvider.GetPreviousOrCurrentAsync(DateTime.Today.ToUnspecified());

		/// <summary>
		/// Keeps only engines with at least one supported market, then replaces each kept engine's
		/// Markets with only its supported ones. This means the Engine objects returned by the API
		/// are modified in place. A null result from the API gives null rather than an empty
		/// sequence.
		/// </summary>
		public async Task<IEnumerable<Engine>> EnginesAsync()
		{
			var res = await _moexApi.BoardsAsync().ValueOrNull(_logger);
			return res?.Engines
				.Where(e => e.Markets.Any(m => IsSupported(m, e)))
				.ForEach(e =>
				{
					e.Markets = e.Markets.Where(m => IsSupported(m, e)).ToList(); // Убираем из этой модели ненужные рынки
				});
		}

		public async Task<IEnumerable<MoexBoard>> GetBoardsAsync()
		{
			var res = await EnginesAsync();
			// Each board becomes one row carrying its board group, market and engine names and
			// titles. The rows are then checked again against SupportedMoexMarkets at board level.
			return res?.SelectMany(e =>
					e.Markets.SelectMany(m =>
						m.BoardGroups.SelectMany(bg =>
							bg.Boards.Select(b => new MoexBoard
							{
								BOARDID = b.BoardId,
								BOARD_GROUP = bg.Name,
								BOARD_GROUP_TITLE = bg.Title,
								BOARD_TITLE = b.Title,
								ENGINE_NAME = e.Name,
								ENGINE_TITLE = e.Title,
								MARKET_NAME = m.Name,
								MARKET_TITLE = m.Title
							}))))
				.Where(v => SupportedMoexMarkets.IsSupported(v));

		}

		public async Task<IEnumerable<MoexBoardTreeRecord>> GetMarketsTreeAsync()
		{
			var res = await EnginesAsync();
			// Emits nodes depth-first: each engine, then each of its markets, each group under
			// that market and the boards under each group. Levels run from 1 (engine) to 4
			// (board). A node's key joins its own Id with its ancestors' Ids, and its parent key
			// is the parent node's key. For engine 5, market 7, group 9 and board 11, the keys are
			// "5_", "7_5", "9_7_5" and "11_9_7_5", and the board's parent key is "9_7_5".
			return res?
				.SelectMany(e => new[] {new MoexBoardTreeRecord(1, e.Name, e.Title, $"{e.Id}_", null)}
					.Concat(e.Markets.SelectMany(m => new[] {new MoexBoardTreeRecord(2, m.Name, m.Title, $"{m.Id}_{e.Id}", $"{e.Id}_")}
						.Concat(m.BoardGroups.SelectMany(bg => new[] {new MoexBoardTreeRecord(3, bg.Name, bg.Title, $"{bg.Id}_{m.Id}_{e.Id}", $"{m.Id}_{e.Id}")}
							.Concat(bg.Boards.Select(b => new MoexBoardTreeRecord(4, b.BoardId, b.Title, $"{b.Id}_{bg.Id}_{m.Id}_{e.Id}", $"{bg.Id}_{m.Id}_{e.Id}"))))))))
				.ToList();
		}

		public Task<IEnumerable<HistoryColumnsFields>> GetHistoryColumnsAsync()
			=> _moexApi.HistoryColumnsAsync().ValueOrNull(_logger);
		
		public Task<IEnumerable<SecColumnsFields>> GetSecColumnsAsync()
			=> _moexApi.SecColumnsAsync().ValueOrNull(_logger);

		/// <summary>
		/// Besides the SupportedMoexMarkets check, a market needs at least one board group that
		/// actually contains boards, so empty branches never reach the tree or the board list.
		/// </summary>
		private static bool IsSupported(Market m, Engine e)
			=> SupportedMoexMarkets.IsSupported(m, e) && m.BoardGroups.Any(bg => bg.Boards.Any());
		

		public bool HasDerivativeUnderlyingAssets()
			=> _localStorage.DerivativesUderlyingAssetsRepo.HasData();

		/// <summary>
		/// Unlike the other calls, a failed API request here goes through ValueOrThrow rather than
		/// ValueOrNull. The fetched data is handed to the repository for background saving and
		/// returned without waiting for the save.
		/// </summary>
		public async Task<IEnumerable<DerivativesUderlyingAssetFields>> GetDerivativeUnderlyingAssetsAsync()
		{
			var repo = _localStorage.DerivativesUderlyingAssetsRepo;
			if (repo.HasData())
				return repo.GetData();
			
			var res = await _moexApi.DerivativeUnderlyingAssetsAsync().ValueOrThrow();
			repo.SaveDataInBackground(res);
			return res;
		}
	}
}
