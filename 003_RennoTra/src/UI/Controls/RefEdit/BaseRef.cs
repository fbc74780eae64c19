/*
 * Base for inputs whose value is either typed in an editor supplied by the subclass or read from
 * worksheet cells through the RefEdit beside it. One IValueAddress object is held and reused. The
 * Value setter pushes its value and address into the two controls. The getter writes them back
 * into that same object, taking the range value when an address is set and the editor value
 * otherwise. Subclasses fill in GetEditorValue and SetEditorValue for their editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetOffice.ExcelApi;
using RefEditControl;
using RennoTra.Models;

namespace RennoTra.UI.Controls.RefEdit
{
    /// <summary>
    /// Основа полей ввода "значение или ссылка на ячейку": слева редактор значения, справа RefEdit с адресом.
    /// Если адрес задан, значение берется из диапазона листа.
    /// </summary>
    public abstract class BaseRef : UserControl, IWorksheet, IValueControl, IControlWithValidator, ISplittedControl
    {
        protected readonly TableLayoutPanel Table = new TableLayoutPanel();
        protected readonly RefEditDotNet RefEdit = new RefEditDotNet();
        private IValueAddress _value;

        protected BaseRef(Control editor)
        {
            SuspendLayout();
            Table.ColumnCount = 2;
            Table.RowCount = 1;
            Table.Dock = DockStyle.Fill;
            Table.Margin = new Padding(0);
            Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            Table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            editor.Dock = DockStyle.Fill;
            RefEdit.Dock = DockStyle.Fill;
            RefEdit.Margin = new Padding(0);
            Table.Controls.Add(editor, 0, 0);
            Table.Controls.Add(RefEdit, 1, 0);
            Controls.Add(Table);
            Size = new Size(300, 30);
            ResumeLayout(false);
            // Значение из диапазона показывается в редакторе.
            RefEdit.AddressChanged += (s, e) => ShowRangeValue();
            // A change of the referenced cells' contents refreshes the editor just as an address
            // change does.
            RefEdit.RangeValueChanged += (s, e) => ShowRangeValue();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Worksheet Worksheet { get => RefEdit.Worksheet; set => RefEdit.Worksheet = value; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SizeType SplitSizeType
        {
            get => Table.ColumnStyles[0].SizeType;
            // Changing how the editor column is sized recomputes the RefEdit column so the two
            // still share the width.
            set { Table.ColumnStyles[0].SizeType = value; SetRefEditWidth(); }
        }

        /// <summary>
        /// Ширина редактора значения: в процентах или в точках, по SplitSizeType.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float SplitWidth
        {
            get => Table.ColumnStyles[0].Width;
            set { Table.ColumnStyles[0].Width = value; SetRefEditWidth(); }
        }

        /// <summary>
        /// The RefEdit column is always sized in percent: it gets the rest of 100 when the editor
        /// column is in percent, and otherwise all the remaining space. Example: an editor at 30
        /// percent leaves 70 for RefEdit; an editor of 120 absolute points gives RefEdit 100
        /// percent of what is left.
        /// </summary>
        private void SetRefEditWidth()
        {
            var first = Table.ColumnStyles[0];
            Table.ColumnStyles[1].SizeType = SizeType.Percent;
            Table.ColumnStyles[1].Width = first.SizeType == SizeType.Percent ? 100F - first.Width : 100F;
        }

        /// <summary>
        /// Значение с адресом (IValueAddress); при чтении заполняется из редактора или из диапазона.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Value
        {
            get
            {
                // Without a value object there is nothing to fill, so null is returned and the
                // controls are not read.
                if (_value == null)
                    return null;
                // Each read overwrites the stored object's address, error and value, so callers
                // get the controls' current state.
                _value.Address = RefEdit.Address;
                // The old error is cleared so that HasError afterwards reflects only this read.
                _value.SetError(null);
                // A set address takes precedence: the filtered range value is used instead of
                // whatever the editor shows.
                _value.SetValue(RefEdit.Address.Is() ? RefEdit.SelectionValueFiltered : GetEditorValue());
                return _value;
            }
            set
            {
                // A value that is not an IValueAddress becomes null, which empties both controls
                // and makes the getter return null.
                _value = value as IValueAddress;
                // The editor is filled before the address because setting the address fires
                // ShowRangeValue, which then replaces the editor text with the range value.
                SetEditorValue(_value?.GetValue());
                RefEdit.Address = _value?.Address;
            }
        }

        /// <summary>
        /// Текущее значение с адресом без чтения из редактора.
        /// </summary>
        protected IValueAddress ValueAddress => _value;

        public object GetValue() => Value;

        public void SetValue(object value) => Value = value;

        public ISettingValidator Validator => null;

        public bool IsAddressCorrect() => RefEdit.ValidateAddress();

        /// <summary>
        /// Значение из редактора или диапазона приводится к типу настройки без ошибки.
        /// </summary>
        public virtual bool IsValueCorrect() => !(Value is IValueAddress value) || !value.HasError();

        /// <summary>
        /// Returns what the subclass editor holds; the getter uses it only when no address is set.
        /// </summary>
        protected abstract object GetEditorValue();

        /// <summary>
        /// Called both with the stored value and with a raw range value, so it must accept values
        /// of any type as well as null.
        /// </summary>
        protected abstract void SetEditorValue(object value);

        private void ShowRangeValue()
        {
            // Without an address, the editor keeps the user's own value.
            if (RefEdit.Address.Is())
                SetEditorValue(RefEdit.SelectionValueFiltered);
        }
    }
}
