/*
 * Edits a MoexHistorySettings object against a worksheet. InitForm must run first: it stores the
 * settings object that the event handlers later write to, binds the worksheet, fetches the engine
 * list and restores saved choices. Engine and market come from the markets control or from
 * worksheet references, and a market change rebuilds the board list and the field catalogue.
 * _selectedBoards holds every board of the market while listBoards shows only those passing the
 * text filter, so check marks are copied between the two. On OK, GetSettings assembles the result
 * and CheckSettings validates it.
 */
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.SystemEx;
using Common;
using RennoTra.UI;
using RennoTra.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace RennoTra.Forms
{
    public partial class MoexHistorySettingsForm : BaseNonmodalForm, IMoexHistorySettingsForm
    {
        private readonly IMoexProvider _moexProvider;
        /// <summary>
        /// Callback handed to TryValidate when OK is pressed, together with GetSettings and
        /// CheckSettings.
        /// </summary>
        public Action<MoexHistorySettings, dynamic> OnSuccess { get; set; }
        /// <summary>
        /// Full field catalogue loaded in InitForm; LoadColumns narrows it to the current engine
        /// and market.
        /// </summary>
        private IEnumerable<MoexHistoryColumn> _columns;
        /// <summary>
        /// Every board of the selected market, including those hidden by the filter; null until a
        /// market is chosen. listBoards holds these same objects, which SetItemChecked relies on.
        /// </summary>
        private List<BoardListItem> _selectedBoards;
        /// <summary>
        /// The settings object passed to InitForm, mutated in place by the session and market
        /// handlers.
        /// </summary>
        private MoexHistorySettings _settings;
        public MoexHistorySettingsForm(
                IEfirContainer requirements,
                DataHubAdapter.IFinToolCache fintoolCache,
                DataHubAdapter.IIndexesCache indexesCache,
                DataHubAdapter.IFuturesCache futuresCache,
                IMoexProvider moexProvider,
                IUniversalFieldsProvider fieldsProvider) : base(requirements)
        {
            InitializeComponent();
            columnsControl1.FieldsProvider = fieldsProvider;
            _moexProvider = moexProvider;

            // A change of address or of range value on any reference control re-reads its
            // selection, so typing a reference and editing the referenced cells both take effect.
            menuItemClearAll.Click += (sender, e) => SelectAllBoards(false);
            menuItemSelectAll.Click += (sender, e) => SelectAllBoards(true);
            refEngine.AddressChanged += (sender, e) => moexMarkets.SetEngine(GetSelectionValue(sender));
            this.refEngine.RangeValueChanged += (sender, e) => moexMarkets.SetEngine(GetSelectionValue(sender));
            refMarket.AddressChanged += (sender, e) => moexMarkets.SetMarket(GetSelectionValue(sender));
            this.refMarket.RangeValueChanged += (sender, e) => moexMarkets.SetMarket(GetSelectionValue(sender));
            refBoards.AddressChanged += (sender, e) => SetBoards();
            this.refBoards.RangeValueChanged += (sender, e) => SetBoards();
            #region ObjectRefEdit

            // Resolves ids through indexes first, then futures, then the fintool cache. Matches
            // are concatenated, only the first match per requested code is kept, and results are
            // ordered by position in the request and numbered from 1. For example, requesting [X,
            // Y] where only Y is an index and X is a future yields Y numbered 2 and X numbered 1.
            objectRefEdit1.ObjectLoader = (typedIds) =>
            {
                var (indexes, indexesNotFound) = indexesCache.FindItems(typedIds);
                var (futures, futuresNotFound) = futuresCache.FindItems(indexesNotFound.Keys);
                var futuresItems = futures.ToFindResult();
                indexesNotFound.Clear();
                var fintoolItems = fintoolCache.ToFindResultDistinct(futuresNotFound.Keys);
                futuresNotFound.Clear();
                var found = indexes.ToFindResult()
                    .Concat(fintoolItems)
                    .Concat(futuresItems)
                    .Concat(futuresCache.ToFindResultDistinct(indexesNotFound.Keys));
                var idsList = typedIds.ToList();
                var result = found.ToLookup(v => v.RequestedCode).Select(v => v.First()).OrderBy(v => idsList.IndexOf(v.RequestedCode));
                return result.ForEach((v, i) => v.Number = i + 1);
            };

            objectRefEdit1.ResolveCache<DataHubAdapter.IFinToolCache>(false);
            #endregion

            btnCheckAll.Click += (s, e) => SelectAllBoards(true);
            btnUncheckAll.Click += (s, e) => SelectAllBoards(false);
            btnInvert.Click += (s, e) => InvertSelection();

            // Session changes write straight into _settings, so they depend on InitForm having set
            // it.
            okCancelHelp1.OnOk += () => TryValidate(GetSettings, CheckSettings, OnSuccess);
            moexSessions.SessionChanged += () => _settings.Session = moexSessions.SelectedSession;
            // A new engine invalidates the market list, so the market named by refMarket is
            // applied again against it.
            moexMarkets.EngineChanged += () =>
            {
                moexMarkets.SetMarket(GetSelectionValue(refMarket));
            };
            // Records the chosen names, rebuilds the board list with every board checked, and
            // drops the selected fields because they belong to the previous market's catalogue.
            // SetBoards then narrows the checks to the boards named by refBoards, if any.
            moexMarkets.MarketChanged += () =>
            {
                _settings.EngineValueAddress.Value = moexMarkets.SelectedEngine.Name;
                _settings.MarketValueAddress.Value = moexMarkets.SelectedMarket.Name;
                listBoards.Items.Clear();
                txtFilter.Text = "";
                _selectedBoards = GetSelectedBoardItems()?.ToList();

                _selectedBoards?.ForEach(board =>
                {
                    listBoards.Items.Add(board, true);
                    board.Checked = true;
                });

                _settings.SelectedFields = null;
                LoadColumns(_settings);
                SetBoards();
            };
            // Before rebuilding the visible list, copies the check marks of currently shown boards
            // back into _selectedBoards, so hidden boards keep their last state. A board stays
            // visible when the filter is empty, when its Russian name contains the filter, or when
            // its id starts with it ignoring case; filter "ab" keeps a board with id "ABCD".
            txtFilter.OnTimer += () =>
            {
                if (_selectedBoards == null) return;

                var visibleIds = listBoards.Items.Cast<BoardListItem>().Select(v => v.BoardId).ToHashSetInvariant();
                // The checked state of visible boards is read from listBoards.
                var checkedIds = listBoards.CheckedItems.Cast<BoardListItem>().Select(v => v.BoardId)
                    .ToHashSetInvariant();

                _selectedBoards.ForEach(v =>
                {
                    v.Hidden = !txtFilter.Text.IsNone() &&
                    !v.NameRus.ContainsInvariant(txtFilter.Text) &&
                    !v.BoardId.StartsWith(txtFilter.Text, StringComparison.InvariantCultureIgnoreCase);
                    // Сбрасываем выбор только для видимых записей
                    if (visibleIds.Contains(v.BoardId))
                        v.Checked = checkedIds.Contains(v.BoardId);
                });
                listBoards.Items.Clear();
                _selectedBoards.Where(v => !v.Hidden).ForEach(board => listBoards.Items.Add(board, board.Checked));
            };
        }

        /// <summary>
        /// Flattens the board groups of the selected market into list items, skipping null groups.
        /// Returns null when no market or no group list is present.
        /// </summary>
        private IEnumerable<BoardListItem> GetSelectedBoardItems()
        {
            if (moexMarkets?.SelectedMarket?.BoardGroups != null)
                return moexMarkets.SelectedMarket.BoardGroups
                    .NoNulls()
                    .SelectMany(boardGroup => boardGroup.Boards.Select(
                        board => new BoardListItem(board.BoardId, board.Title)));
            return null;
        }
        /// <summary>
        /// Settings are stored before anything can raise the handlers that write to them.
        /// </summary>
        public void InitForm(MoexHistorySettings settings, dynamic worksheet)
        {
            _settings = settings;
            CommonFunc.SetWorksheet(new IWorksheet[] { objectRefEdit1, dateFromToRef1, columnsControl1 }, worksheet);
            refEngine.Worksheet = refMarket.Worksheet = refBoards.Worksheet = (NetOffice.ExcelApi.Worksheet)worksheet;
            _columns = columnsControl1.FieldsProvider.GetCastedFields<MoexHistoryColumn>();
            LoadColumns(settings);
            // Runs the async call on the thread pool so its continuation does not need the UI
            // thread that .Result blocks.
            var engines = Task.Run(async () => await _moexProvider.EnginesAsync()).Result;
            // Without an engine list the form is disposed and never shown.
            if (engines == null)
            {
                Dispose();
                return;
            }
            moexMarkets.AllEngines = engines.ToArray();

            ShowForm(worksheet);
            // Snapshots the field list before LoadSettings, because a MarketChanged raised while
            // markets are restored sets SelectedFields to null. Select holds the original array,
            // so ToArray after LoadSettings still copies the saved names.
            var selectedFields = settings.SelectedFields?.Select(a => (string)a.Clone());
            LoadSettings(settings);
            settings.SelectedFields = selectedFields?.ToArray();
            columnsControl1.Settings = settings;
        }
        private void LoadSettings(MoexHistorySettings settings)
        {
            moexSessions.SetSession(settings.Session);
            dateFromToRef1.Settings = settings;
            objectRefEdit1.Settings = settings;
            listBoards.Items.Clear();
            moexMarkets.SetMarkets(settings.EngineValueAddress.Value, settings.MarketValueAddress.Value);
            // With no saved engine or market name, the reference addresses and board list are not
            // restored.
            if (settings.EngineValueAddress.Value.IsNone() ||
                settings.MarketValueAddress.Value.IsNone()) return;

            refBoards.Address = settings.BoardsValueAddress.Address;
            refEngine.Address = settings.EngineValueAddress.Address;
            refMarket.Address = settings.MarketValueAddress.Address;
            // A literal board list is applied only when no range address supplies it.
            if (settings.BoardsValueAddress.Value.HasAny() && settings.BoardsValueAddress.Address.IsNone())
                SetBoards(settings.BoardsValueAddress.Value);
        }
        /// <summary>
        /// Without an argument, reads boards from refBoards. An empty reference checks every board;
        /// otherwise all are unchecked first and only the parsed ids are checked. With boards [A,
        /// C] and list [A, B, C], A and C end up checked and B unchecked. Hidden boards in
        /// _selectedBoards are updated too.
        /// </summary>
        private void SetBoards(string[] boards = null)
        {
            if (boards is null)
            {
                var selected = refBoards.SelectionValueFiltered;
                SelectAllBoards(selected == null);

                if (!selected.TryParse(out boards))
                    return;
            }
            if (boards == null) return;
            var boardsHash = boards.ToHashSetInvariant();
            listBoards.Items.Cast<BoardListItem>().ToList().ForEach((item, index) => listBoards.SetItemChecked(index, boardsHash.Contains(item.BoardId)));
            _selectedBoards?.ForEach(v => v.Checked = boardsHash.Contains(v.BoardId));
        }
        /// <summary>
        /// Affects only the visible rows; hidden boards keep their stored state.
        /// </summary>
        private void SelectAllBoards(bool state)
        {
            for (int i = 0; i < listBoards.Items.Count; i++)
            {
                SetItemChecked(i, state);
            }
        }
        private void InvertSelection()
        {
            // The checked indices are copied first because SetItemChecked changes CheckedIndices
            // inside the loop.
            var checkedSet = listBoards.CheckedIndices.Cast<int>().ToHashSet();
            for (int i = 0; i < listBoards.Items.Count; i++)
            {
                SetItemChecked(i, !checkedSet.Contains(i));
            }
        }
        /// <summary>
        /// Keeps listBoards and _selectedBoards in step; the list row is the same object as an
        /// entry of _selectedBoards.
        /// </summary>
        private void SetItemChecked(int index, bool check)
        {
            listBoards.SetItemChecked(index, check);
            var item = listBoards.Items[index] as BoardListItem;
            _selectedBoards.First(v => v == item).Checked = check;
        }
        /// <summary>
        /// Null when the sender is not a reference control or has no selection.
        /// </summary>
        private string GetSelectionValue(object refControl)
        => (refControl as RefEditControl.RefEditDotNet)?.SelectionValueFiltered?.ToString();

        public MoexHistorySettings GetSettings()
        {
            // Merges the child controls' settings into one object, then adds engine, market and
            // board values and the three reference addresses.
            var settings = CommonFunc.CombineSettings<ICommandSettings>(columnsControl1.Settings, objectRefEdit1.Settings, dateFromToRef1.Settings) as MoexHistorySettings;
            settings.EngineValueAddress.Value = moexMarkets.SelectedEngine?.Name;
            settings.MarketValueAddress.Value = moexMarkets.SelectedMarket?.Name;
            settings.BoardsValueAddress.Value = GetSelectedBoards();
            settings.BoardsValueAddress.Address = refBoards.Address;
            settings.EngineValueAddress.Address = refEngine.Address;
            settings.MarketValueAddress.Address = refMarket.Address;
            return settings;
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, switching to the tab that holds the
        /// faulty input. Index 2 is the period tab and index 0 the source tab, following the order
        /// the pages are added.
        /// </summary>
        public bool CheckSettings(MoexHistorySettings settings)
        {
            if (!SettingsValidator.TryValidateDateFromTo(settings, out string reason))
            {
                tabControl.SelectedIndex = 2;
                ShowWarning(reason);
                return false;
            }
            // Если дата указана и она не указана как дата единичная
            if (settings.DateFromValueAddress.Value is DateTime dateFrom &&
                dateFrom > DateTime.Today.ToUnspecified() &&
                settings.DateToValueAddress.Value is null)
            {
                tabControl.SelectedIndex = 2;
                ShowWarning(@"Дата, указанная в поле ""Дата С"" некорректна. Значение должно быть не позже предыдущего торгового дня.");
                return false;
            }
            if (moexMarkets.SelectedEngine is null)
            {
                tabControl.SelectedIndex = 0;
                moexMarkets.SelectEnginesCombo();
                ShowWarning("Выберите торговую систему и рынок");
                return false;
            }
            if (moexMarkets.SelectedMarket is null)
            {
                tabControl.SelectedIndex = 0;
                moexMarkets.SelectMarketsCombo();
                ShowWarning("Выберите рынок");
                return false;
            }
            if (!SettingsValidator.TryValidateSelectedFields(settings, out reason))
            {
                tabControl.SelectedTab = tabPageFields;
                columnsControl1.Select();
                ShowWarning(reason);
                return false;
            }
            return true;
        }
        private void LoadColumns(MoexHistorySettings settings)
        {
            columnsControl1.SetFields(_columns.GetEngineMarketFields(settings.EngineValueAddress.Value, settings.MarketValueAddress.Value));
        }
        /// <summary>
        /// Combines visible checked boards with hidden boards still marked checked. Returns null
        /// when all boards or none are checked, so neither case produces a board list: with 5
        /// boards, 5 or 0 checks give null and 2 checks give those two ids.
        /// </summary>
        private string[] GetSelectedBoards()
        {
            var @return = listBoards.CheckedItems.Cast<BoardListItem>()
                .Concat(_selectedBoards?.Where(v => v.Hidden && v.Checked) ?? Enumerable.Empty<BoardListItem>())
                .Select(item => item.BoardId).ToArray();
            return @return.Length == _selectedBoards?.Count || @return.Length == 0
? null
: @return;
        }
    }
}
