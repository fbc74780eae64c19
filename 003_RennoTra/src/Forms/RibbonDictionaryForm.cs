/*
 * Shows a searchable, filterable list of the add-in's menu objects and lets the user pick one or
 * write the whole list to a worksheet. InitForm stores the worksheet and calls
 * RefreshViewInBackground, which loads menus through the GetMenus delegate off the UI thread, then
 * filters and fills the list on the UI thread via _taskScheduler. The search box, the object-type
 * and subscription toggles and the view switch all end in that same refresh, which reads the
 * shared fields _isShortView, _currentObjType and _subscriptionStatus. Selecting a row renders its
 * description through MembersTextBuilder. OK or a double-click hands the selection to OnSuccess,
 * and the sheet button hands all rows to DisplayResults.
 */
using Common;
using RennoTra.Models;
using RennoTra.Models.UI;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;
using RennoTra.UI.PagingForm;
using NetOffice.ExcelApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    /// <summary>
    /// Справочник объектов надстройки
    /// </summary>
    public partial class RibbonDictionaryForm : BasePersistentForm, IRibbonDictionaryForm
    {
        /// <summary>
        /// These are labels for tsbView, which names the view the user can switch to rather than
        /// the current one.
        /// </summary>
        private const string VIEW_SHORT = "Краткое представление";
        private const string VIEW_FULL = "Расширенное представление";
        private const string FORM_NAME = "Справочник меню надстройки";

        /// <summary>
        /// Column definitions from the provider; SetColumns shows all of them in full view and only
        /// the IsDefault ones in short view.
        /// </summary>
        private readonly IEnumerable<MenuColumns> _menuColumns;

        private readonly ListViewSorter _sorter = new ListViewSorter();
        /// <summary>
        /// The form starts in short view, with one row per menu and a search that also matches
        /// sub-menus.
        /// </summary>
        private bool _isShortView = true;

        private ToolStripButton[] _statusButtons;
        private ToolStripButton[] _objtypeButtons;

        private Worksheet _worksheet;
        /// <summary>
        /// These are the active filters, where null means no filter. SwitchButton keeps at most one
        /// button per group checked.
        /// </summary>
        private RibbonMenu.ObjectTypeEnum? _currentObjType;
        private SubscriptionStatus? _subscriptionStatus;

        private readonly SpinnerTimer _animateTimer = new SpinnerTimer();
        /// <summary>
        /// Captured in the constructor on the UI thread so the load continuation can safely edit
        /// controls.
        /// </summary>
        private readonly TaskScheduler _taskScheduler;

        /// <inheritdoc cref="ListView"/>
        protected override ListView ListView => listObjects;

        /// <inheritdoc cref="IEditableForm{T}"/>
        public bool EditMode { get; set; }

        /// <inheritdoc cref="IRibbonDictionaryForm.GetMenus"/>
        public Func<bool, Task<IEnumerable<RibbonMenu>>> GetMenus { get; set; }

        /// <inheritdoc cref="IRibbonDictionaryForm.DisplayResults"/>
        public Action<IEnumerable<SearchResult>, bool, object> DisplayResults { get; set; }

        /// <inheritdoc cref="IRibbonDictionaryForm.RibbonLabels"/>
        public Dictionary<string, string> RibbonLabels { get; set; }

        /// <inheritdoc cref="IEditableForm{T}.OnSuccess"/>
        public Action<RibbonMenu, object> OnSuccess { get; set; }

        /// <inheritdoc cref="IRibbonDictionaryForm.UpdateSubscriptions"/>
        public Action UpdateSubscriptions { get; set; }



        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="provider">Провайдер полей (столбцов) из базы</param>
        public RibbonDictionaryForm(IResourceFieldsProvider provider)
        {
            InitializeComponent();

            // The order matches the SubscriptionStatus values used as list image indexes 0 to 3.
            // SwitchButton finds the previously checked button by the numeric value of the stored
            // status.
            _statusButtons = new[] { tsbSubscriptionNotNeeded, tsbSubscriptionFull, tsbSubscriptionPartial, tsbSubscriptionNone };
            // Indexed by the numeric value of the object type. SwitchButton unchecks the previous
            // button by converting _currentObjType to an int index, so each button must sit at its
            // Tag's value. The null slots are types without a button.
            _objtypeButtons = new[] { null, tsbCommands, null, tsbTemplates, null, null, tsbComFunctions, null, null, tsbWsFunctions };

            listObjects.ListViewItemSorter = _sorter;

            _menuColumns = provider.GetFields<MenuColumns>();

            _taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            _animateTimer.OnTick += phase => Text = $"Справочник меню надстройки (Идёт обновление подписок {phase})";

            // OK and double-click take the same path: a null selection is rejected and the form
            // stays open.
            btnOK.Click += (s, a) => this.TryValidate(GetSettings, CheckSettings, OnSuccess);
            // Cancel disposes the form without calling OnSuccess.
            btnCancel.Click += (s, a) => Dispose();
            Shown += (s, a) => timerTextBox1.Focus();
            listObjects.DoubleClick += (s, a) => this.TryValidate(GetSettings, CheckSettings, OnSuccess);
            listObjects.SelectedIndexChanged += (s, a) => ShowDescription();
            listObjects.ColumnClick += SortListView;
            tsbComFunctions.Click += SwitchObjectType;
            tsbCommands.Click += SwitchObjectType;
            tsbWsFunctions.Click += SwitchObjectType;
            tsbTemplates.Click += SwitchObjectType;
            // Only this button asks GetMenus to refresh subscriptions; every other refresh passes
            // false.
            UpdateSubscriptionsButton.Click += (s, a) => RefreshViewInBackground(refreshSubscriptions: true);

            tsbSubscriptionFull.Click += SwitchSubscription;
            tsbSubscriptionNone.Click += SwitchSubscription;
            tsbSubscriptionNotNeeded.Click += SwitchSubscription;
            tsbSubscriptionPartial.Click += SwitchSubscription;

            // Hides the form, writes the rows to the sheet, then disposes it. DisplayOnSheet reads
            // the list before Dispose runs.
            btnDisplayOnList.Click += (s, a) => { Hide(); DisplayOnSheet(); Dispose(); };
            // The checked state marks full view, and needsSet rebuilds the columns for the new
            // view.
            tsbView.Click += (s, a) => { _isShortView = !_isShortView; tsbView.Checked = !_isShortView; RefreshViewInBackground(needsSet: true); };

            timerTextBox1.OnTimer += () =>
            {
                rtbMembers.Text = string.Empty; // Для нормальной обработки случая, когда в списке всего 1 элемент: чтобы было нормальное событие SelectedIndexChanged.
                RefreshViewInBackground();
            };
        }


        /// <inheritdoc cref="IRibbonDictionaryForm.InitForm(RibbonMenu, object)"/>
        public void InitForm(RibbonMenu settings, object worksheet)
        {
            // The object is cast to an Excel worksheet, and its application's window handle goes
            // to ShowOverExcel.
            _worksheet = (Worksheet)worksheet;
            ShowOverExcel(((_Worksheet)(_Worksheet)_worksheet).Application.Hwnd);
            timerTextBox1.Focus();
            // The first load also builds the columns.
            RefreshViewInBackground(needsSet: true);
        }


        /// <inheritdoc cref="Control.OnHandleCreated(EventArgs)"/>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            CenterToParent(); // после CreateHandle
        }


        /// <inheritdoc cref="IEditableForm{T}.CheckSettings(T)"/>
        public bool CheckSettings(RibbonMenu settings) => settings is object;


        /// <inheritdoc cref="IEditableForm{T}.GetSettings"/>
        public RibbonMenu GetSettings() => listObjects.SelectedItems.Count > 0 ? ((LVMenuItem)listObjects.SelectedItems[0]).Menu : null;


        /// <summary>
        /// Searches the menu and, recursively, all its sub-menus, so a command matches when only
        /// one of its parameters mentions the text.
        /// </summary>
        private static bool MemberContains(RibbonMenu menu, string text) => ItemContains(menu, text) || (menu?.SubMenus?.Any(m => MemberContains(m, text)) ?? false);


        /// <summary>
        /// Matches on FullName or Supertip; a null menu or a null field counts as no match.
        /// </summary>
        private static bool ItemContains(RibbonMenu menu, string text) => (menu?.FullName?.ContainsInvariant(text)) == true ||
                                                                          (menu?.Supertip?.ContainsInvariant(text)) == true;


        private string GetMembersText(RibbonMenu menu)
        {
            // Each width is the longest value or a minimum, so a longest name of 8 characters
            // gives 12 and one of 20 gives 20. Null or empty SubMenus falls back to the minimum,
            // because Max over nullable lengths then yields null.
            var maxMember = Math.Max(menu.SubMenus?.Max(m => m.Name?.Length) ?? 0, 12);
            var maxType = Math.Max(menu.SubMenus?.Max(m => m.Type?.Length) ?? 0, 3);
            // The width is fixed because this column only holds "Да" or "Нет".
            var maxRequired = 12;
            var maxDefaultValue = Math.Max(menu.SubMenus?.Max(m => m.DefaultVal?.Length) ?? 0, 22);

            var builder = new MembersTextBuilder(menu, RibbonLabels, maxMember, maxType, maxRequired, maxDefaultValue);

            return builder.GetTitle() + "\r\n\r\n" +
                   builder.GetDescription();
        }


        /// <summary>
        /// needsSet rebuilds the columns, and refreshSubscriptions goes to GetMenus and locks the
        /// form while it runs. The filters and search text are read when the result arrives, not
        /// when the call starts.
        /// </summary>
        private void RefreshViewInBackground(bool needsSet = false, bool refreshSubscriptions = false)
        {
            tsbView.Text = _isShortView ? VIEW_FULL : VIEW_SHORT;
            tsbView.ToolTipText = $"Переключиться на {tsbView.Text.ToLower()}";

            if (needsSet)
                SetColumns();

            if (refreshSubscriptions)
                SetSubscriptionsLoadingState(loading: refreshSubscriptions);

            // GetMenus runs on the thread pool, while the continuation runs on _taskScheduler, the
            // UI context, because it edits controls.
            Task.Run(async () => await GetMenus.Invoke(refreshSubscriptions))
                .ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        // A failed load ends the loading state too, and says why the list is not filled.
                        SetSubscriptionsLoadingState(loading: false);
                        RennoTra.UI.MessageBox.ShowError(task.Exception.GetBaseException().Message, FORM_NAME);
                        return;
                    }

                    var items = task.Result;

                    // The list is rebuilt from scratch each time, so any previous selection is
                    // lost.
                    listObjects.Items.Clear();

                    FillList(items
                       .Where(m => MatchesText(m) && MatchesObjectType(m) && MatchesSubscription(m)));

                    // This runs after every load, not only subscription refreshes, and it puts
                    // back the plain title.
                    SetSubscriptionsLoadingState(loading: false);

                }, _taskScheduler);


            //-------------------------------------------------------
            void SetColumns()
            {
                // Widths come from each column's Width, which must hold a value.
                var columns = _isShortView ? _menuColumns.Where(v => v.IsDefault) : _menuColumns;

                listObjects.Columns.Clear();
                columns.ForEach(c => listObjects.Columns.Add(c.NameRus).Width = (int)c.Width.Value);
            }

            // An empty search matches everything. Short view also searches sub-menus because they
            // get no rows of their own, while full view checks only the row's own menu since
            // sub-menus are listed separately.
            bool MatchesText(RibbonMenu m) => timerTextBox1.Text.IsNone() ||
                                              (_isShortView ? MemberContains(m, timerTextBox1.Text) : ItemContains(m, timerTextBox1.Text));

            bool MatchesObjectType(RibbonMenu m) => !_currentObjType.HasValue || m.ObjectType == _currentObjType;

            bool MatchesSubscription(RibbonMenu m) => !_subscriptionStatus.HasValue || m.SubscriptionStatus == _subscriptionStatus;

            void FillList(IEnumerable<RibbonMenu> menus)
            {
                // In full view each menu is followed by its sub-menus, so a command with two
                // parameters yields three rows.
                if (_isShortView)
                    AddItems(menus);
                else
                    AddItems(menus.SelectMany(v => new[] { v }.Concat(v.SubMenus ?? new RibbonMenu[0])));
            }

            void AddItems(IEnumerable<RibbonMenu> menus)
            {
                // Distinct drops a menu reached twice and NoNulls drops null entries. Full view
                // sorts by the parent's type name so parameters stay grouped with their owner's
                // type, then by FullName. A menu without a status gets image 3, keyed
                // Subscription_None.
                listObjects.Items.AddRange(menus.Distinct()
                                                .NoNulls()
                                                .OrderBy(v => _isShortView ? v.ObjectTypeName : v.Parent?.ObjectTypeName ?? v.ObjectTypeName)
                                                .ThenBy(v => v.FullName)
                                                .Select(v => new LVMenuItem(v, _isShortView) { ImageIndex = (int?)v.SubscriptionStatus ?? 3 })
                                                .ToArray());
            }
            //-------------------------------------------------------
        }


        /// <summary>
        /// During loading, refresh, OK, Cancel and the control box are disabled so the form can't
        /// be closed or confirmed mid-refresh. When loading stops, the timer halts and the title is
        /// reset.
        /// </summary>
        public void SetSubscriptionsLoadingState(bool loading)
        {
            UpdateSubscriptionsButton.Enabled = !loading;
            ControlBox = !loading;
            btnCancel.Enabled = !loading;
            btnOK.Enabled = !loading;

            if (loading)
                _animateTimer.Start();
            else
            {
                Text = FORM_NAME;
                _animateTimer.Stop();
            }
        }


        private void ShowDescription()
        {
            // Clearing the pane first and disabling OK means an empty or multiple selection leaves
            // nothing stale.
            rtbMembers.Text = "";
            btnOK.Enabled = false;

            if (listObjects.SelectedItems.Count != 1)
                return;

            var menu = ((LVMenuItem)listObjects.SelectedItems[0]).Menu;

            // Only these four object types can be confirmed; other types just show a description.
            btnOK.Enabled = menu.ObjectType == RibbonMenu.ObjectTypeEnum.WorksheetFunction ||
                            menu.ObjectType == RibbonMenu.ObjectTypeEnum.COMMethod ||
                            menu.ObjectType == RibbonMenu.ObjectTypeEnum.Template ||
                            menu.ObjectType == RibbonMenu.ObjectTypeEnum.Command;

            // Parameters and constants show their parent's description, which lists them in its
            // table.
            if (menu.ObjectType == RibbonMenu.ObjectTypeEnum.ConstClass ||
                menu.ObjectType == RibbonMenu.ObjectTypeEnum.COMParameter ||
                menu.ObjectType == RibbonMenu.ObjectTypeEnum.Parameter)
                menu = menu.Parent;

            rtbMembers.Text = GetMembersText(menu);

            if (timerTextBox1.Text.IsNone())
                return;

            // Highlights every case-insensitive match. Searching again from idx + 1 also finds
            // overlapping matches, so "aa" in "aaa" is found at 0 and 1.
            var idx = rtbMembers.Text.IndexOf(timerTextBox1.Text, StringComparison.InvariantCultureIgnoreCase);
            while (idx > -1)
            {
                rtbMembers.Select(idx, timerTextBox1.Text.Length);
                rtbMembers.SelectionBackColor = Color.Yellow;
                idx = rtbMembers.Text.IndexOf(timerTextBox1.Text, idx + 1, StringComparison.InvariantCultureIgnoreCase);
            }
        }


        private void DisplayOnSheet()
        {
            // The query casts each item to LVMenuItem and runs when ToList is called, before the
            // form is disposed.
            var results = from LVMenuItem v in listObjects.Items
                          select new SearchResult
                          {
                              Type = v.SubItems[0].Text,
                              Name = v.SubItems[1].Text,
                              ReturnType = v.SubItems[2].Text,
                              Description = v.SubItems[3].Text,
                              Parameter = GetDetailText(v, 4),
                              ParamType = GetDetailText(v, 5),
                              Required = GetDetailText(v, 6),
                              DefaultValue = GetDetailText(v, 7),
                              ParamDescr = GetDetailText(v, 8)
                          };

            DisplayResults(results.ToList(), _isShortView, _worksheet);
        }


        /// <summary>
        /// Returns false and keeps the form open when checkSettings rejects the settings. Otherwise
        /// it hides the form, then passes the settings and worksheet to onSuccess. The form is not
        /// disposed here.
        /// </summary>
        private bool TryValidate<T>(Func<T> getSettings, Func<T, bool> checkSettings, Action<T, object> onSuccess)
        {
            var settings = getSettings();

            if (!checkSettings(settings))
                return false;

            Hide();
            onSuccess?.Invoke(settings, _worksheet);

            return true;
        }


        private void SortListView(object sender, ColumnClickEventArgs a)
        {
            // Clicking the sorted column again flips the order, and a new column starts ascending.
            if (a.Column == _sorter.SortColumn)
                _sorter.Order = _sorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            else
            {
                _sorter.SortColumn = a.Column;
                _sorter.Order = SortOrder.Ascending;
            }

            listObjects.Sort();
        }


        private void SwitchObjectType(object sender, EventArgs a)
        {
            SwitchButton(sender as ToolStripButton, _objtypeButtons, ref _currentObjType);
        }


        private void SwitchSubscription(object sender, EventArgs a)
        {
            SwitchButton(sender as ToolStripButton, _statusButtons, ref _subscriptionStatus);
        }


        /// <summary>
        /// Toggles one filter group. Clicking the active button clears the filter; clicking another
        /// checks it, unchecks the previous one found by its int value in buttons, and stores the
        /// new value. For example, with Commands active, clicking Templates unchecks Commands and
        /// sets the filter to Template. Each change reloads without refreshing subscriptions.
        /// </summary>
        private void SwitchButton<T>(ToolStripButton tsb, ToolStripButton[] buttons, ref T? localValue) where T : struct
        {
            if (tsb == null)
                return;

            var curObjType = tsb.Tag.Parse<T>();

            if (localValue != null && localValue.Value.Equals(curObjType))
            {
                tsb.Checked = false;
                localValue = null;
            }
            else
            {
                tsb.Checked = true;

                if (localValue.HasValue)
                    buttons[localValue.Value.Parse<int>()].Checked = false;

                localValue = curObjType;
            }

            RefreshViewInBackground(refreshSubscriptions: false);
        }


        /// <summary>
        /// Returns null in short view, where a row has only four sub-items, instead of reading past
        /// them.
        /// </summary>
        private string GetDetailText(LVMenuItem item, int index) => _isShortView ? null : item.SubItems[index].Text;
    }
}
