using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Models;

namespace RennoTra.UI.Controls.RefEdit
{
    /// <summary>
    /// Значение из списка (перечисление, список строк или записи инициализатора) или ссылка на ячейку.
    /// Значение записи - имя элемента перечисления или строка, текст - описание.
    /// </summary>
    public class ComboRef : BaseRef, IControlWithInitializer
    {
        private readonly ComboBox _comboBox;
        private IControlInitializer _initializer;

        public ComboRef() : this(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList })
        {
        }

        private ComboRef(ComboBox comboBox) : base(comboBox)
        {
            _comboBox = comboBox;
            _comboBox.SelectionChangeCommitted += (s, e) => RefEdit.Address = null;
        }

        /// <summary>
        /// Добавлять первой пустую запись с текстом NullText.
        /// </summary>
        [DefaultValue(false)]
        public bool AddNull { get; set; }

        public string NullText { get; set; } = string.Empty;

        public ComboBoxStyle DropDownStyle { get => _comboBox.DropDownStyle; set => _comboBox.DropDownStyle = value; }

        /// <summary>
        /// Инициализатор со списком записей (IValueTextInitializer) заполняет список.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IControlInitializer Initializer
        {
            get => _initializer;
            set
            {
                _initializer = value;
                if (value is IValueTextInitializer valueText)
                    SetItems(valueText.Items.ToArray());
            }
        }

        public void SetEnumValues<T>(bool addNull = false) where T : struct
        {
            AddNull = AddNull || addNull;
            SetItems(EnumExtensions.GetEnumItems<T>()
                .Select(v => (IComboRefItem)new GenericComboRefItem { Value = v.Name, Text = v.Descr })
                .ToArray());
        }

        public void SetValues(string[] values)
        {
            SetItems(values.Select(v => (IComboRefItem)new GenericComboRefItem { Value = v, Text = v }).ToArray());
        }

        /// <summary>
        /// Значение с адресом заданного типа; если оно еще не задано, создается пустое.
        /// </summary>
        public ValueAddress<T> GetValue<T>()
        {
            if (!(ValueAddress is ValueAddress<T>))
                Value = new ValueAddress<T>();
            return (ValueAddress<T>)Value;
        }

        /// <summary>
        /// Без адреса годится любая выбранная запись; значение из диапазона должно совпасть со значением
        /// или текстом одной из записей (пустое допустимо).
        /// </summary>
        public override bool IsValueCorrect()
        {
            if (!base.IsValueCorrect())
                return false;
            var text = RefEdit.Address.Is() ? RefEdit.SelectionValueFiltered?.ToString() : null;
            return text.IsNone() || FindItem(text) != null;
        }

        private void SetItems(IComboRefItem[] items)
        {
            var selected = GetEditorValue();
            _comboBox.Items.Clear();
            if (AddNull)
                _comboBox.Items.Add(new NullItem { Text = NullText });
            _comboBox.Items.AddRange(items);
            SetEditorValue(selected);
        }

        /// <summary>
        /// The empty first record shows NullText, an empty text included (Mono's combo box cannot show a null text).
        /// </summary>
        private class NullItem : GenericComboRefItem
        {
            public override string ToString() => Text ?? string.Empty;
        }

        private IComboRefItem FindItem(string text) => _comboBox.Items.Cast<IComboRefItem>()
            .FirstOrDefault(v => v.Value != null && (v.Value.EqualsInvariant(text) || v.Text.EqualsInvariant(text)));

        protected override object GetEditorValue() => (_comboBox.SelectedItem as IComboRefItem)?.Value;

        protected override void SetEditorValue(object value)
        {
            // Список перечисления без явной настройки берется из типа значения.
            var type = ValueAddress?.GetValueType();
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            if (_comboBox.Items.Count == 0 && type?.IsEnum == true)
                SetItems(type.GetEnumItems().Select(v => (IComboRefItem)new GenericComboRefItem { Value = v.Name, Text = v.Descr }).ToArray());

            var item = value == null ? null : FindItem(value.ToString());
            if (item != null)
                _comboBox.SelectedItem = item;
            else if (_comboBox.Items.Count > 0 && (AddNull || value == null))
                _comboBox.SelectedIndex = AddNull ? 0 : -1;
        }
    }
}
