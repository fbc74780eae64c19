/*
 * Shows filter conditions as rows of a details list, each row holding its FilterItem in Tag. One
 * row at a time is edited by a FilterEditor laid over it. Double-clicking a cell or adding a
 * condition opens the editor; hiding it, including by leaving it, commits or discards the edit
 * through EndEdit. Settings loads the rows from an IFilterSettings and, when read, writes them
 * back into that same object. Columns supplies the fields that captions and validation look up by
 * code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Список условий фильтра (настройки IFilterSettings): поле, условие, значение. Строка правится
    /// редактором FilterEditor поверх нее (двойной щелчок или "Добавить условие").
    /// </summary>
    public class FilterControl : UserControl, ISettingsControl<IFilterSettings>
    {
        /// <summary>
        /// Поле в выпадающем списке редактора: подпись колонки на языке ColumnsDisplayType.
        /// </summary>
        internal class FieldDisplayItem
        {
            private readonly FilterControl _filterControl;

            public FieldDisplayItem(BaseColumns column, FilterControl filterControl)
            {
                Column = column;
                _filterControl = filterControl;
            }

            public BaseColumns Column { get; }

            /// <summary>
            /// With no control given, the caption is taken for the default Language. A missing
            /// caption falls back to the column code.
            /// </summary>
            public override string ToString() => Column.GetCaption(_filterControl?.ColumnsDisplayType ?? default) ?? Column.Code;
        }

        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
        private readonly FilterEditor _editor = new FilterEditor { Visible = false };
        private IEnumerable<BaseColumns> _columns;
        private IFilterSettings _settings;
        private ListViewItem _editedRow;

        public FilterControl()
        {
            _list.Columns.Add("Поле", 150);
            _list.Columns.Add("Условие", 150);
            _list.Columns.Add("Значение", 300);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            var btnAdd = new Button { Text = "Добавить условие", AutoSize = true };
            var btnDelete = new Button { Text = "Удалить условие", AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btnAdd, btnDelete });
            // The editor is a child of the list, so it can be placed using the edited row's bounds
            // inside the list.
            _list.Controls.Add(_editor);
            Controls.Add(_list);
            Controls.Add(buttons);
            Size = new Size(600, 300);
            _editor.FilterControl = this;

            // A new row starts with empty cells and an empty FilterItem, and opens straight in the
            // editor on its first column. If that edit is cancelled, EndEdit removes the row.
            btnAdd.Click += (s, e) => Edit(_list.Items.Add(new ListViewItem(new[] { string.Empty, string.Empty, string.Empty }) { Tag = new FilterItem() }), 0);
            // The selected rows are copied into a list first, so removing them does not change the
            // collection being enumerated.
            btnDelete.Click += (s, e) => _list.SelectedItems.Cast<ListViewItem>().ToList().ForEach(v => _list.Items.Remove(v));
            _list.MouseDoubleClick += (s, e) =>
            {
                // Double-clicks outside any row are ignored.
                var hit = _list.HitTest(e.Location);
                if (hit.Item != null)
                    Edit(hit.Item, hit.Item.SubItems.IndexOf(hit.SubItem));
            };
            // Any hide of the editor ends the edit, whatever caused it: leaving the editor,
            // reading Settings or validating.
            _editor.VisibleChanged += (s, e) => { if (!_editor.Visible) EndEdit(); };
            _editor.Leave += (s, e) => _editor.Visible = false;
        }

        /// <summary>
        /// Язык подписей полей.
        /// </summary>
        [Browsable(false)]
        public Language ColumnsDisplayType { get; set; }

        /// <summary>
        /// Тип кэша записей, к которым применяется фильтр.
        /// </summary>
        [Browsable(false)]
        public CacheType? CacheType { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<BaseColumns> Columns
        {
            get => _columns;
            set
            {
                _columns = value;
                _editor.Columns = value;
                // Existing rows are redrawn because the field captions come from the columns.
                _list.Items.Cast<ListViewItem>().ForEach(ShowRow);
            }
        }

        /// <summary>
        /// Свойства модели данных по имени колонки (DbColumn).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<string, PropertyInfo> Model
        {
            get => _editor.Model;
            set => _editor.Model = value;
        }

        public void SetCacheType(CacheType cacheType) => CacheType = cacheType;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IFilterSettings Settings
        {
            get
            {
                // Hiding the editor first ends any open edit, so the pending change is in the rows
                // before they are read.
                _editor.Visible = false;
                // The rows are written into the settings object that was set, leaving out rows
                // without a field name. With no settings set, null is returned and the rows are
                // not saved anywhere.
                if (_settings != null)
                    _settings.FilterItems = Items.Where(v => v.FieldName.Is()).ToArray();
                return _settings;
            }
            set
            {
                _settings = value;
                // Each FilterItem becomes one row with the item in Tag. A null value or null
                // FilterItems gives an empty list.
                _list.Items.Clear();
                (value?.FilterItems ?? new FilterItem[0]).ForEach(v => ShowRow(_list.Items.Add(new ListViewItem(new[] { string.Empty, string.Empty, string.Empty }) { Tag = v })));
            }
        }

        public object GetValue() => Settings;

        public void SetValue(object value) => Settings = value as IFilterSettings;

        /// <summary>
        /// У каждого условия известное поле, а значение задано, если условие его требует.
        /// Первое неверное условие выделяется, выводится предупреждение.
        /// </summary>
        public bool IsFilterValid()
        {
            // Any open edit is ended first, so the items being checked are current.
            _editor.Visible = false;
            foreach (ListViewItem row in _list.Items)
            {
                var item = (FilterItem)row.Tag;
                var column = FindColumn(item.FieldName);
                // A field is unknown when no column has its code, which is true of every row while
                // Columns is null. A value is required for every condition except NullEmpty and
                // NotNullEmpty.
                var error = column == null ? $"Поле \"{item.FieldName}\" недоступно для фильтра"
                    : item.Values.HasNothing() && item.Condition != FilterConditions.NullEmpty && item.Condition != FilterConditions.NotNullEmpty ? $"Не задано значение условия для поля \"{row.Text}\""
                    : null;
                if (error == null)
                    continue;
                // Only the first failing row is selected and reported; the rows after it are not
                // checked.
                row.Selected = true;
                row.EnsureVisible();
                MessageBox.ShowWarning(error);
                return false;
            }
            return true;
        }

        private IEnumerable<FilterItem> Items => _list.Items.Cast<ListViewItem>().Select(v => (FilterItem)v.Tag);

        private BaseColumns FindColumn(string fieldName) => _columns?.FirstOrDefault(v => v.Code.EqualsInvariant(fieldName));

        private void ShowRow(ListViewItem row)
        {
            var item = (FilterItem)row.Tag;
            var column = FindColumn(item.FieldName);
            // A field with no known column is shown by its raw name.
            row.SubItems[0].Text = column == null ? item.FieldName : new FieldDisplayItem(column, this).ToString();
            // The condition is shown only once a field has been chosen, so a new empty row shows
            // blank cells.
            row.SubItems[1].Text = item.FieldName.Is() ? item.Condition.GetEnumDescription() : string.Empty;
            row.SubItems[2].Text = item.Value;
        }

        private void Edit(ListViewItem row, int column)
        {
            _editedRow = row;
            _editor.Reset();
            _editor.SetFilterItem((FilterItem)row.Tag);
            // The editor spans the list's whole client width at the row's position and keeps its
            // own height.
            _editor.Bounds = new Rectangle(row.Bounds.X, row.Bounds.Y, _list.ClientSize.Width, _editor.Height);
            _editor.Editing = true;
            _editor.Visible = true;
            // A click past the last cell gives subitem index -1, which is turned into the first
            // editor part here.
            _editor.SetFocus(Math.Max(column, 0));
        }

        /// <summary>
        /// Отмененная новая строка удаляется; принятая правка показывается в строке.
        /// </summary>
        private void EndEdit()
        {
            // _editedRow is cleared before the editor is read, so a second hide that reaches here
            // returns at once.
            var row = _editedRow;
            _editedRow = null;
            if (row == null)
                return;
            var item = _editor.GetFilterItem();
            _editor.Editing = false;
            // A null item means the edit was not accepted. A row whose stored item still has no
            // field name is treated as new and removed; an existing row keeps its previous item.
            if (item == null && ((FilterItem)row.Tag).FieldName.IsNone())
                _list.Items.Remove(row);
            else if (item != null)
            {
                row.Tag = item;
                ShowRow(row);
            }
        }
    }
}
