/*
 * Lets a user build a list of typed object codes from an Excel range picked in refAddress, from
 * the clipboard, by typing rows by hand, or from a saved custom list, and shows each code's lookup
 * result as a row of a multi-column ListView. Codes go through AddObjects into
 * LoadFindResultsTask, which resolves them with the lazily resolved typed cache or with an
 * injected ObjectLoader, sometimes on a pool thread, and hands the UI updates to InvokeExt.
 * CodesSource records where the current codes came from. It decides which buttons are enabled,
 * whether rows can be edited, and whether switching source first asks the user to confirm.
 * Settings and CodesValueAddress read and restore that state as codes plus an optional range
 * address. ResolveCache has to run before any load that uses the cache, because _typedCache stays
 * null until then.
 */
namespace RennoTra.Forms;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Caches;
using Common;
using Models;
using Providers;
using RefEditControl;
using UI;
using UI.PagingForm;
using global::Common;
using Clipboard = System.Windows.Forms.Clipboard;
using Worksheet = NetOffice.ExcelApi.Worksheet;
using MessageBox = RennoTra.UI.MessageBox;
using DialogResult = RennoTra.UI.DialogResult;
using SendKeys = RennoTra.UI.SendKeys;

public class ObjectRefEdit : UserControl, IWorksheet, ISettingsControl<IObjectsAddressSettings>, IValueControl
{
    public delegate void ObjectsLoaded(IEnumerable<TypedId> typedIds);
    public delegate void SomethingChanged();

    /// <summary>
    /// Drives the "Загрузка {phase}" text shown in the first row while a load is running.
    /// </summary>
    private readonly SpinnerTimer _animateTimer = new();
    /// <summary>
    /// Ties the custom-list combo box and its delete and save buttons to _objRefListEditor; its
    /// OnListChanged reloads the rows from the chosen saved list.
    /// </summary>
    private readonly UI.Controls.ObjectListEditor<TypedId> _objectListEditor;
    private readonly UI.Controls.ObjRefListEditor _objRefListEditor = new();
    /// <summary>
    /// Null until ResolveCache runs; the Lazy defers the factory until ParentForm can be cast to
    /// BaseNonmodalForm.
    /// </summary>
    private Lazy<ITypedCache> _typedCache;

    private IObjectsAddressSettings _settings;
    /// <summary>
    /// Returned again on later reads of CodesValueAddress, refilled each time from Settings.
    /// </summary>
    private ValueAddress<TypedId[]> _codesValueAddress;
    private bool _isEditingLabel;
    /// <summary>
    /// The code set last handed to AddObjects or rebuilt from the rows; HasItems reads this and not
    /// the visible rows, so the plain loading row does not count as an item.
    /// </summary>
    private IEnumerable<TypedId> _codes;
    /// <summary>
    /// Set on MouseDown and used by DoubleClick to start editing the row that was clicked.
    /// </summary>
    private ListViewItem _itemUnderMouse;
    /// <summary>
    /// Set once CodesValueAddress is assigned; from then on Terminating is always false, whatever
    /// the state of the parent form.
    /// </summary>
    private bool _universal;
    private InputSource _codesSource;
    /// <summary>
    /// Raised only while ClearAddress resets refAddress.Address, so that ReplaceObjects returns at
    /// once if that assignment raises AddressChanged.
    /// </summary>
    private bool _ignoreAddressChange;
    /// <summary>
    /// Height of the custom-list row as set by InitializeComponent, kept so CustomListsHidden can
    /// restore it.
    /// </summary>
    private readonly float _defaultCLHeight;
    
    public ObjectRefEdit()
    {
        InitializeComponent();

        _objectListEditor = new UI.Controls.ObjectListEditor<TypedId>(
            _objRefListEditor,
            cbObjectLists,
            btnDelObjectList,
            btnSaveObjectList,
            () => ParentForm?.Handle ?? default);
        // Choosing a saved list replaces the rows with its codes and marks the source as List;
        // exceptions from the reload are suppressed.
        _objectListEditor.OnListChanged += id => SystemExtensions.SuppressException(() =>
        {
            LoadItems(_objectListEditor.ListItems, InputSource.List);
        });

        // Read right after InitializeComponent, before anything can hide the row.
        _defaultCLHeight = tableLayoutPanel1.RowStyles[0].Height;

        btnRefresh.Click += (sender, e) => ReplaceObjects();
        // A new range reloads the codes from it first, and only then tells subscribers that the
        // address changed.
        refAddress.AddressChanged += (sender, e) =>
        {
            ReplaceObjects();
            OnAddressChanged?.Invoke();
        };
        // Tells refAddress whether the current codes came from the clipboard.
        refAddress.OnRestrictAddressChange += () => CodesSource == InputSource.Clipboard;
        listObjects.AfterLabelEdit += ListObjects_AfterLabelEdit;
        listObjects.BeforeLabelEdit += ListObjects_BeforeLabelEdit;
        listObjects.ColumnClick += ListObjects_ColumnClick;
        listObjects.MouseDown += (s, e) => _itemUnderMouse = listObjects.GetItemAt(e.X, e.Y);
        listObjects.DoubleClick += (s, e) =>
        {
            // Rows loaded from a range are read-only, so a double-click does not start editing
            // them.
            if (_codesSource != InputSource.Range)
            {
                _itemUnderMouse?.BeginEdit();
            }
        };
        listObjects.ItemSelectionChanged += ListObjects_ItemSelectionChanged;
        listObjects.KeyDown += ListObjects_KeyDown;
        // Every change to the final code list is passed on to the custom-list editor.
        OnItemsChanged += () => _objectListEditor.LoadListItems(TypedIds);
        btnAdd.Click += AddButton_Click;
        btnDelete.Click += DeleteButton_Click;
        btnPaste.Click += PasteButton_Click;
        // Only the starting state; WndProc turns Paste on when the clipboard changes.
        btnPaste.Enabled = Clipboard.ContainsText();
        btnDeleteAll.Click += (s, e) =>
        {
            // The question is asked only when there are codes; an empty list is cleared without
            // asking, and the address and source are reset as well.
            if (!HasItems || MessageBox.AskYesNo("Действительно хотите очистить весь список?", "Очистка списка") == DialogResult.Yes)
            {
                listObjects.Items.Clear();
                _codes = [];
                refAddress.Address = null;
                CodesSource = InputSource.None;
                OnItemsChanged?.Invoke();
            }

            UpdateDeleteAll();
        };
        // Each tick stops the timer once the form is closing; otherwise it writes the phase text
        // into the first row, adding that row if the list is empty.
        _animateTimer.OnTick += phase =>
        {
            if (Terminating)
            {
                _animateTimer.Stop();
                return;
            }

            if (listObjects.Items.Count == 0)
            {
                listObjects.Items.Add($"Загрузка {phase}");
                return;
            }
            listObjects.Items[0].Text = $"Загрузка {phase}";
        };

        // Reading Handle creates the window handle. Parenting it to the message-only window and
        // registering it as a clipboard format listener makes WM_CLIPBOARDUPDATE reach WndProc.
        NativeMethods.SetParent(Handle, NativeMethods.HWND_MESSAGE);
        NativeMethods.AddClipboardFormatListener(Handle);
    }

    /// <summary>
    /// Используется для отображения загрузки при вызове ObjectLoader
    /// </summary>
    public event ObjectsLoaded OnObjectsLoaded;

    /// <summary>
    /// Возникает при изменении итогового списка кодов
    /// </summary>
    public event SomethingChanged OnItemsChanged;

    /// <summary>
    /// Возникает при изменении диапазона
    /// </summary>
    public event SomethingChanged OnAddressChanged;

    /// <summary>
    /// Resolves T from the parent form's container the first time _typedCache.Value is read. The
    /// factory also gives _objRefListEditor the cache type and list provider, loads the saved
    /// lists, and retitles column 2 (ID) with the cache's capitalized primary id field name. With
    /// instantInit the factory runs now and the rows already present are reloaded synchronously on
    /// the calling thread. ParentForm must be a BaseNonmodalForm when the factory runs.
    /// </summary>
    public void ResolveCache<T>(bool instantInit = false) where T : ITypedCache
    {
        _typedCache = new Lazy<ITypedCache>(() =>
        {
            var cnt = ParentForm as BaseNonmodalForm;
            var typedCache = cnt.EfirContainer.Resolve<T>();
            _objRefListEditor.CacheType = typedCache.CacheType;
            _objRefListEditor.Provider = cnt.EfirContainer.Resolve<ICustomObjectListProvider>();
            _objectListEditor.GetLists();

            listObjects.Columns[2].Text = typedCache.PrimaryIdField.Capitalized();
            return typedCache;
        });
        if (instantInit)
        {
            _ = _typedCache.Value;
            LoadFindResultsTask(TypedIds);
        }
    }

    /// <summary>
    /// Получить список строго типизированных объектов
    /// </summary>
    public IEnumerable<TypedId> TypedIds => listObjects.Items.OfType<TypedListViewItem>()
        .Select(v => v.Item.RequestedCode);

    /// <summary>
    /// Получить тип кеша, если ресолвнут
    /// </summary>
    public CacheType? CacheType => _typedCache?.Value?.CacheType;

    /// <summary>
    /// Используется для замены стандартного загрузчика объектов при взаимодействии с элементом управления напрямую
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Func<IEnumerable<TypedId>, IEnumerable<FindResultItem>> ObjectLoader { get; set; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool CustomListsHidden
    {
        // True only while the custom-list row is collapsed to an absolute height of 0.
        get => tableLayoutPanel1.RowStyles[0].Height == 0;
        set
        {
            // Hiding collapses the row to a fixed 0 height; showing returns it to AutoSize with
            // the stored height and shows the combo box again.
            tableLayoutPanel1.RowStyles[0].SizeType = value ? SizeType.Absolute : SizeType.AutoSize;
            tableLayoutPanel1.RowStyles[0].Height = value ? 0 : _defaultCLHeight;
            cbObjectLists.Visible = !value;
        }
    }

    /// <summary>
    /// Moves focus to the range address box.
    /// </summary>
    public void Select() => refAddress.Focus();

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Worksheet Worksheet
    {
        get => refAddress.Worksheet;
        set => refAddress.Worksheet = value;
    }
    
    /// <summary>
    /// Переключает состояние кнопок управления ListView
    /// </summary>
    private InputSource CodesSource
    {
        // Each assignment also resets the toolbar: Range makes the list read-only by turning off
        // Add and label editing, and Delete All stays on for Range even with no codes.
        get => _codesSource;
        set
        {
            _codesSource = value;
            btnDelete.Enabled = CanEnableDel;
            btnDeleteAll.Enabled = HasItems || _codesSource == InputSource.Range;
            btnAdd.Enabled = listObjects.LabelEdit = !(_codesSource == InputSource.Range);
        }
    }

    /// <summary>
    /// Deleting needs a selection and a source other than Range.
    /// </summary>
    private bool CanEnableDel => listObjects.SelectedItems.Count > 0 && !(CodesSource == InputSource.Range);
    public bool HasVisibleItems => listObjects.Items.Count > 0;
    public bool HasItems => _codes.HasAny();

    /// <summary>
    /// The value is the CodesValueAddress snapshot, which is null until settings have been set.
    /// </summary>
    public object GetValue() => CodesValueAddress;
    public void SetValue(object value)
    {
        // A settings tab of UniversalNonmodalForm hands over the whole settings object.
        if (value is IObjectsAddressSettings settings)
            Settings = settings;
        else
            CodesValueAddress = value as ValueAddress<TypedId[]>;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IObjectsAddressSettings Settings
    {
        get
        {
            // The settings object is refreshed on every read: the address is kept only for a Range
            // source, and the codes are the distinct ids of the current rows.
            if (_settings is not null)
            {
                _settings.CodesAddress = CodesSource == InputSource.Range
                    ? refAddress.Address
                    : null;
                _settings.Codes = TypedIds?.Distinct().ToArray();
            }
            return _settings;
        }
        set
        {
            _settings = value;
            if (_settings is null) return;
            // The cache is forced before loading so that the lookup and the column title are
            // ready.
            _ = _typedCache?.Value;
            // The source is inferred from the stored values: an address means Range; otherwise any
            // codes mean List; otherwise None.
            CodesSource = _settings.CodesAddress.Is() ? InputSource.Range : (_settings.Codes.HasAny() ? InputSource.List : InputSource.None);
            // With no address, the stored codes load directly on a background task; with an
            // address, the rows are reloaded from that range instead.
            if (_settings.CodesAddress.IsNone())
            {
                AddObjects(_settings.Codes);
                return;
            }
            refAddress.Address = _settings.CodesAddress;
            ReplaceObjects();
        }
    }
    
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ValueAddress<TypedId[]> CodesValueAddress
    {
        get
        {
            // Null until Settings has been assigned, either directly or through the setter below.
            if (_settings is null) return null;
            var ndto = Settings;
            _codesValueAddress ??= new ValueAddress<TypedId[]>();
            _codesValueAddress.Value = ndto.Codes;
            _codesValueAddress.Address = ndto.CodesAddress;
            return _codesValueAddress;
        }
        set
        {
            // Using this property puts the control in universal mode, where Terminating never
            // stops a load.
            _universal = true;
            // Null becomes an empty ValueAddress, so the settings still get built and the list is
            // emptied.
            _codesValueAddress = value ?? new ValueAddress<TypedId[]>();
            Settings = new GenericAddressSettings
            {
                Codes = _codesValueAddress.Value,
                CodesAddress = _codesValueAddress.Address
            };
        }
    }

    /// <summary>
    /// Загружает строго типизированные объекты
    /// </summary>
    /// <param name="typedIds">Перечень объектов</param>
    /// <param name="inputSource">Источник кодов</param>
    public void LoadItems(IEnumerable<TypedId> typedIds, InputSource inputSource = InputSource.None)
    {
        // Rows are cleared and the source is set before the synchronous load on the calling
        // thread; the range address is cleared only after the rows are filled.
        listObjects.Items.Clear();
        CodesSource = inputSource;
        AddObjects(typedIds, sync: true);
        refAddress.ClearAddress();
        UpdateDeleteAll();
    }

    /// <summary>
    /// Удаляет все элементы из ListView
    /// </summary>
    public void RemoveItems()
    {
        // Rows and address are cleared but _codes is not, so HasItems keeps its previous value
        // while the source becomes Clipboard.
        listObjects.Items.Clear();
        refAddress.ClearAddress();
        CodesSource = InputSource.Clipboard;
        UpdateDeleteAll();
    }

    /// <summary>
    /// Обновляет элементы при смене адреса
    /// </summary>
    private void ReplaceObjects()
    {
        // For example, if the codes were typed by hand and the user picks a range and answers No,
        // the address is cleared and the typed rows stay. If the user answers Yes, the rows are
        // dropped, the source becomes Range, and the range text is parsed. Entries with a null Id
        // are filtered out before loading; if parsing fails, the list stays empty under a Range
        // source.
        if (_ignoreAddressChange) return;
        if (HasItems)
        {
            if (CodesSource == InputSource.Clipboard && DontReplace(" из буфера обмена"))
            {
                ClearAddress();
                return;
            }
            if (CodesSource == InputSource.UI && DontReplace(", введенные вручную,"))
            {
                ClearAddress();
                return;
            }
            listObjects.Items.Clear();
        }
        CodesSource = InputSource.Range;
        if (BaseParamsParser.TryParse<TypedId[]>(refAddress.SelectionValueFiltered, out var typedIds))
        {
            AddObjects(typedIds.NoNulls(v => v.Id));
        }

        bool DontReplace(string source) => MessageBox.AskYesNo($"Вы собираетесь заменить коды{source} на коды из диапазона, имеющиеся коды будут удалены. Продолжить?", "Смена источника кодов") == DialogResult.No;
        void ClearAddress()
        {
            // The flag is raised only around the address reset, so later range changes are handled
            // again.
            _ignoreAddressChange = true;
            refAddress.Address = null;
            _ignoreAddressChange = false;
            listObjects.Focus();
            // Subscribers are notified even though the rows are unchanged, because the address has
            // been dropped.
            OnItemsChanged?.Invoke();
        }
    }

    /// <summary>
    /// Загружает перечень объектов в существующие списки
    /// </summary>
    private void AddObjects(IEnumerable<TypedId> codes, bool sync = false)
    {
        // _codes is recorded before the null and closing checks, so it follows the request even
        // when nothing gets loaded.
        _codes = codes;
        if (codes is null || Terminating) return;
        listObjects.Items.Clear();
        // The placeholder row is what the animation timer later rewrites; OK and the toolbar stay
        // disabled until LoadFindResultsTask finishes.
        listObjects.Items.Add(new ListViewItem("Загрузка"));
        EnableOk(false);
        DisableButtons();
        var hostForm = ParentForm as BaseNonmodalForm;
        // Loads run on the calling thread when asked to or in test mode, and otherwise on a thread
        // pool task.
        if (sync || hostForm?.TestMode == true)
        {
            LoadFindResultsTask(codes);
            return;
        }
        Task.Run(() => LoadFindResultsTask(codes));
    }

    /// <summary>
    /// In universal mode this is always false; otherwise the load stops once the parent form is
    /// gone or disposing, or the parent control is disposed.
    /// </summary>
    private bool Terminating => !_universal && (ParentForm == null || ParentForm.Disposing || Parent.IsDisposed);

    private void EnableOk(bool enable)
    {
        if (ParentForm is null) return;
        // Only the first OkCancelHelp among the parent form's direct child controls is changed; if
        // there is none, nothing happens.
        var ok = ParentForm.Controls.OfType<UI.Controls.OkCancelHelp>().FirstOrDefault();
        if (ok is not null) ok.OkEnabled = enable;
    }

    /// <summary>
    /// При участии Task проверяет, что nonmodal форма все еще существует и загружает результаты в ListView
    /// </summary>
    private void LoadFindResultsTask(IEnumerable<TypedId> typedIds)
    {
        // This may run on a pool thread, so every UI change below goes through InvokeExt, and the
        // lookup itself runs in between, outside it.
        if (Terminating) return;
        this.InvokeExt(v => _animateTimer.Start());
        var items = LoadFindResults(typedIds);
        this.InvokeExt(v =>
        {
            _animateTimer.Stop();
            listObjects.Items.Clear();
            // Each result becomes a TypedListViewItem, replacing the placeholder row.
            items.ForEach(r => listObjects.Items.Add(new TypedListViewItem(this, r)));
            UpdateDeleteAll();
            EnableOk(true);
            EnableButtons();
            OnItemsChanged?.Invoke();
        });
    }

    /// <summary>
    /// Вызывает API для загрузки результатов поиска
    /// </summary>
    private IEnumerable<FindResultItem> LoadFindResults(IEnumerable<TypedId> typedIds)
    {
        (bool callOnload, IEnumerable<FindResultItem> rs) = LoadResults();
        // OnObjectsLoaded is raised only when the lookup succeeds; an error result skips it.
        if (callOnload) this.InvokeExt(v => OnObjectsLoaded?.Invoke(typedIds));
        return rs;

        (bool, IEnumerable<FindResultItem>) LoadResults()
        {
            try
            {
                // Without an ObjectLoader the typed cache must already be resolved, because
                // _typedCache.Value is read here.
                var results = ObjectLoader is null
                    ? _typedCache.Value.ToFindResultDistinct(typedIds)
                    : ObjectLoader(typedIds.ToList()); // разрешаем lazy enumerable
                return (true, results);
            }
            catch (Exception ex)
            {
                // Any exception is turned into a single row with Number 0, the error text as its
                // code, and the full exception message as its comment.
                return (false, new[] { new FindResultItem(0) { RequestedCode = new TypedId("Ошибка при запросе кодов"), Comment = ex.FullMessage() } });
            }
        }
    }

    /// <summary>
    /// Отключает активность кнопок управления ListView
    /// </summary>
    private void DisableButtons()
    {
        // Used while a load is running, so that rows are not edited under a pending result.
        btnAdd.Enabled = btnDelete.Enabled = btnDeleteAll.Enabled = btnPaste.Enabled = btnRefresh.Enabled = false;
    }

    /// <summary>
    /// Включает активность кнопок управления ListView
    /// </summary>
    private void EnableButtons()
    {
        // Add follows LabelEdit, which CodesSource turns off for Range.
        btnAdd.Enabled = listObjects.LabelEdit;
        btnDelete.Enabled = listObjects.SelectedItems.Count > 0;
        btnDeleteAll.Enabled = HasItems || CodesSource == InputSource.Range;
        // Paste is enabled only when the clipboard currently holds text.
        btnPaste.Enabled = Clipboard.ContainsText();
        btnRefresh.Enabled = true;
    }

    /// <summary>
    /// Handles the end of editing a row label. A row whose label and text are both empty is
    /// removed. A label that matches another row's text is rejected, and a new blank row is
    /// removed. Otherwise the source becomes UI and the single code is looked up synchronously. For
    /// example, renaming row number 3 to a code that returns two results puts the first result into
    /// row 3, keeping Number 3, and adds the second as a new row.
    /// </summary>
    private void ListObjects_AfterLabelEdit(object sender, LabelEditEventArgs e)
    {
        _isEditingLabel = false;
        if (string.IsNullOrEmpty(e.Label ?? listObjects.Items[e.Item].Text)) // доббавлен пустой элемент
        {
            e.CancelEdit = true;
            listObjects.Items.RemoveAt(e.Item);
            OnObjectsLoaded?.Invoke(TypedIds);
            return;
        }

        if (e.Label is null) // отмена ввода (sender отбрасывает пустые)
        {
            return;
        }
        for (var i = 0; i < listObjects.Items.Count; i++)
        {
            if (i != e.Item && listObjects.Items[i].Text.Equals(e.Label))
            {
                e.CancelEdit = true;
                if (string.IsNullOrEmpty(listObjects.Items[e.Item].Text))
                {
                    listObjects.Items.RemoveAt(e.Item);
                }
                return;
            }
        }
        CodesSource = InputSource.UI;
        var ti = listObjects.Items[e.Item] as TypedListViewItem;
        var items = LoadFindResults([new TypedId(e.Label)]);
        // When the lookup returns nothing, a row with a comment is made so the typed code stays
        // visible.
        var fir = items.FirstOrDefault() ?? new FindResultItem(listObjects.Items.Count + 1)
        {
            RequestedCode = new(e.Label),
            Comment = "Поиск кода не вернул результат"
        };
        fir.Number = ti.Item.Number;
        ti.Item = fir;
        items.Skip(1).ForEach(r => listObjects.Items.Add(new TypedListViewItem(this, r)));
        // A sort on the number column is applied again, so the rows added above take their place
        // in it.
        if (listObjects.ListViewItemSorter is ObjectComparer c && c.Column == 1)
        {
            listObjects.Sort();
        }
        OnObjectsLoaded?.Invoke(TypedIds);
        // _codes is rebuilt from the rows so that HasItems reflects the edit.
        _codes = TypedIds;
        UpdateDeleteAll();
        OnItemsChanged?.Invoke();
    }

    private void ListObjects_BeforeLabelEdit(object sender, LabelEditEventArgs e) => _isEditingLabel = true;

    /// <summary>
    /// Clicking the current sort column reverses its order; clicking any other column sorts it
    /// ascending.
    /// </summary>
    private void ListObjects_ColumnClick(object sender, ColumnClickEventArgs e)
    {
        var reverseOrder = false;
        if (listObjects.ListViewItemSorter is ObjectComparer cmp && cmp.Column == e.Column)
        {
            reverseOrder = !cmp.ReverseOrder;
        }
        listObjects.ListViewItemSorter = new ObjectComparer(e.Column, reverseOrder);
        listObjects.SetSortIcon(e.Column, reverseOrder ? SortOrder.Descending : SortOrder.Ascending);
    }

    private void ListObjects_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) => btnDelete.Enabled = CanEnableDel;

    private void ListObjects_KeyDown(object sender, KeyEventArgs e)
    {
        // While a label is being edited, Enter and Escape are swallowed here and go no further.
        if (_isEditingLabel)
        {
            if (e.KeyCode is Keys.Return or Keys.Escape)
            {
                e.SuppressKeyPress = true;
                return;
            }
        }
        // Ctrl+A selects every row, even for a read-only range source.
        if (e.KeyCode is Keys.A && e.Control)
        {
            foreach (var item in listObjects.Items) ((ListViewItem)item).Selected = true;
            return;
        }
        if (CodesSource == InputSource.Range) return; // только просмотр (по идее должен быть заблокирован в designtime)
        if (e.KeyCode is Keys.Delete or Keys.Back)
        {
            DeleteButton_Click(this, null);
            return;
        }
        if (e.KeyCode is Keys.Insert)
        {
            AddButton_Click(this, null);
            return;
        }
        if (e.KeyCode is Keys.F2 && listObjects.SelectedIndices.Count > 0)
        {
            // при переименовании первого выделенного
            listObjects.Items[listObjects.SelectedIndices[0]].BeginEdit();
        }
    }

    /// <summary>
    /// If SetExcelForeground returns false, range A1:B2 is selected and the key sequence "^F{ESC}"
    /// is sent before the list is touched. Sorting is then turned off so the new row stays last.
    /// The row's number is the current row count (for example 4 with four rows), and it goes
    /// straight into editing, where ListObjects_AfterLabelEdit finishes it.
    /// </summary>
    private void AddButton_Click(object sender, EventArgs e)
    {
        if (!Worksheet.SetExcelForeground())
        {
            Worksheet.Range("A1", "B2").Select();
            SendKeys.SendWait("^F{ESC}");
        }
        listObjects.SelectedItems.Clear();
        if (listObjects.ListViewItemSorter is ObjectComparer cmp)
        {
            listObjects.SetSortIcon(cmp.Column, SortOrder.None);
            listObjects.ListViewItemSorter = null;
        }
        var fir = new FindResultItem(listObjects.Items.Count);
        listObjects.Items.Add(new TypedListViewItem(this, fir)).BeginEdit();
        UpdateDeleteAll();
    }

    private void DeleteButton_Click(object sender, EventArgs e)
    {
        // -1 when nothing is selected, otherwise the highest selected index.
        int GetLastSelectedIndex() => listObjects.SelectedIndices.Count == 0
            ? -1
            : Math.Max(-1, listObjects.SelectedIndices.Cast<int>().Max());

        var i = GetLastSelectedIndex();
        TypedListViewItem selectedItem = null;
        // The row after the last selected one is remembered and selected afterwards; for example,
        // with rows 0 to 5 and rows 1 and 3 selected, row 4 is selected once they are removed.
        // When the last row was selected, nothing is selected afterwards.
        if (i >= 0 && i + 1 < listObjects.Items.Count)
        {
            selectedItem = listObjects.Items[i + 1] as TypedListViewItem;
        }

        foreach (TypedListViewItem item in listObjects.SelectedItems)
        {
            listObjects.Items.Remove(item);
        }
        if (selectedItem is not null)
        {
            selectedItem.Selected = true;
        }

        // _codes is rebuilt from the remaining rows, so HasItems follows the deletion.
        _codes = TypedIds;

        OnItemsChanged?.Invoke();
        UpdateDeleteAll();
    }

    /// <summary>
    /// Unlike the CodesSource setter, this counts the visible rows rather than _codes.
    /// </summary>
    private void UpdateDeleteAll() => btnDeleteAll.Enabled = listObjects.Items.Count > 0 || CodesSource == InputSource.Range;

    private void PasteButton_Click(object sender, EventArgs e)
    {
        bool DontReplaceRange() => MessageBox.AskYesNo(
            "Вы собираетесь заменить коды из диапазона на коды из буфера обмена, ссылка на диапазон будет удалена. Продолжить?",
            "Смена источника кодов") == DialogResult.No;

        bool DontReplaceUI() => MessageBox.AskYesNo(
            "Вы собираетесь заменить коды, введенные вручную, на коды из буфера обмена, имеющиеся коды будут удалены. Продолжить?",
            "Смена источника кодов") == DialogResult.No;

        // The paste returns quietly when there is no clipboard data or the text does not parse as
        // codes. Replacing a range or hand-typed codes asks first; replacing earlier clipboard
        // codes does not ask.
        listObjects.Select();
        if (Clipboard.GetDataObject() is null) return;
        if (!BaseParamsParser.TryParse<TypedId[]>(Clipboard.GetText(), out var typedIds)) return;
        if (CodesSource == InputSource.Range && DontReplaceRange()) return;
        if (CodesSource == InputSource.UI && DontReplaceUI()) return;
        LoadItems(typedIds, InputSource.Clipboard);
    }

    /// <summary>
    /// A list row bound to a FindResultItem; assigning Item rewrites every cell from the result.
    /// </summary>
    private class TypedListViewItem : ListViewItem
    {
        private readonly ObjectRefEdit _ore;
        private FindResultItem _item;

        public TypedListViewItem(ObjectRefEdit ore, FindResultItem item)
        {
            _ore = ore;
            Item = item;
        }

        public FindResultItem Item
        {
            get => _item;
            set
            {
                _item = value;
                if (_item is null) return;
                // The cells follow the designer's column order. The validity cell is blank when
                // RequestedCode.Id.Is() is false, "Да" when a found type is present or the item is
                // valid, and "Нет" otherwise.
                string[] values =
                [
                    _item.RequestedCode.Id, 
                    _item.Number.ToString(),
                    _item.Item?.GetPrimaryId().ToString(), 
                    _item.RequestedCode.Type,
                    _item.FoundCode?.Type,
                    _item.RequestedCode.Id.Is() ? (_item.FoundCode?.Type.Is() == true || _item.IsValid ? "Да" : "Нет") : null,
                    _item.Description,
                    _item.Item?.GetPrimaryName(),
                    _item.Comment
                ];
                // SubItems[0] is the row's own text. Missing sub-items are added on the first
                // assignment, and later assignments overwrite them in place.
                values.ForEach((cell, i) =>
                {
                    if (i >= SubItems.Count) SubItems.Add(cell);
                    SubItems[i].Text = cell;
                });
            }
        }
    }

    /// <summary>
    /// Sorts rows by the text of one column; reverse order swaps the two operands.
    /// </summary>
    private class ObjectComparer : IComparer
    {
        public ObjectComparer()
        {
            Column = 0;
            ReverseOrder = false;
        }

        public ObjectComparer(int columnIndex, bool reverse)
        {
            Column = columnIndex;
            ReverseOrder = reverse;
        }

        public int Column { get; private set; } // Номер столбца по которому проходит сортировка

        public bool ReverseOrder { get; private set; } // Направление сортировки

        public int Compare(object x, object y)
        {
            (object x, object y) t = ReverseOrder ? (y, x) : (x, y); // поменяли местами - обратный порядок
            var itemX = (TypedListViewItem)t.x;
            var itemY = (TypedListViewItem)t.y;
            // Numbers are compared as text here, so "10" comes before "9".
            return string.Compare(itemX.SubItems[Column].Text, itemY.SubItems[Column].Text);
        }
    }

    #region Designer


    /// <summary>
    /// Owns toolTip1 and is disposed in Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private ToolTip toolTip1;
    /// <summary>
    /// Row 0 holds the custom lists, with its height driven by CustomListsHidden; row 1 holds the
    /// range label, refAddress and the toolbar; row 2 holds the list.
    /// </summary>
    private TableLayoutPanel tableLayoutPanel1;
    /// <summary>
    /// Its column order sets the cell indexes used by TypedListViewItem and ObjectComparer, and
    /// column 2 gets retitled in ResolveCache.
    /// </summary>
    private ListView listObjects;
    private ColumnHeader colHeaderIDInstrument;
    private ColumnHeader colHeaderNameInstrument;
    private ToolStrip toolStripInstruments;
    private ToolStripButton btnPaste;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton btnDeleteAll;
    private ToolStripButton btnDelete;
    private ToolStripButton btnAdd;
    private RefEditDotNet refAddress;
    private Label lblListType;
    private ToolStripButton btnRefresh;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripSeparator toolStripSeparator3;
    private ColumnHeader colHeaderNumber;
    private ColumnHeader colHeaderComment;
    private ColumnHeader colHeaderRequestedType;
    private ColumnHeader colHeaderItemType;
    private ColumnHeader colHeaderIsValid;
    private ColumnHeader colHeaderRequestedCode;
    private ColumnHeader colHeaderFoundType;
    private Panel panel3;
    private Button btnDelObjectList;
    private Button btnSaveObjectList;
    private ComboBox cbObjectLists;
    private Label label1;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(ObjectRefEdit));
        toolTip1 = new ToolTip(components);
        tableLayoutPanel1 = new TableLayoutPanel();
        panel3 = new Panel();
        btnDelObjectList = new Button();
        btnSaveObjectList = new Button();
        cbObjectLists = new ComboBox();
        label1 = new Label();
        toolStripInstruments = new ToolStrip();
        toolStripSeparator3 = new ToolStripSeparator();
        btnPaste = new ToolStripButton();
        toolStripSeparator1 = new ToolStripSeparator();
        btnDeleteAll = new ToolStripButton();
        btnDelete = new ToolStripButton();
        btnAdd = new ToolStripButton();
        toolStripSeparator2 = new ToolStripSeparator();
        btnRefresh = new ToolStripButton();
        listObjects = new ListView();
        colHeaderRequestedCode = new ColumnHeader();
        colHeaderNumber = new ColumnHeader();
        colHeaderIDInstrument = new ColumnHeader();
        colHeaderRequestedType = new ColumnHeader();
        colHeaderFoundType = new ColumnHeader();
        colHeaderIsValid = new ColumnHeader();
        colHeaderItemType = new ColumnHeader();
        colHeaderNameInstrument = new ColumnHeader();
        colHeaderComment = new ColumnHeader();
        lblListType = new Label();
        refAddress = new RefEditDotNet();
        tableLayoutPanel1.SuspendLayout();
        panel3.SuspendLayout();
        toolStripInstruments.SuspendLayout();
        SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        tableLayoutPanel1.ColumnCount = 3;
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 225F));
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 262F));
        tableLayoutPanel1.Controls.Add(panel3, 2, 0);
        tableLayoutPanel1.Controls.Add(cbObjectLists, 1, 0);
        tableLayoutPanel1.Controls.Add(label1, 0, 0);
        tableLayoutPanel1.Controls.Add(toolStripInstruments, 2, 1);
        tableLayoutPanel1.Controls.Add(refAddress, 1, 1);
        tableLayoutPanel1.Controls.Add(listObjects, 0, 2);
        tableLayoutPanel1.Controls.Add(lblListType, 0, 1);
        tableLayoutPanel1.Dock = DockStyle.Fill;
        tableLayoutPanel1.Location = new Point(0, 0);
        tableLayoutPanel1.Margin = new Padding(0);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        tableLayoutPanel1.RowCount = 3;
        tableLayoutPanel1.RowStyles.Add(new RowStyle());
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 38F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        tableLayoutPanel1.Size = new Size(1406, 692);
        tableLayoutPanel1.TabIndex = 6;
        // 
        // panel3
        // 
        panel3.Controls.Add(btnDelObjectList);
        panel3.Controls.Add(btnSaveObjectList);
        panel3.Dock = DockStyle.Fill;
        panel3.Location = new Point(1144, 0);
        panel3.Margin = new Padding(0);
        panel3.Name = "panel3";
        panel3.Size = new Size(262, 38);
        panel3.TabIndex = 18;
        // 
        // btnDelObjectList
        // 
        btnDelObjectList.Enabled = false;
        btnDelObjectList.Image = (Image)resources.GetObject("btnDelObjectList.Image");
        btnDelObjectList.ImageAlign = ContentAlignment.MiddleLeft;
        btnDelObjectList.Location = new Point(6, 0);
        btnDelObjectList.Margin = new Padding(1);
        btnDelObjectList.Name = "btnDelObjectList";
        btnDelObjectList.Padding = new Padding(4, 0, 0, 0);
        btnDelObjectList.Size = new Size(125, 32);
        btnDelObjectList.TabIndex = 16;
        btnDelObjectList.Text = "Удалить";
        btnDelObjectList.UseVisualStyleBackColor = true;
        // 
        // btnSaveObjectList
        // 
        btnSaveObjectList.Enabled = false;
        btnSaveObjectList.Image = (Image)resources.GetObject("btnSaveObjectList.Image");
        btnSaveObjectList.ImageAlign = ContentAlignment.MiddleLeft;
        btnSaveObjectList.Location = new Point(134, 0);
        btnSaveObjectList.Margin = new Padding(1);
        btnSaveObjectList.Name = "btnSaveObjectList";
        btnSaveObjectList.Padding = new Padding(4, 0, 0, 0);
        btnSaveObjectList.Size = new Size(122, 32);
        btnSaveObjectList.TabIndex = 15;
        btnSaveObjectList.Text = "Сохранить";
        btnSaveObjectList.TextAlign = ContentAlignment.MiddleRight;
        btnSaveObjectList.UseVisualStyleBackColor = true;
        // 
        // cbObjectLists
        // 
        cbObjectLists.Dock = DockStyle.Fill;
        cbObjectLists.DropDownStyle = ComboBoxStyle.DropDownList;
        cbObjectLists.FormattingEnabled = true;
        cbObjectLists.Location = new Point(226, 2);
        cbObjectLists.Margin = new Padding(1, 2, 1, 1);
        cbObjectLists.Name = "cbObjectLists";
        cbObjectLists.Size = new Size(917, 28);
        cbObjectLists.TabIndex = 17;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(3, 6);
        label1.Margin = new Padding(3, 6, 3, 0);
        label1.Name = "label1";
        label1.Size = new Size(210, 20);
        label1.TabIndex = 16;
        label1.Text = "Пользовательские списки";
        // 
        // toolStripInstruments
        // 
        toolStripInstruments.GripStyle = ToolStripGripStyle.Hidden;
        toolStripInstruments.ImageScalingSize = new Size(24, 24);
        toolStripInstruments.Items.AddRange(new ToolStripItem[] { toolStripSeparator3, btnPaste, toolStripSeparator1, btnDeleteAll, btnDelete, btnAdd, toolStripSeparator2, btnRefresh });
        toolStripInstruments.Location = new Point(1144, 38);
        toolStripInstruments.Name = "toolStripInstruments";
        toolStripInstruments.Padding = new Padding(0, 0, 3, 0);
        toolStripInstruments.RenderMode = ToolStripRenderMode.System;
        toolStripInstruments.Size = new Size(262, 33);
        toolStripInstruments.TabIndex = 8;
        toolStripInstruments.Text = "toolStrip1";
        // 
        // toolStripSeparator3
        // 
        toolStripSeparator3.Alignment = ToolStripItemAlignment.Right;
        toolStripSeparator3.Name = "toolStripSeparator3";
        toolStripSeparator3.Size = new Size(6, 33);
        // 
        // btnPaste
        // 
        btnPaste.Alignment = ToolStripItemAlignment.Right;
        btnPaste.DisplayStyle = ToolStripItemDisplayStyle.Image;
        btnPaste.Enabled = false;
        btnPaste.Image = (Image)RS.paste;
        btnPaste.ImageTransparentColor = Color.Magenta;
        btnPaste.Name = "btnPaste";
        btnPaste.Size = new Size(34, 28);
        btnPaste.Text = "Вставить";
        btnPaste.ToolTipText = "Вставить идентификаторы из буфера обмена";
        // 
        // toolStripSeparator1
        // 
        toolStripSeparator1.Alignment = ToolStripItemAlignment.Right;
        toolStripSeparator1.Name = "toolStripSeparator1";
        toolStripSeparator1.Size = new Size(6, 33);
        // 
        // btnDeleteAll
        // 
        btnDeleteAll.Alignment = ToolStripItemAlignment.Right;
        btnDeleteAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
        btnDeleteAll.Enabled = false;
        btnDeleteAll.Image = (Image)RS.delete;
        btnDeleteAll.ImageTransparentColor = Color.Magenta;
        btnDeleteAll.Name = "btnDeleteAll";
        btnDeleteAll.Size = new Size(34, 28);
        btnDeleteAll.ToolTipText = "Удалить все";
        // 
        // btnDelete
        // 
        btnDelete.Alignment = ToolStripItemAlignment.Right;
        btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
        btnDelete.Enabled = false;
        btnDelete.Image = (Image)resources.GetObject("btnDelete.Image");
        btnDelete.ImageTransparentColor = Color.White;
        btnDelete.Name = "btnDelete";
        btnDelete.Size = new Size(34, 28);
        btnDelete.Text = "Удалить";
        btnDelete.ToolTipText = "Удалить выбранные идентификаторы";
        // 
        // btnAdd
        // 
        btnAdd.Alignment = ToolStripItemAlignment.Right;
        btnAdd.DisplayStyle = ToolStripItemDisplayStyle.Image;
        btnAdd.Image = (Image)resources.GetObject("btnAdd.Image");
        btnAdd.ImageTransparentColor = Color.White;
        btnAdd.Name = "btnAdd";
        btnAdd.Size = new Size(34, 28);
        btnAdd.Text = "Добавить";
        btnAdd.ToolTipText = "Добавить идентификатор";
        // 
        // toolStripSeparator2
        // 
        toolStripSeparator2.Alignment = ToolStripItemAlignment.Right;
        toolStripSeparator2.Name = "toolStripSeparator2";
        toolStripSeparator2.Size = new Size(6, 33);
        // 
        // btnRefresh
        // 
        btnRefresh.Alignment = ToolStripItemAlignment.Right;
        btnRefresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
        btnRefresh.Image = (Image)RS.refresh;
        btnRefresh.ImageTransparentColor = Color.Magenta;
        btnRefresh.Name = "btnRefresh";
        btnRefresh.Size = new Size(34, 28);
        btnRefresh.Text = "toolStripButton1";
        btnRefresh.ToolTipText = "Обновить значения из диапазона";
        // 
        // listObjects
        // 
        listObjects.Columns.AddRange(new ColumnHeader[] { colHeaderRequestedCode, colHeaderNumber, colHeaderIDInstrument, colHeaderRequestedType, colHeaderFoundType, colHeaderIsValid, colHeaderItemType, colHeaderNameInstrument, colHeaderComment });
        tableLayoutPanel1.SetColumnSpan(listObjects, 3);
        listObjects.Dock = DockStyle.Fill;
        listObjects.FullRowSelect = true;
        listObjects.HideSelection = false;
        listObjects.LabelEdit = true;
        listObjects.Location = new Point(0, 76);
        listObjects.Margin = new Padding(0);
        listObjects.Name = "listObjects";
        listObjects.Size = new Size(1406, 616);
        listObjects.TabIndex = 5;
        listObjects.UseCompatibleStateImageBehavior = false;
        listObjects.View = View.Details;
        // 
        // colHeaderRequestedCode
        // 
        colHeaderRequestedCode.DisplayIndex = 1;
        colHeaderRequestedCode.Text = "Код";
        colHeaderRequestedCode.Width = 130;
        // 
        // colHeaderNumber
        // 
        colHeaderNumber.DisplayIndex = 0;
        colHeaderNumber.Text = "№";
        // 
        // colHeaderIDInstrument
        // 
        colHeaderIDInstrument.Text = "ID";
        colHeaderIDInstrument.Width = 120;
        // 
        // colHeaderRequestedType
        // 
        colHeaderRequestedType.Text = "Тип кода";
        colHeaderRequestedType.Width = 100;
        // 
        // colHeaderFoundType
        // 
        colHeaderFoundType.Text = "Найденный тип кода";
        colHeaderFoundType.Width = 180;
        // 
        // colHeaderIsValid
        // 
        colHeaderIsValid.Text = "Корректный";
        colHeaderIsValid.Width = 110;
        // 
        // colHeaderItemType
        // 
        colHeaderItemType.Text = "Тип объекта";
        colHeaderItemType.Width = 120;
        // 
        // colHeaderNameInstrument
        // 
        colHeaderNameInstrument.Text = "Название";
        colHeaderNameInstrument.Width = 200;
        // 
        // colHeaderComment
        // 
        colHeaderComment.Text = "Комментарий";
        colHeaderComment.Width = 300;
        // 
        // lblListType
        // 
        lblListType.AutoSize = true;
        lblListType.Location = new Point(3, 46);
        lblListType.Margin = new Padding(3, 8, 3, 0);
        lblListType.Name = "lblListType";
        lblListType.Size = new Size(162, 20);
        lblListType.TabIndex = 6;
        lblListType.Text = "Диапазон значений:";
        // 
        // refAddress
        // 
        refAddress.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        refAddress.BackColor = SystemColors.Window;
        refAddress.Location = new Point(225, 39);
        refAddress.Margin = new Padding(0);
        refAddress.Name = "refAddress";
        refAddress.Size = new Size(919, 35);
        refAddress.TabIndex = 7;
        // 
        // ObjectRefEdit
        // 
        AutoScaleDimensions = new SizeF(9F, 20F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(tableLayoutPanel1);
        Margin = new Padding(4, 5, 4, 5);
        Name = "ObjectRefEdit";
        Size = new Size(1406, 692);
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        panel3.ResumeLayout(false);
        toolStripInstruments.ResumeLayout(false);
        toolStripInstruments.PerformLayout();
        ResumeLayout(false);
    }

    #endregion

    protected override void WndProc(ref Message m)
    {
        // Any clipboard change turns Paste on; whether the text parses is checked only when Paste
        // is clicked.
        if (m.Msg == NativeMethods.WM_CLIPBOARDUPDATE)
        {
            btnPaste.Enabled = true;
        }
        base.WndProc(ref m);
    }

    protected override void Dispose(bool disposing)
    {
        // Only the designer's component container is disposed here, before the base disposal.
        if (disposing && components is not null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
