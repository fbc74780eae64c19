/*
 * A one-row WinForms editor for a single filter entry, made of a field combo, a condition combo
 * and a value area. The value area shows one of four editors: a text box, an enum control,
 * true/false radio buttons or a date picker. Picking a field runs FilterConditionsCombo, which
 * narrows the condition list by flag-based condition types, and then SwitchEditors, which chooses
 * the visible editor from the column's property in Model. SetFilterItem loads an existing item
 * into the controls, and GetFilterItem writes the current choices back into that same item.
 * Pressing Escape hides the control and sets _escaped, so GetFilterItem returns null until the
 * control is shown again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common;
using RennoTra.Models;

namespace RennoTra.UI.Controls
{
    public class FilterEditor : UserControl
    {
        private IEnumerable<BaseColumns> _columns;
        /// <summary>
        /// This is a position in cbCondition's item list, not an enum value. It is used after the
        /// constructor's full sort and also from the enum control's change handler, when the list
        /// may already have been narrowed.
        /// </summary>
        private const int FILTERCONDITION_EQUAL_INDEX = 4;   // ==

        /// <summary>
        /// Inverts the grouping so that each listed condition maps to its group. Conditions that
        /// are not listed count as All in FilterConditionsCombo. For example, MonthEqual maps to
        /// Date (1), so it survives only when the column type is Date, because (1 &amp; 8) != 8 for
        /// a Text column.
        /// </summary>
        private static readonly Dictionary<FilterConditions, ConditionType> _filterConditionTypes =
            new Dictionary<ConditionType, FilterConditions[]>
            {
                { ConditionType.All, new[] {FilterConditions.Equal, FilterConditions.NotEqual, FilterConditions.Less, FilterConditions.Greater, FilterConditions.LessOrEqual, FilterConditions.GreaterOrEqual}},
                { ConditionType.Text, new[] {FilterConditions.LikeLeft, FilterConditions.LikeRight, FilterConditions.Like, FilterConditions.NotLike}},
                { ConditionType.Date, new[] {FilterConditions.MonthEqual, FilterConditions.YearEqual}}
            }
                .SelectMany(v => v.Value.Select(fc => new KeyValuePair<FilterConditions, ConditionType>(fc, v.Key)))
                .ToDictionary(v => v.Key, v => v.Value);

        /// <summary>
        /// Keyed by BaseColumns.DbColumn. A column with no entry keeps the previous condition list,
        /// gets the text editor, and makes GetFilterItem return null.
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, PropertyInfo> Model { get; set; } = new Dictionary<string, PropertyInfo>();

        /// <summary>
        /// Set only by SwitchEditors. It selects the editor that FilterValue, SetValue and
        /// GetCurrentEditor work with.
        /// </summary>
        private ValueMode _valueMode;
        /// <summary>
        /// The instance last given to SetFilterItem. GetFilterItem fills in and returns this same
        /// object, or a new one when it is null.
        /// </summary>
        private FilterItem _filterItem;
        /// <summary>
        /// Set by Escape and cleared only when the control becomes visible again.
        /// </summary>
        private bool _escaped;
        private readonly Control[] _filterControls;

        private IContainer components;
        private Panel panel1;
        private TextBox txtValue;
        private EnumsControl enumsControl1;
        private ComboBox cbCondition;
        private ComboBox cbFields;
        private Panel panTrueFalse;
        private RadioButton rbFalse;
        private RadioButton rbTrue;
        private DateTimePicker dateTimePicker1;

        public FilterEditor()
        {
            InitializeComponent();

            // The order defines SetFocus indices: 0 is the field combo and 1 is the condition
            // combo. panel1 itself is never focused, because the last index goes to the active
            // editor instead.
            _filterControls = new Control[] { cbFields, cbCondition, panel1 };
            // All four editors share panel1 and fill it. SwitchEditors keeps exactly one of them
            // visible.
            new Control[] { txtValue, enumsControl1, panTrueFalse, dateTimePicker1 }.ForEach(c => c.Dock = DockStyle.Fill);

            // Sorted by numeric enum value so that FILTERCONDITION_EQUAL_INDEX refers to a fixed
            // position in this full list.
            var conditions = EnumExtensions.GetEnumItems<FilterConditions>().OrderBy(v => (int)v.Val).Select(v => new ConditionDisplayItem(v)).ToArray();
            cbCondition.Items.AddRange(conditions);
            cbCondition.SelectedIndex = FILTERCONDITION_EQUAL_INDEX;

            cbCondition.KeyUp += (s, e) => CbFilterCondition_KeyUp(e);
            cbCondition.SelectedIndexChanged += (s, e) => ConditionSelected();

            dateTimePicker1.KeyUp += (s, e) => DateTimePicker1_OnKeyUp(e);
            dateTimePicker1.ValueChanged += (s, e) => Changed = true;

            txtValue.TextChanged += (s, e) => Changed = true;
            // The text box shares the date picker's key handler, so Enter hides the control and
            // Escape cancels in both editors.
            txtValue.KeyUp += (s, e) => DateTimePicker1_OnKeyUp(e);

            cbFields.KeyUp += (s, e) => cbFields_KeyUp(e);
            // The condition list is rebuilt for the new field's type before the editor is
            // switched.
            cbFields.SelectedIndexChanged += (s, e) =>
            {
                FilterConditionsCombo();
                SwitchEditors();
            };
            cbFields.TextUpdate += (s, e) => cbFields_OnTextUpdate(null, null);

            // If no condition is selected when an enum value is picked, the item at the equal
            // index is selected.
            enumsControl1.OnValueChange += () =>
            {
                Changed = true;
                if (SelectedCondition == null)
                    cbCondition.SelectedIndex = FILTERCONDITION_EQUAL_INDEX;
            };
            // Showing the control again undoes an earlier Escape and starts input at the field
            // combo.
            VisibleChanged += (s, e) =>
            {
                if (Visible)
                {
                    _escaped = false;
                    cbFields.Focus();
                }
            };
        }

        /// <summary>
        /// Prefix autocomplete. It matches the selected span if there is a selection, otherwise the
        /// whole text, and takes the first item whose caption starts with it, ignoring case. With
        /// items "Address" and "Amount" and text "Ad", it selects "Address", puts the caret at 2
        /// and highlights the remaining 5 characters. The cast assumes that every item is a
        /// FieldDisplayItem.
        /// </summary>
        private void cbFields_OnTextUpdate(object sender, EventArgs e)
        {
            var entered = cbFields.SelectionLength == 0 ? cbFields.Text : cbFields.Text.Substring(cbFields.SelectionStart, cbFields.SelectionLength);
            var find = cbFields.Items.Cast<FilterControl.FieldDisplayItem>().FirstOrDefault(v => v.ToString().StartsWith(entered, StringComparison.InvariantCultureIgnoreCase));
            if (find == null)
                return;

            cbFields.SelectedItem = find;
            cbFields.SelectionStart = entered.Length;
            cbFields.SelectionLength = find.ToString().Length - cbFields.SelectionStart;
        }

        /// <summary>
        /// Editing is cleared here as well as hiding the control, so callers can tell a cancelled
        /// edit from one closed with Enter.
        /// </summary>
        private void Escape()
        {
            _escaped = true;
            Editing = false;
            Visible = false;
        }

        [Browsable(false)]
        public IEnumerable<BaseColumns> Columns
        {
            get => _columns;
            // Setting the columns refills the field combo at once, using this control's
            // FilterControl for the captions.
            set
            {
                _columns = value;
                FillColumnsCombo();
            }
        }

        [Browsable(false)]
        public bool Changed { get; set; }
        [Browsable(false)]
        public bool Editing { get; set; }

        internal FilterControl.FieldDisplayItem SelectedField => cbFields.SelectedItem as FilterControl.FieldDisplayItem;

        internal ConditionDisplayItem SelectedCondition => cbCondition.SelectedItem as ConditionDisplayItem;

        public Control[] FilterControls => _filterControls;

        public FilterControl FilterControl { get; set; }

        /// <summary>
        /// Items are ordered by caption. The previous selection is restored by Column.Code, and if
        /// that code is gone FindIndex gives -1, which leaves no field selected.
        /// </summary>
        public void FillColumnsCombo()
        {
            if (_columns == null)
                return;

            var fields = _columns.OrderBy(v => v.GetCaption(FilterControl.ColumnsDisplayType)).Select(v => new FilterControl.FieldDisplayItem(v, FilterControl)).ToArray();
            var selected = cbFields.SelectedItem as FilterControl.FieldDisplayItem;
            cbFields.Items.Clear();
            cbFields.Items.AddRange(fields);

            if (selected != null)
                cbFields.SelectedIndex = Array.FindIndex(fields, v => v.Column.Code == selected.Column.Code);
        }

        /// <summary>
        /// Selecting the field fires SelectedIndexChanged, which rebuilds the conditions before the
        /// condition is picked here. A field or condition with no match becomes a null selection. A
        /// null item is stored and returns without touching the controls.
        /// </summary>
        public void SetFilterItem(FilterItem filterItem)
        {
            _filterItem = filterItem;

            if (_filterItem == null)
                return;

            cbFields.SelectedItem = cbFields.Items.Cast<FilterControl.FieldDisplayItem>().FirstOrDefault(v => v.Column.Code.EqualsInvariant(filterItem.FieldName));
            cbCondition.SelectedItem = cbCondition.Items.Cast<ConditionDisplayItem>().FirstOrDefault(v => v.Value == filterItem.Condition);

            // Called again so the value goes to the editor of the field that was just loaded, even
            // if the field selection did not change.
            SwitchEditors();
            SetValue(filterItem.Value);
        }

        /// <summary>
        /// Returns null when the edit was escaped, when the typed text matches no field, or when
        /// Model has no property for the column. Autocomplete runs first so that text typed but not
        /// yet committed still selects a field.
        /// </summary>
        public FilterItem GetFilterItem()
        {
            if (_escaped)
                return null;

            cbFields_OnTextUpdate(null, null);
            if (SelectedField == null)
            {
                Escape();
                return null;
            }
            var column = SelectedField.Column;
            // Unlike the no-field case, this returns null without calling Escape, so _escaped
            // stays false.
            if (Model.GetValueOrDefault(column.DbColumn) == null)
                return null;

            var item = _filterItem ?? new FilterItem();
            item.FieldName = column.Code;

            // In date mode the picker's text is parsed and stored in day.month.year form.
            item.Value = _valueMode == ValueMode.Date ? BaseParamsParser.Parse(FilterValue, default(DateTime)).ToString("dd.MM.yyyy")
                : FilterValue;
            var lwValue = SelectedCondition?.Value;
            // With no condition selected, the item keeps the condition it already had.
            if (lwValue != null) item.Condition = lwValue.Value;
            return item;
        }

        /// <summary>
        /// Clears the condition, text and enum value only. The field, date and true/false choice
        /// stay as they are.
        /// </summary>
        public void Reset()
        {
            cbCondition.SelectedItem = null;
            txtValue.Text = string.Empty;
            enumsControl1.Value = string.Empty;
        }

        public void SetFocus(int colIndex)
        {
            // An index of 0 or 1 focuses a combo, and any higher index focuses whichever value
            // editor is active.
            var control = colIndex < _filterControls.Length - 1 ? _filterControls[colIndex] : GetCurrentEditor();
            control.Focus();
        }

        private FilterConditions GetCondition()
        {
            // A missing selection counts as Equal.
            return (cbCondition.SelectedItem as ConditionDisplayItem)?.Value ?? FilterConditions.Equal;
        }

        private void FilterConditionsCombo()
        {
            // Without a field or a Model property the current list is left as it is.
            if (SelectedField == null || !Model.TryGetValue(SelectedField.Column.DbColumn, out var prop))
                return;

            var conType = TypeToConditionType(prop.PropertyType, SelectedField.Column);
            // A condition is kept when its group flags contain every flag of the column type. For
            // a string column (Text = 8), Equal (All = 63) and Like (Text = 8) pass, while
            // MonthEqual (Date = 1) is dropped.
            var values = EnumExtensions.GetEnumItems<FilterConditions>().Where(x => ((_filterConditionTypes.TryGetValue(x.Val, out var ct) ? ct : ConditionType.All) & conType) == conType)
                .OrderBy(v => (int) v.Val)
                .Select(v => new ConditionDisplayItem(v)).ToArray();

            var selectedCond = SelectedCondition?.Value;

            cbCondition.Items.Clear();
            cbCondition.Items.AddRange(values);

            // Items.Clear drops the selection. It is restored only if the previous condition is
            // still in the narrowed list.
            if (selectedCond == null)
                return;
            var idx = Array.FindIndex(values, v => v.Value == selectedCond);
            if (idx > -1)
                cbCondition.SelectedIndex = idx;
        }

        private string FilterValue
        {
            get
            {
                switch (_valueMode)
                {
                    case ValueMode.Enum:
                        return enumsControl1.Value;
                    case ValueMode.Bool:
                        // Produces "True" or "False" from the radio state.
                        return rbTrue.Checked.ToString();
                    case ValueMode.Date:
                        var val = CommonFunc.GetDate(dateTimePicker1);
                        // A null date from CommonFunc.GetDate gives a null value.
                        return val?.ToString();
                    default:
                        return txtValue.Text;
                }
            }
        }

        private Control GetCurrentEditor()
        {
            switch (_valueMode)
            {
                case ValueMode.Enum:
                    return enumsControl1;
                case ValueMode.Bool:
                    // Focus goes to the first radio button in the true/false panel.
                    return rbTrue;
                case ValueMode.Date:
                    return dateTimePicker1;
                default:
                    return txtValue;
            }
        }

        private void SwitchEditors()
        {
            ValueMode GetValueMode()
            {
                if (SelectedField == null)
                    return ValueMode.Text;

                // The checks run in priority order: enum items win over the property type, then
                // bool, then DateTime, then text. Each type test accepts both the plain and the
                // nullable form.
                if (SelectedField.Column.EnumItems.HasAny())
                    return ValueMode.Enum;
                if (Model.GetValueOrDefault(SelectedField.Column.DbColumn)?.PropertyType == typeof(bool) ||
                    Model.GetValueOrDefault(SelectedField.Column.DbColumn)?.PropertyType == typeof(bool?))
                    return ValueMode.Bool;
                if (Model.GetValueOrDefault(SelectedField.Column.DbColumn)?.PropertyType == typeof(DateTime) ||
                    Model.GetValueOrDefault(SelectedField.Column.DbColumn)?.PropertyType == typeof(DateTime?))
                    return ValueMode.Date;

                return ValueMode.Text;
            }

            _valueMode = GetValueMode();
            enumsControl1.Visible = _valueMode == ValueMode.Enum;
            txtValue.Visible = _valueMode == ValueMode.Text;
            panTrueFalse.Visible = _valueMode == ValueMode.Bool;
            dateTimePicker1.Visible = _valueMode == ValueMode.Date;

            // The enum control needs the column to offer its items.
            if (_valueMode == ValueMode.Enum)
                enumsControl1.Column = SelectedField.Column;
        }

        private void SetValue(string value)
        {
            switch (_valueMode)
            {
                case ValueMode.Enum:
                    enumsControl1.Value = value;
                    break;
                case ValueMode.Text:
                    txtValue.Text = value;
                    break;
                case ValueMode.Bool:
                    // An unparseable bool or date leaves the editor's current state unchanged.
                    if (value.TryParse<bool>(out var boolVal))
                    {
                        if (boolVal)
                            rbTrue.Checked = true;
                        else
                            rbFalse.Checked = true;
                    }
                    break;
                case ValueMode.Date:
                    if (value.TryParse<DateTime>(out var dtm))
                        dateTimePicker1.Value = dtm;
                    break;
            }
        }

        /// <summary>
        /// The checks run in order and the first match wins. Unlike SwitchEditors, only exact bool
        /// matches here, so a bool? property falls through to the later checks.
        /// </summary>
        private static ConditionType TypeToConditionType(Type t, BaseColumns column)
        {
            if (column.EnumItems.HasAny())
                return ConditionType.Enum;

            if (t == typeof(string))
                return ConditionType.Text;
            if (t == typeof(bool))
                return ConditionType.Bool;
            if (t.IsDate())
                return ConditionType.Date;
            if (t.HasDecimals())
                return ConditionType.Float;
            if (t.IsNumeric())
                return ConditionType.Int;
            return ConditionType.All;
        }

        /// <summary>
        /// All is the OR of the six bits (1+2+4+8+16+32 = 63). That is why an All-group condition
        /// passes the subset test for every column type.
        /// </summary>
        [Flags]
        private enum ConditionType
        {
            Date = 1,
            Bool = 2,
            Int = 4,
            Text = 8,
            Float = 16,
            Enum = 32,
            All = 63,
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// txtValue is the only value editor not hidden here. This matches Text, the mode a new
        /// control starts in.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.dateTimePicker1 = new DateTimePicker();
            this.panTrueFalse = new Panel();
            this.rbFalse = new RadioButton();
            this.rbTrue = new RadioButton();
            this.txtValue = new TextBox();
            this.enumsControl1 = new EnumsControl();
            this.cbCondition = new ComboBox();
            this.cbFields = new ComboBox();
            this.panel1.SuspendLayout();
            this.panTrueFalse.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dateTimePicker1);
            this.panel1.Controls.Add(this.panTrueFalse);
            this.panel1.Controls.Add(this.txtValue);
            this.panel1.Controls.Add(this.enumsControl1);
            this.panel1.Location = new Point(300, 0);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(438, 22);
            this.panel1.TabIndex = 7;
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Format = DateTimePickerFormat.Short;
            this.dateTimePicker1.Location = new Point(182, 0);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new Size(119, 22);
            this.dateTimePicker1.TabIndex = 3;
            this.dateTimePicker1.Visible = false;
            // 
            // panTrueFalse
            // 
            this.panTrueFalse.Controls.Add(this.rbFalse);
            this.panTrueFalse.Controls.Add(this.rbTrue);
            this.panTrueFalse.Location = new Point(0, 0);
            this.panTrueFalse.Name = "panTrueFalse";
            this.panTrueFalse.Size = new Size(301, 22);
            this.panTrueFalse.TabIndex = 7;
            this.panTrueFalse.Visible = false;
            // 
            // rbFalse
            // 
            this.rbFalse.AutoSize = true;
            this.rbFalse.Location = new Point(83, 1);
            this.rbFalse.Name = "rbFalse";
            this.rbFalse.Size = new Size(65, 20);
            this.rbFalse.TabIndex = 6;
            this.rbFalse.TabStop = true;
            this.rbFalse.Text = "Ложь";
            this.rbFalse.UseVisualStyleBackColor = true;
            // 
            // rbTrue
            // 
            this.rbTrue.AutoSize = true;
            this.rbTrue.Location = new Point(3, 1);
            this.rbTrue.Name = "rbTrue";
            this.rbTrue.Size = new Size(80, 20);
            this.rbTrue.TabIndex = 5;
            this.rbTrue.TabStop = true;
            this.rbTrue.Text = "Истина";
            this.rbTrue.UseVisualStyleBackColor = true;
            // 
            // txtValue
            // 
            this.txtValue.BorderStyle = BorderStyle.FixedSingle;
            this.txtValue.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.txtValue.Location = new Point(0, 0);
            this.txtValue.Margin = new Padding(3, 0, 3, 2);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new Size(301, 26);
            this.txtValue.TabIndex = 2;
            // 
            // enumsControl1
            // 
            this.enumsControl1.Column = null;
            this.enumsControl1.Location = new Point(0, 0);
            this.enumsControl1.Margin = new Padding(0);
            this.enumsControl1.MaximumSize = new Size(0, 240);
            this.enumsControl1.MinimumSize = new Size(178, 0);
            this.enumsControl1.Name = "enumsControl1";
            this.enumsControl1.SelectedCondition = FilterConditions.Equal;
            this.enumsControl1.Size = new Size(178, 22);
            this.enumsControl1.TabIndex = 4;
            this.enumsControl1.Value = "";
            this.enumsControl1.Visible = false;
            // 
            // cbCondition
            // 
            this.cbCondition.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbCondition.FormattingEnabled = true;
            this.cbCondition.Location = new Point(151, 0);
            this.cbCondition.Margin = new Padding(3, 2, 3, 2);
            this.cbCondition.Name = "cbCondition";
            this.cbCondition.Size = new Size(146, 24);
            this.cbCondition.TabIndex = 1;
            // 
            // cbFields
            // 
            this.cbFields.AutoCompleteMode = AutoCompleteMode.Append;
            this.cbFields.FormattingEnabled = true;
            this.cbFields.Location = new Point(0, 0);
            this.cbFields.Margin = new Padding(3, 2, 3, 2);
            this.cbFields.Name = "cbFields";
            this.cbFields.Size = new Size(146, 24);
            this.cbFields.TabIndex = 0;
            // 
            // FilterEditor
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.cbFields);
            this.Controls.Add(this.cbCondition);
            this.Controls.Add(this.panel1);
            this.Margin = new Padding(3, 2, 3, 2);
            this.MaximumSize = new Size(0, 26);
            this.MinimumSize = new Size(200, 0);
            this.Name = "FilterEditor";
            this.Size = new Size(200, 26);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panTrueFalse.ResumeLayout(false);
            this.panTrueFalse.PerformLayout();
            this.ResumeLayout(false);
        }

        private void ConditionSelected()
        {
            Changed = true;
            // The null/empty conditions disable the text and enum editors.
            txtValue.Enabled = GetCondition() != FilterConditions.NullEmpty && !(GetCondition() == FilterConditions.NotNullEmpty);
            enumsControl1.Enabled = txtValue.Enabled;

            if (SelectedCondition == null)
                return;

            enumsControl1.SelectedCondition = SelectedCondition.Value;
            // Choosing Equal on an enum column preselects the enum control's first value.
            if (SelectedCondition.Value == FilterConditions.Equal && SelectedField != null && SelectedField.Column.EnumItems.HasAny())
                enumsControl1.SetFirstValue();
        }

        private void CbFilterCondition_KeyUp(KeyEventArgs args)
        {
            if (args.KeyCode == Keys.Escape)
                Escape();
        }

        /// <summary>
        /// Enter hides the control without setting _escaped, so GetFilterItem still returns the
        /// item. Escape cancels it.
        /// </summary>
        private void DateTimePicker1_OnKeyUp(KeyEventArgs args)
        {
            switch (args.KeyCode)
            {
                case Keys.Return:
                    Visible = false;
                    break;
                case Keys.Escape:
                    Escape();
                    break;
            }
        }

        private void cbFields_KeyUp(KeyEventArgs args)
        {
            if (args.KeyCode == Keys.Escape)
                Escape();

            // Backspace moves the selection start back one, so autocomplete then matches a shorter
            // prefix.
            if (args.KeyCode == Keys.Back && cbFields.SelectionStart > 0)
            {
                cbFields.SelectionStart--;
                cbFields_OnTextUpdate(null, null);
            }
        }

        /// <summary>
        /// Wraps a condition for the combo, which shows ToString, falling back to the enum name
        /// when no description is set.
        /// </summary>
        internal class ConditionDisplayItem
        {
            public ConditionDisplayItem(EnumItem<FilterConditions> enumItem)
            {
                EnumItem = enumItem;
            }

            public EnumItem<FilterConditions> EnumItem { get; }
            public FilterConditions Value => EnumItem.Val;

            public override string ToString()
            {
                return EnumItem.Descr ?? Value.ToString();
            }
        }

        /// <summary>
        /// Text comes first, so it is the default mode before SwitchEditors runs.
        /// </summary>
        private enum ValueMode
        {
            Text, Enum, Bool, Date
        }
    }
}
