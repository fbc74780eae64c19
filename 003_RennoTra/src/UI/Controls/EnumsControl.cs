/*
 * Edits a filter value for a column whose allowed values come from EnumItems, using one combo box.
 * The box switches between a fixed list and free text depending on the condition. Column fills the
 * list, SelectedCondition sets the combo box style, and Value reads or sets either the selected
 * item's value or the typed text. OnValueChange fires both when a selection is made and when text
 * is typed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Models;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Значение фильтра для поля со списком значений (BaseColumns.EnumItems). Для условий "равно/не равно"
    /// значение выбирается из списка, для остальных условий его можно ввести вручную.
    /// </summary>
    public class EnumsControl : UserControl
    {
        /// <summary>
        /// Starts as a fixed list, which is the style used for the Equal and NotEqual conditions.
        /// </summary>
        private readonly ComboBox _comboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        private BaseColumns _column;
        private FilterConditions _selectedCondition;

        public event Action OnValueChange;

        public EnumsControl()
        {
            Controls.Add(_comboBox);
            Size = new Size(178, 22);
            _comboBox.SelectedIndexChanged += (s, e) => OnValueChange?.Invoke();
            _comboBox.TextUpdate += (s, e) => OnValueChange?.Invoke();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseColumns Column
        {
            get => _column;
            set
            {
                _column = value;
                _comboBox.Items.Clear();
                // Each item is wrapped in ValueItem, so the list shows a caption while Value
                // returns the underlying value. A null column, or a column without EnumItems,
                // leaves the list empty. Clearing the items also drops the current selection.
                _comboBox.Items.AddRange(value?.EnumItems?.Select(v => (object)new ValueItem(v)).ToArray() ?? new object[0]);
            }
        }

        public FilterConditions SelectedCondition
        {
            get => _selectedCondition;
            set
            {
                _selectedCondition = value;
                // The current value is read before the style changes and written back afterwards,
                // so a selected or typed value survives the switch. When switching to the fixed
                // list, text that matches no item clears the selection.
                var text = Value;
                _comboBox.DropDownStyle = value == FilterConditions.Equal || value == FilterConditions.NotEqual
                    ? ComboBoxStyle.DropDownList
                    : ComboBoxStyle.DropDown;
                Value = text;
            }
        }

        /// <summary>
        /// Значение элемента списка (или введенный текст).
        /// </summary>
        public string Value
        {
            // A selected item wins. Otherwise typed text counts only in the free-text style, and a
            // fixed list with nothing selected gives an empty string.
            get => (_comboBox.SelectedItem as ValueItem)?.Value ?? (_comboBox.DropDownStyle == ComboBoxStyle.DropDown ? _comboBox.Text : string.Empty);
            set
            {
                // Items are matched by ordinal string equality of their values, not by their
                // captions.
                var item = _comboBox.Items.Cast<ValueItem>().FirstOrDefault(v => v.Value == value);
                if (item != null)
                    _comboBox.SelectedItem = item;
                else if (_comboBox.DropDownStyle == ComboBoxStyle.DropDown)
                    _comboBox.Text = value;
                else
                    _comboBox.SelectedIndex = -1;
            }
        }

        public void SetFirstValue()
        {
            if (_comboBox.Items.Count > 0)
                _comboBox.SelectedIndex = 0;
        }

        private class ValueItem
        {
            private readonly IEnumItem _item;

            public ValueItem(IEnumItem item) => _item = item;

            public string Value => _item.Value?.ToString();

            /// <summary>
            /// The caption falls back from Descr to Name and then to the value text.
            /// </summary>
            public override string ToString() => _item.Descr ?? _item.Name ?? Value;
        }
    }
}
