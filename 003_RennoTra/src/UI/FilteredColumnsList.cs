/*
 * Column list with a text filter over it. Items holds the full ordered list, and ListBox shows
 * only the entries whose header for DisplayMember contains the filter text. ShowItems rebuilds the
 * ListBox from Items whenever the filter timer fires, DisplayMember changes or Items changes.
 * Because the rebuild drops the selection, the methods that reorder or insert reselect their items
 * afterwards. ListBox row indexes are converted to Items positions through ItemsIndex, because the
 * filter can hide entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.UI.Controls;

namespace RennoTra.UI
{
    /// <summary>
    /// Упорядоченный список выбранных колонок с фильтром по тексту: перемещение вверх/вниз,
    /// удаление клавишей Delete, правый щелчок по записи, перетаскивание внутри списка (AllowSelfDrop).
    /// </summary>
    public class FilteredColumnsList : UserControl
    {
        /// <summary>
        /// Запись списка: копия колонки с доступом к исходной колонке (Content).
        /// </summary>
        public class ListItem : BaseColumns
        {
            public ListItem(BaseColumns content)
            {
                Content = content;
                // Each public, readable and writable, non-indexed property of BaseColumns is
                // assigned from content, so the item shows the same headers and codes. Content
                // keeps the reference to the original.
                foreach (var property in typeof(BaseColumns).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                    property.SetValue(this, property.GetValue(content));
            }

            public BaseColumns Content { get; }
        }

        private readonly TimerTextBox _filter = new TimerTextBox { Dock = DockStyle.Top, FilterEmptyText = "Фильтр", BackColor = SystemColors.ControlLightLight };
        private HeaderTypes _displayMember;

        public event Action Delete;
        public event Action<object, ListItem> OnRightClick;
        public event Action OnOrderChanged;

        public FilteredColumnsList()
        {
            ListBox = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended, IntegralHeight = false, FormattingEnabled = true };
            Controls.Add(ListBox);
            Controls.Add(_filter);
            // The row object stays the ListItem. Only the displayed text comes from GetHeader for
            // the current DisplayMember.
            ListBox.Format += (s, e) => e.Value = ((ListItem)e.ListItem).GetHeader(DisplayMember);
            ListBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Delete) Delete?.Invoke(); };
            ListBox.MouseUp += (s, e) =>
            {
                var index = ListBox.IndexFromPoint(e.Location);
                // IndexFromPoint returns -1 off any row, so a right click on empty space raises
                // nothing.
                if (e.Button == MouseButtons.Right && index >= 0)
                    OnRightClick?.Invoke(this, (ListItem)ListBox.Items[index]);
            };
            ListBox.MouseDown += (s, e) =>
            {
                // A single left click on a list with a selection starts a move drag of the
                // selected items. Double clicks do not start a drag.
                if (AllowSelfDrop && e.Button == MouseButtons.Left && e.Clicks == 1 && ListBox.SelectedItems.Count > 0)
                    ListBox.DoDragDrop(SelectedItems, DragDropEffects.Move);
            };
            ListBox.DragOver += (s, e) => e.Effect = AllowSelfDrop ? DragDropEffects.Move : DragDropEffects.None;
            // Drop coordinates are in screen space and are converted to client space first. A drop
            // below the last row gives -1, which DropSelected treats as the end of the list.
            ListBox.DragDrop += (s, e) => DropSelected(ListBox.IndexFromPoint(ListBox.PointToClient(new Point(e.X, e.Y))));
            _filter.OnTimer += ShowItems;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ListBox ListBox { get; }

        /// <summary>
        /// Все записи в порядке вывода, без учета фильтра.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<ListItem> Items { get; } = new List<ListItem>();

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<ListItem> SelectedItems => ListBox.SelectedItems.Cast<ListItem>().ToList();

        public bool AllowSelfDrop
        {
            get => ListBox.AllowDrop;
            set => ListBox.AllowDrop = value;
        }

        public HeaderTypes DisplayMember
        {
            get => _displayMember;
            set
            {
                _displayMember = value;
                ShowItems();
            }
        }

        public void SetData(IEnumerable<ListItem> items)
        {
            Items.Clear();
            Items.AddRange(items ?? Enumerable.Empty<ListItem>());
            ShowItems();
        }

        public void Clear() => SetData(null);

        public void ClearFilter()
        {
            _filter.Text = _filter.FilterEmptyText;
            ShowItems();
        }

        /// <summary>
        /// Добавляет запись в конец списка, если записи с таким кодом в нем нет.
        /// </summary>
        public bool AddItem(ListItem item)
        {
            // Duplicates are found by GetFullCode across all Items, including hidden ones. A
            // second item with the same code is refused, and the method returns false.
            if (Items.Any(v => v.GetFullCode() == item.GetFullCode()))
                return false;
            Items.Add(item);
            ShowItems();
            return true;
        }

        /// <summary>
        /// Вставляет запись на место строки списка с индексом index (за концом - в конец) и выделяет ее.
        /// </summary>
        public void AddBySelected(ListItem item, int index)
        {
            if (Items.Any(v => v.GetFullCode() == item.GetFullCode()))
                return;
            // index is a visible row, converted to a position in Items. Example: Items A,B,C,D
            // with rows B,D shown. Index 1 inserts before D (Items position 3), and index 2 maps
            // to Items.Count, so the item goes to the end.
            Items.Insert(ItemsIndex(index), item);
            ShowItems();
            // Selection happens after ShowItems, because the rebuild clears the selection.
            ListBox.SelectedItems.Add(item);
        }

        public void Remove(ListItem item)
        {
            Items.Remove(item);
            // Both lists are updated directly, without a rebuild, so the selection of the other
            // rows stays.
            ListBox.Items.Remove(item);
        }

        public void MoveUp() => MoveSelected(-1);

        public void MoveDown() => MoveSelected(1);

        private void MoveSelected(int shift)
        {
            var selected = SelectedItems;
            if (selected.Count == 0)
                return;
            var indexes = selected.Select(v => Items.IndexOf(v)).ToList();
            // The block moves only if every selected item stays in range. Moving up with the first
            // item selected does nothing. The positions are in Items, so a step can pass an entry
            // that the filter hides.
            if (indexes.Min() + shift < 0 || indexes.Max() + shift >= Items.Count)
                return;
            // Selected items come in display order. Moving up goes top first and moving down goes
            // bottom first. Example: items at 2 and 3 moving down, so 3 goes to 4 and then 2 goes
            // to 3. The opposite order would swap the two and move them back.
            foreach (var item in shift < 0 ? selected : Enumerable.Reverse(selected))
            {
                var index = Items.IndexOf(item);
                Items.RemoveAt(index);
                Items.Insert(index + shift, item);
            }
            ShowItems();
            // The rebuild dropped the selection, so the moved items are reselected.
            selected.ForEach(v => ListBox.SelectedItems.Add(v));
            OnOrderChanged?.Invoke();
        }

        private void DropSelected(int index)
        {
            var selected = SelectedItems;
            var target = index >= 0 && index < ListBox.Items.Count ? (ListItem)ListBox.Items[index] : null;
            // Dropping onto one of the dragged rows does nothing.
            if (selected.Count == 0 || selected.Contains(target))
                return;
            selected.ForEach(v => Items.Remove(v));
            // The selected items are removed first, so the target's position is measured after
            // removal. Example: A,B,C,D with A dropped on C. After removal the list is B,C,D, and
            // insertion at 1 gives B,A,C,D. With no target the block goes to the end.
            Items.InsertRange(target == null ? Items.Count : Items.IndexOf(target), selected);
            ShowItems();
            selected.ForEach(v => ListBox.SelectedItems.Add(v));
            OnOrderChanged?.Invoke();
        }

        private int ItemsIndex(int listBoxIndex)
            => listBoxIndex >= 0 && listBoxIndex < ListBox.Items.Count ? Items.IndexOf((ListItem)ListBox.Items[listBoxIndex]) : Items.Count;

        private void ShowItems()
        {
            // While the hint shows, IsValueSet is false and every item is listed. When a filter is
            // set, items whose header is null are hidden.
            var text = _filter.IsValueSet ? _filter.Text : null;
            ListBox.BeginUpdate();
            ListBox.Items.Clear();
            ListBox.Items.AddRange(Items.Where(v => text == null || v.GetHeader(DisplayMember)?.ContainsInvariant(text) == true).Cast<object>().ToArray());
            ListBox.EndUpdate();
        }
    }
}
