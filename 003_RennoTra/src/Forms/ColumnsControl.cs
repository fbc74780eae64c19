/*
 * A WinForms control for choosing which fields a command outputs: a tree of available fields on
 * the left and an ordered list of selected fields on the right. Items move between them through
 * buttons, right-click and delete, or all at once. The Settings property binds a settings object,
 * casting it to several optional interfaces, and its getter writes the UI state back. ResetLists
 * rebuilds both views from _allFields and _fields.SelectedFields. Named column sets are kept as
 * JSON per form and settings type, and a worksheet range address can supply the selection instead
 * of manual picks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;
using Newtonsoft.Json;
using Worksheet = NetOffice.ExcelApi.Worksheet;
using MessageBox = RennoTra.UI.MessageBox;
using DialogResult = RennoTra.UI.DialogResult;

namespace RennoTra.Forms
{
	internal partial class ColumnsControl : UserControl, ISettingsControl<ICommandSettings>, IValueControl, IWorksheet, IControlWithValidator
	{
		private class FieldsValidator : ISettingValidator<IFieldsSettings>, ISettingValidator
		{
			/// <summary>
			/// Succeeds only when the settings object exists and has at least one selected field;
			/// otherwise it returns the message text and false.
			/// </summary>
			public bool TryValidate(IFieldsSettings value, out string errMesage)
			{
				if (value != null && value.SelectedFields.HasAny())
				{
					errMesage = null;
					return true;
				}
				errMesage = "Поля не выбраны";
				return false;
			}

			public bool Required { get; set; }
		}

		/// <summary>
		/// A single static instance serves every control; its only state is the Required flag.
		/// </summary>
		private static readonly FieldsValidator _fieldsValidator = new FieldsValidator();

		public ColumnsControl()
		{
			InitializeComponent();

			// Every user-driven move goes through MoveFromUI, so the address link is cleared
			// before the lists change.
			listSelected.Delete += () => MoveFromUI(() => MoveToAvailable());
			listSelected.OnRightClick += (s, item) => MoveFromUI(() => MoveToAvailable(item: item));
			columnsTree1.OnRightClick += (s, item) => MoveFromUI(() => MoveToSelected(MoveItems.ByRightClick, node: item));
			btnAdd.Click += (s, a) => MoveFromUI(() => MoveToSelected(MoveItems.Selected));
			btnRemove.Click += (s, a) => MoveFromUI(() => MoveToAvailable());
			btnAddAll.Click += (s, a) => MoveFromUI(() => MoveToSelected(MoveItems.All));
			btnRemoveAll.Click += (s, a) => MoveFromUI(() => MoveToAvailable(all: true));
			btnUp.Click += (s, a) => MoveFromUI(listSelected.MoveUp);
			btnDown.Click += (s, a) => MoveFromUI(listSelected.MoveDown);
			listSelected.OnOrderChanged += () => SetNewColset();
			// This handler is attached before SelectedIndex is set below, so choosing DEFAULT_SET
			// there already runs EnableColsetButtons.
			cbFieldSets.SelectedIndexChanged += (s, a) => EnableColsetButtons();
			btnSaveColSet.Click += (s, a) => SaveColSet();
			btnDelColSet.Click += (s, a) => DelColSet();
			AddressRefEdit.AddressChanged += (s, a) => AddressChanged();
			AddressRefEdit.Enter += (s, a) => InitAddressValues();
			_animateTimer.OnTick += SetLoadingPhase;
			llFieldsDictionary.Click += (s, a) => RunFieldsCommand();

			cbColStyle.FillCombo<HeaderTypes>(null);
			// The handler is attached before SelectedIndex = 0 so that UpdateDisplayMember pushes
			// the initial header type to the tree and the list.
			cbColStyle.SelectedIndexChanged += (s, a) => UpdateDisplayMember();
			cbColStyle.SelectedIndex = 0;
			cbFieldSets.SelectedIndex = DEFAULT_SET;

			DoubleBuffered = true;
			// The designer heights are captured here so ColsetsVisible and HeaderButtonsVisible
			// can restore them after a row has been collapsed to zero.
			_defaultColsetsHeight = tlpMain.RowStyles[1].Height;
			_defaultHeaderButtonsHeight = tlpAdditional.RowStyles[0].Height;
			// Captured on the constructing UI thread; the background loading continuation runs on
			// it so that it can touch controls.
			_taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
		}

		public HeaderCaseEnum HeaderCase
		{
			get
			{
				// If neither the upper nor the lower button is checked, the result is Default.
				if (CaseToUpperRadioButton.Checked)
					return HeaderCaseEnum.ToUpper;

				if (CaseToLowerRadioButton.Checked)
					return HeaderCaseEnum.ToLower;

				return HeaderCaseEnum.Default;
			}
			set
			{
				CaseToUpperRadioButton.Checked = value == HeaderCaseEnum.ToUpper;
				CaseToLowerRadioButton.Checked = value == HeaderCaseEnum.ToLower;
				CaseNotChangeRadioButton.Checked = value == HeaderCaseEnum.Default;
			}
		}

		public bool UseTips
		{
			get { return TipsYesRadioButton.Checked; }
			set
			{
				TipsYesRadioButton.Checked = value;
				TipsNoRadioButton.Checked = !value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IUniversalFieldsProvider FieldsProvider
		{
			get { return _fieldsProvider; }
			set
			{
				// SetImplementedSettings can hide the link again when the settings have no second
				// command type.
				llFieldsDictionary.Visible = value != null;
				llFieldsDictionary.Enabled = value != null;
				_fieldsProvider = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Action FieldsCommand { get; set; }

		[Browsable(false)]
		public InputSource CodesSource { get; set; }

		/// <summary>
		/// The manual flag is set only while the combo has focus, so programmatic changes leave it
		/// false and SetImplementedSettings may still apply the stored header type.
		/// </summary>
		void UpdateDisplayMember() { columnsTree1.DisplayMember = DisplayMember; listSelected.DisplayMember = DisplayMember; if (cbColStyle.ContainsFocus) _displayMemberManuallyChanged = true; }
		
		[Browsable(false)]
		public HeaderTypes DisplayMember
		{
			// The combo index is cast straight to HeaderTypes, so the items filled by FillCombo
			// must follow the enum's value order.
			get { return (HeaderTypes)cbColStyle.SelectedIndex; }
			set { cbColStyle.SelectedIndex = (int)value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ColsetsVisible
		{
			get { return tlpMain.RowStyles[1].Height != 0; }
			// A row height of zero hides the column-set row; true restores the height recorded in
			// the constructor.
			set { tlpMain.RowStyles[1].Height = value ? _defaultColsetsHeight : 0; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool HeaderButtonsVisible
		{
			get { return tlpAdditional.RowStyles[0].Height != 0; }
			// Rows 0 (tips) and 1 (case) of tlpAdditional are shown or hidden together.
			set { tlpAdditional.RowStyles[0].Height = value ? _defaultHeaderButtonsHeight : 0; tlpAdditional.RowStyles[1].Height = value ? _defaultHeaderButtonsHeight : 0; }
		}

		/// <summary>
		/// True once the hosting form is gone or being disposed; the asynchronous callbacks check
		/// it before they touch the UI.
		/// </summary>
		public bool Terminating => ParentForm == null || ParentForm.Disposing || Parent.IsDisposed;

		public void SetFields(IEnumerable<BaseColumns> allFields)
		{
			SetFields(allFields, null);
		}

		/// <summary>
		/// Добавление полей в колонки; resetSelected - выбранными становятся поля по умолчанию
		/// </summary>
		public void SetFields(IEnumerable<BaseColumns> allFields, bool resetSelected)
		{
			// Calls the one-argument overload, which passes null display fields, and then replaces
			// the selection with the defaults if asked.
			SetFields(allFields);
			if (resetSelected)
				SetDefaultSelected();
		}

		/// <summary>
		/// Добавление полей в колонки
		/// </summary>
		/// <param name="allFields">Все доступные поля</param>
		/// <param name="displayFields">Поля, которые будут отображены в интерфейсе</param>
		public void SetFields(IEnumerable<BaseColumns> allFields, IEnumerable<BaseColumns> displayFields = null)
		{
			// Column sets need a BaseNonmodalForm to locate their file, so under any other parent
			// the set controls stay disabled.
			if (!(ParentForm is BaseNonmodalForm))
			{
				cbFieldSets.Enabled = false;
				btnDelColSet.Enabled = false;
				btnSaveColSet.Enabled = false;
			}

			if (allFields == null)
				return;

			// Adds group nodes, sorts by Order and renumbers Order consecutively from zero; for
			// example orders 5, 2, 9 become 0, 1, 2 in that sorted sequence.
			IEnumerable<BaseColumns> SetNewOrder()
				=> allFields.TryAddGroupNodes()
					.OrderBy(f => f.Order)
					.ForEach((col, index) => col.Order = index)
					.ToList();

			_allFields = SetNewOrder().Select(f => new FilteredColumnsList.ListItem(f)).ToList();
			// Explicit display fields are sorted but not renumbered; without them _displayFields
			// is the same list instance as _allFields.
			_displayFields = displayFields?
				.TryAddGroupNodes()
				.OrderBy(f => f.Order)
				.Select(f => new FilteredColumnsList.ListItem(f)).ToList() ?? _allFields;
			_origDisplayFields = (displayFields ?? SetNewOrder()).ToList();

			// Bound settings with an empty selection are filled with the default and required
			// fields before the lists are built.
			if (_fields?.SelectedFields.HasNothing() == true)
				SetDefaultSelectedFieldsToSettings();

			EnableAllButtons();
			ResetLists(ListType.Both, updateBy: ColumnsTree.UpdateBy.Load);

			LoadColSets();
		}

		/// <summary>
		/// Stores the columns loaded in the background and applies them through OnLoadFields.
		/// </summary>
		private void OnFieldsLoaded(IEnumerable<BaseColumns> columns)
		{
			LoadedFields = columns;
			OnLoadFields();
		}

		private void SetDefaultSelectedFieldsToSettings()
		{
			// Defaults are fields marked IsDefault or Required, stored as full codes.
			if (_fields != null)
				_fields.SelectedFields = _allFields?.Where(f => f.IsDefault || f.Required).Select(f => f.GetFullCode()).ToArray();
		}

		private IEnumerable<BaseColumns> AvailWithoutSelected()
			=> _origDisplayFields?.Where(v => !listSelected.Items.Any(s => s.Code == v.Code))
				?? Enumerable.Empty<FilteredColumnsList.ListItem>();

		private void MoveToAvailable(bool all = false, FilteredColumnsList.ListItem item = null)
		{
			CodesSource = InputSource.UI;
			// For a bulk move both views are hidden so they don't repaint per item; they are shown
			// again after the loop.
			if (all)
				SwitchListsVisible(false);
			// Required items are filtered out of the candidates; a right-clicked item replaces
			// this filtered list entirely.
			List<FilteredColumnsList.ListItem> list = (all ? listSelected.Items : listSelected.SelectedItems).Where(v => !v.Required).ToList();
			if (item != null)
				list = new[] { item }.ToList();
			list.ForEach(delegate (FilteredColumnsList.ListItem v)
			{
				listSelected.Remove(v);
				columnsTree1.AddByCode(v.Content.GetFullCode(), ColumnsTree.UpdateBy.Manually);
			});
			SwitchListsVisible(true);
			// Any change marks the current column set as modified.
			SetNewColset();
		}

		private void MoveToSelected(MoveItems moveItems, int index = -1, bool dropped = false, ColumnsTree.ColumnsTreeNode node = null)
		{
			if (moveItems == MoveItems.All)
				SwitchListsVisible(false);
			else if (index == -1 && !dropped)
				index = listSelected.ListBox.SelectedIndices.Count > 0 ? listSelected.ListBox.SelectedIndices[listSelected.ListBox.SelectedIndices.Count - 1] : 0;

			// The values in the linked range are used only by the OnSheet mode, which picks the
			// leaves whose code appears there, plus the required leaves.
			var onForm = AddressRefEdit.Values?.ToHashSetInvariant() ?? new HashSet<string>();
			var toMove = (moveItems switch
			{
				MoveItems.Selected => columnsTree1.SelectedColumnsNodes,
				MoveItems.OnSheet => columnsTree1.FullTree.Values.Where(v => v.IsLeaf && (onForm.Contains(v.Content.Code) || v.Content.Required)),
				MoveItems.All => columnsTree1.AllColumnsNodes,
				MoveItems.ByRightClick => node.GetAllLeafNodes(),
				_ => throw new ArgumentException("Ошибка в MoveToSelected: неизвестный тип MoveItems"),
			}).ToArray();
			// New items go just after the last selected item, or at the end if nothing is
			// selected; with selected indices 2 and 5 they are inserted at 6, 7 and so on.
			var lastSelectedIndex = listSelected.ListBox.GetSelectedIndices().Length == 0
				? listSelected.ListBox.Items.Count
				: listSelected.ListBox.GetSelectedIndices().Last() + 1;
			listSelected.ListBox.SelectedIndices.Clear();
			var wasEmpty = listSelected.ListBox.Items.Count == 0;
			toMove.ForEach((v, i) =>
			{
				columnsTree1.Remove(v, moveItems == MoveItems.OnSheet ? ColumnsTree.UpdateBy.ColSet : ColumnsTree.UpdateBy.Manually);
				// Into an empty list items are appended in order, and each one that AddItem
				// accepts is selected at position i.
				if (wasEmpty)
				{
					if (listSelected.AddItem(new FilteredColumnsList.ListItem(v.Content)))
					{
						listSelected.ListBox.SelectedIndices.Add(i);
					}
				}
				else
				{
					// When dropped, item i lands at index + 1 + i, so a drop at 3 gives 4, 5, 6;
					// otherwise it lands at lastSelectedIndex + i.
					var newIndex = dropped
					? listSelected.ListBox.Items.Count == 0 ? 0 : index + 1 + i
					: lastSelectedIndex + i;
					listSelected.AddBySelected(new FilteredColumnsList.ListItem(v.Content), newIndex);
				}

			}).ToList();
			SwitchListsVisible(true);
			SetNewColset();
		}

		private void SwitchListsVisible(bool visible)
		{
			columnsTree1.Visible = visible;
			listSelected.Visible = visible;
		}

		private void MoveFromUI(Action action)
		{
			CodesSource = InputSource.UI;
			// The flag stops AddressChanged from rebuilding the lists while the address is being
			// cleared, and it must be reset before the action runs.
			_ignoreAddressChanged = true;
			AddressRefEdit.Address = null;
			_ignoreAddressChanged = false;
			action();
		}

		public void SetDefaultSelected()
		{
			btnDelColSet.Enabled = false;
			btnSaveColSet.Enabled = false;
			SetDefaultSelectedFieldsToSettings();
			// Rebuilds both views from the default selection just written to the settings.
			MoveFromUI(() => ResetLists(ListType.Both, updateBy: ColumnsTree.UpdateBy.ColSet));
		}

		private void EnableColsetButtons()
		{
			// Index 0 is the new-set entry, 1 is the default set and every later index is a named
			// set; code that sets SelectedIndex also passes through here.
			switch (cbFieldSets.SelectedIndex)
			{
				case NEW_SET:
					btnDelColSet.Enabled = false;
					btnSaveColSet.Enabled = false;
					break;
				case DEFAULT_SET:
					SetDefaultSelected();
					break;
				default:
					btnDelColSet.Enabled = true;

					//Если settings не null, очищаем SelectedFields, так как он сейчас не подходит ни под один набор
					if (_fields != null)
						_fields.SelectedFields = null;

					// The combo text is the set name used as the key into _colSets.
					MoveFromUI(() => LoadColSet(cbFieldSets.Text));

					break;
			}
		}

		/// <summary>
		/// Returns null if the dialog is cancelled or the name already exists.
		/// </summary>
		private string EnterSetName()
		{
			using var frm = new QueryValueMsgBox
			{
				TextMessage = "Введите наименование набора колонок"
			};

			if (frm.ShowDialog(Handle.ToInt32()) != DialogResult.OK)
				return null;

			var setName = frm.Value.ToString();
			if (_colSets.ContainsKey(setName))
			{
				MessageBox.ShowWarning("Набор " + setName + " уже существует");
				return null;
			}
			return setName;
		}

		private void LoadColSets()
		{
			if (_fields == null || ParentForm is not BaseNonmodalForm form)
				return;

			// The primary file is named after the form caption and the settings type; a file named
			// after the settings type alone is tried as a fallback.
			var path = form.EfirContainer.AppFolders.GetFormSettingsFilePath(GetColsetsName());
			if (!File.Exists(path))
			{
				path = form.EfirContainer.AppFolders.GetFormSettingsFilePath(_fields.GetType().Name);
				if (!File.Exists(path))
					return;
			}

			try
			{
				var loaded = JsonConvert.DeserializeObject<ColSets>(File.ReadAllText(path));

				// Set names are added to the combo without duplicates.
				loaded.Select(v => v.Key).ForEach(f =>
				{
					if (!cbFieldSets.Items.Contains(f))
						cbFieldSets.Items.Add(f);
				});

				// When fields and a selection are available, each stored code that matches a
				// field's Code is converted to that field's full code, other entries are kept
				// unchanged, and the result is saved under the primary name.
				if (_allFields.HasAny() && _fields?.SelectedFields.HasAny() == true)
				{
					_colSets.Clear();
					foreach (var pair in loaded)
					{
						var fld = new List<string>();
						foreach (var field in pair.Value)
						{
							var _field = _allFields.FirstOrDefault(f => f.Code == field);
							if (_field != null)
								fld.Add(_field.GetFullCode());
							else
								fld.Add(field);
						}
						_colSets.Add(pair.Key, fld.ToArray());
					}
					SaveColSets();

					// A selection that differs from the defaults first switches to the new-set
					// entry.
					if (!_fields.SelectedFields.SequenceEqual(_allFields.Where(f => f.IsDefault || f.Required).Select(f => f.GetFullCode()).ToArray()))
						cbFieldSets.SelectedIndex = NEW_SET;

					// Index i + 2 skips the two fixed entries, which assumes the combo lists the
					// named sets in _colSets order; selecting a set here runs EnableColsetButtons,
					// which reloads that set.
					_colSets.ForEach((colSet, i) =>
					{
						if (_fields.SelectedFields.SequenceEqual(colSet.Value))
							cbFieldSets.SelectedIndex = i + 2;
					}).ToList();
				}
				else
					_colSets = loaded;
			}
			catch
			{
				//Ломающийся набор удалять не будем, вдруг дело в правках - отправляем пользователя исправлять
			}
		}

		private void DelColSet()
		{
			// Only named sets present in the dictionary can be deleted; switching back to the
			// default set afterwards resets the selection through EnableColsetButtons.
			if (!_colSets.ContainsKey(cbFieldSets.Text))
				return;
			_colSets.Remove(cbFieldSets.Text);
			cbFieldSets.Items.RemoveAt(cbFieldSets.SelectedIndex);
			SaveColSets();
			cbFieldSets.SelectedIndex = DEFAULT_SET;
		}

		/// <summary>
		/// Needs both ParentForm and _fields to be non-null.
		/// </summary>
		private string GetColsetsName() => ParentForm.Text + '_' + _fields.GetType().Name;

		private void SaveColSet()
		{
			if (_fields == null)
				return;

			var fields = listSelected.Items.Select(i => i.GetFullCode()).ToArray();
			// On the new-set entry the user names the set, and selecting the appended item loads
			// it; on a named set its contents are overwritten; on the default set nothing happens.
			if (cbFieldSets.SelectedIndex == 0)
			{
				var setName = EnterSetName();
				if (setName.IsNone())
					return;

				_colSets.Add(setName, fields);
				SaveColSets();
				cbFieldSets.Items.Add(setName);
				cbFieldSets.SelectedIndex = cbFieldSets.Items.Count - 1;
			}
			else if (_colSets.ContainsKey(cbFieldSets.Text))
			{
				_colSets[cbFieldSets.Text] = fields;
				SaveColSets();
			}
		}

		private void SaveColSets()
		{
			if (ParentForm is not BaseNonmodalForm form)
				return;

			try
			{
				// The whole dictionary is rewritten as JSON each time; a write failure is
				// swallowed.
				File.WriteAllText(form.EfirContainer.AppFolders.GetFormSettingsFilePath(GetColsetsName()), JsonConvert.SerializeObject(_colSets));
			}
			catch
			{ //Файл занят другим пользователем - ничего сделать не можем
			}
		}

		private void LoadColSet(string setName)
		{
			// Unknown names are ignored; filters are cleared so that every field of the loaded set
			// is visible after the rebuild.
			if (!_colSets.TryGetValue(setName, out var set))
				return;

			_fields.SelectedFields = set;

			columnsTree1.ClearFilter();
			listSelected.ClearFilter();
			ResetLists(ListType.Both, updateBy: ColumnsTree.UpdateBy.ColSet);
		}

		private void SetNewColset()
		{
			// Setting NEW_SET fires EnableColsetButtons, which disables both buttons, so the save
			// button has to be enabled afterwards; a named set stays selected so that saving
			// overwrites it.
			if (cbFieldSets.SelectedIndex == DEFAULT_SET)
				cbFieldSets.SelectedIndex = NEW_SET;
			btnSaveColSet.Enabled = true;
		}

		#region ControlWithValidation

		/// <summary>
		/// Reading Settings first writes the current list back into the settings object.
		/// </summary>
		public bool IsValueCorrect()
		{
			if (Settings is not IFieldsSettings fields)
				return false;
			return fields.SelectedFields.HasAny();
		}

		public bool IsAddressCorrect()
		{
			return AddressRefEdit.ValidateAddress();
		}

		public ISettingValidator Validator { get { return _fieldsValidator; } }

		#endregion

		#region IValueControl

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IEnumerable<BaseColumns> LoadedFields { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool NoDefaults { get; set; }

		private void OnLoadFields()
		{
			if (LoadedFields == null)
				return;

			// Skips the work if the form closed while loading was under way.
			if (Terminating)
				return;

			SetColumnsLoadingState(false);

			SetFields(LoadedFields);
			// Re-binding the settings runs the setter again now that _allFields is filled, so
			// defaults and field corrections can apply.
			Settings = _fields;
			LoadedFields = null;
		}

		private void RunFieldsCommand()
		{
			// An explicitly assigned command takes precedence over the provider.
			if (FieldsCommand != null)
			{
				FieldsCommand.Invoke();
				return;
			}

			if (_fieldsProvider != null && _fields?.CommandTypes.Item2 != null)
				_fieldsProvider.RunFieldsCommand(_fields.CommandTypes);
		}

		private bool TryCorrectFields(string[] fields, out string[] corrected)
		{
			corrected = null;
			if (_allFields == null)
				return false;

			// Unknown names are found case-insensitively against both Code and NameRus; for ["A",
			// "x"] with only A known, "x" is reported and corrected becomes ["A"].
			var wrongFields = fields.Except(_allFields.Select(v => v.Code).Concat(_allFields.Select(v => v.NameRus)), StringComparer.InvariantCultureIgnoreCase).ToArray();
			// Returns false, leaving corrected null, when no fields are loaded or every name is
			// known.
			if (wrongFields.HasNothing())
				return false;

			MessageBox.ShowWarning($"Поля {wrongFields.Join(", ")} больше недоступны для выбора");

			corrected = fields.Except(wrongFields).ToArray();
			return true;
		}

		public Task<IEnumerable<BaseColumns>> LoadColumnsInBackgroundAsync<T>(Func<BaseColumns, bool> filter = null) => LoadColumnsInBackgroundAsync(typeof(T), filter);

		public Task<IEnumerable<BaseColumns>> LoadColumnsInBackgroundAsync(Type type, Func<BaseColumns, bool> filter = null)
		{
			SetColumnsLoadingState(true);
			// The provider call runs on the thread pool while the continuation runs on the UI
			// scheduler; a fault stops the spinner and yields null without rethrowing.
			return Task.Run(async () => await _fieldsProvider.GetFieldsAsync(type))
				.ContinueWith(t =>
				{
					if (t.IsFaulted)
					{
						if (!Terminating)
							SetColumnsLoadingState(false);
						return null;
					}
					var result = (filter == null ? t.Result : t.Result.Where(filter)).ForEach(v =>
					{
						// With NoDefaults the IsDefault flags are cleared, so the default
						// selection falls back to required fields only.
						if (NoDefaults)
							v.IsDefault = false;
					});
					OnFieldsLoaded(result);
					return result;
				}, _taskScheduler);
		}

		public void SetColumnsLoadingState(bool loading)
		{
			if (loading)
			{
				_animateTimer.Start();
				return;
			}

			_animateTimer.Stop();
			// Stopping restores the normal group caption that the spinner ticks replace.
			groupAvailable.Text = DEFAULT_AVAILABLE_TEXT;
		}

		private void SetLoadingPhase(string phase)
		{
			// Timer tick callback; it stops the timer once the form is closing instead of updating
			// a disposed control.
			if (Terminating)
			{
				_animateTimer.Stop();
				return;
			}

			groupAvailable.Text = "Доступные поля загружаются " + phase;
		}

		public object GetValue()
		{
			return Settings;
		}

		public void SetValue(object value)
		{
			// A value that is not an ICommandSettings binds null.
			Settings = value as ICommandSettings;
		}

		#endregion

		#region ISettingsControl

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ICommandSettings Settings
		{
			get
			{
				// Each UI option is written only into the interfaces the bound object implements;
				// the result is null if it does not implement IFieldsSettings.
				if (_headerCase != null)
					_headerCase.HeaderCase = HeaderCase;
				if (_withTooltips != null)
					_withTooltips.WithTooltips = UseTips;
				if (_headerType != null)
					_headerType.HeaderType = (HeaderTypes)cbColStyle.SelectedIndex;
				if (_fields != null)
				{
					// Selected fields are stored as plain codes, and the address is stored only
					// while a worksheet is attached.
					_fields.SelectedFields = listSelected.Items.Select(i => i.Code).ToArray();
					if (Worksheet != null)
						_fields.SelectedFieldsAddress = AddressRefEdit.Address;
				}

				return _fields;
			}
			set
			{
				// Any of these casts may yield null; later steps check each one separately.
				_fields = value as IFieldsSettings;
				_withTooltips = value as IWithTooltips;
				_headerType = value as IHeaderType;
				_headerCase = value as IHeaderCase;

				// Settings are applied to the controls before the lists are rebuilt and before
				// unused rows are hidden.
				SetImplementedSettings();
				ResetLists(ListType.Both, updateBy: ColumnsTree.UpdateBy.Load);
				HideNotImplementedSettings();

				LoadColSets();
			}
		}

		#endregion

		/// <summary>
		/// Ссылка на рабочий лист
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Worksheet Worksheet
		{
			get => AddressRefEdit.Worksheet;
			set
			{
				// The address editor is usable only while a worksheet is attached.
				AddressRefEdit.Enabled = value != null;
				AddressRefEdit.Worksheet = value;
			}
		}

		private void EnableAllButtons()
		{
			// The designer starts these buttons disabled; SetFields enables them once fields
			// exist.
			btnAdd.Enabled = true;
			btnAddAll.Enabled = true;
			btnRemove.Enabled = true;
			btnRemoveAll.Enabled = true;
			btnUp.Enabled = true;
			btnDown.Enabled = true;
		}

		private void SetImplementedSettings()
		{
			var appSettings = (ParentForm as BaseNonmodalForm)?.EfirContainer.AppSettings;
			appSettings ??= (ParentForm as GenericFieldsFormEx)?.EfirContainer.AppSettings;

			// The value comes from the settings, then from the application default, then from a
			// hard default.
			if (_withTooltips != null)
				UseTips = _withTooltips.WithTooltips ?? appSettings?.WithTooltipsDefault ?? false;

			// A header type that the user picked by hand is not overwritten.
			if (_headerType != null && !_displayMemberManuallyChanged)
				DisplayMember = _headerType.HeaderType ?? appSettings?.HeaderTypeDefault ?? HeaderTypes.TechCodes;

			if (_headerCase != null)
				HeaderCase = _headerCase.HeaderCase ?? appSettings?.HeaderCaseDefault ?? HeaderCaseEnum.Default;

			if (_fields?.CommandTypes.Item2 == null)
				llFieldsDictionary.Visible = false;

			// With a stored address the range becomes the source; unavailable fields are only
			// warned about and are left in the selection.
			if (_fields?.SelectedFieldsAddress.Is() == true)
			{
				CodesSource = InputSource.Range;
				AddressRefEdit.Address = _fields.SelectedFieldsAddress;
				TryCorrectFields(_fields.SelectedFields, out _);
				return;
			}
			else if (_fields != null && _allFields.HasAny())
			{
				// An empty selection takes default and required fields by DbColumn; otherwise
				// unavailable fields are removed.
				if (_fields.SelectedFields.HasNothing())
					_fields.SelectedFields = _allFields.Where(v => v.IsDefault || v.Required).Select(v => v.DbColumn).ToArray();
				else if (TryCorrectFields(_fields.SelectedFields, out var corrected))
					_fields.SelectedFields = corrected;
			}

			CodesSource = InputSource.UI;
		}

		/// <summary>
		/// Rows are collapsed to zero height only when a fields settings object is bound; this
		/// method never restores them.
		/// </summary>
		private void HideNotImplementedSettings()
		{
			if (_headerType == null && _fields != null)
				tlpMain.RowStyles[0].Height = 0;

			if (_withTooltips == null && _headerType == null && _fields != null)
				tlpAdditional.RowStyles[0].Height = 0;

			if (Worksheet == null && _fields != null)
				tlpAdditional.RowStyles[2].Height = 0;

			if (_headerCase == null && _fields != null)
				tlpAdditional.RowStyles[1].Height = 0;

			if (_withTooltips == null && Worksheet == null && _headerCase == null && _fields != null)
			{
				tlpMain.RowStyles[2].Height = 0;
				accordionControl1.Visible = false;
			}
		}

		private void AddressChanged()
		{
			// Skipped while MoveFromUI clears the address; a non-empty address has already been
			// applied by InitAddressValues.
			if (_ignoreAddressChanged || !InitAddressValues())
				return;
			if (AddressRefEdit.Address.IsNone())
			{
				// A cleared address hands control back to the UI and rebuilds the lists from the
				// current settings.
				CodesSource = InputSource.UI;
				columnsTree1.Focus();
				columnsTree1.ClearFilter();
				ResetLists(ListType.Both, updateBy: ColumnsTree.UpdateBy.Address);
			}
		}

		private bool InitAddressValues()
		{
			columnsTree1.ClearFilter();
			// The source is switched to Range even when no settings are bound and false is
			// returned.
			CodesSource = InputSource.Range;

			if (_fields == null)
				return false;

			if (AddressRefEdit.Address.Is())
			{
				// The range values become the selection directly.
				_fields.SelectedFields = AddressRefEdit.Values;

				columnsTree1.ClearFilter();
				listSelected.ClearFilter();
				ResetLists(ListType.Both, updateBy: ColumnsTree.UpdateBy.Address);
			}
			return true;
		}

		public void ResetLists(ListType listType, ColumnsTree.UpdateBy updateBy)
		{

			if (listType != ListType.Available)
			{
				listSelected.Clear();
				// Without bound settings the selected list shows the default and required display
				// fields.
				var displayFields = _displayFields?.Where(v => v.IsDefault || v.Required);
				if (_fields != null && _allFields != null)
					displayFields = _fields.SelectedFields?.Select(v => _allFields.FirstOrDefault(f => (f.Content is not BaseTreeColumns t || t.IsLeaf) && f.IsEqualSetting(v)))
						.Concat(_allFields.Where(f => f.Required)).Distinct().NoNulls();
				listSelected.SetData(displayFields);
			}

			if (listType != ListType.Selected)
				if (updateBy == ColumnsTree.UpdateBy.Load)
					columnsTree1.SetData(_origDisplayFields, AvailWithoutSelected().Select(f => f.GetFullCode()).ToHashSet());
				else
					columnsTree1.UpdateTree(AvailWithoutSelected(), updateBy);
		}
	}
}
