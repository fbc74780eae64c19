/*
 * Modal prompt that shows a message and a text box and converts the entered text to a type chosen
 * by name. ShowDialog first resolves ValueTypeName and checks that the starting Value converts. On
 * failure it returns Abort with ErrorMessage set, without showing the window. On OK, TryReadValue,
 * hooked to OkCancelHelp.OnOk, stores the converted value in Value or keeps the dialog open after
 * a warning. The Windows Forms result is passed back as the project's DialogResult by its numeric
 * value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RennoTra.Forms;
using DialogResult = RennoTra.UI.DialogResult;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Окно запроса значения: сообщение, поле ввода и кнопки OK/Отмена. Введенное значение приводится к типу
    /// ValueTypeName ("Date", "String", "Float", "Integer", а также имена типов .NET); без типа - строка.
    /// Если тип или начальное значение некорректны, окно не показывается и возвращает Abort с ErrorMessage.
    /// </summary>
    public class QueryValueMsgBox : BaseForm, IQueryValueMsgBox
    {
        /// <summary>
        /// Names match regardless of case, so "date" and "DATE" both give DateTime. Several aliases
        /// share a type, for example Float and Single both give float.
        /// </summary>
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase)
        {
            ["Date"] = typeof(DateTime), ["DateTime"] = typeof(DateTime),
            ["String"] = typeof(string),
            ["Float"] = typeof(float), ["Single"] = typeof(float), ["Double"] = typeof(double),
            ["Integer"] = typeof(int), ["Int"] = typeof(int), ["Int32"] = typeof(int), ["Int64"] = typeof(long), ["Long"] = typeof(long),
            ["Decimal"] = typeof(decimal)
        };

        private readonly Label _lblMessage = new Label { Dock = DockStyle.Fill, AutoSize = false };
        private readonly TextBox _txtValue = new TextBox { Dock = DockStyle.Fill };
        private readonly OkCancelHelp _okCancel = new OkCancelHelp { Dock = DockStyle.Bottom, LinkVisible = false };
        /// <summary>
        /// Conversion target read by TryReadValue; it is string until ShowDialog resolves a type
        /// name.
        /// </summary>
        private Type _valueType = typeof(string);

        public QueryValueMsgBox()
        {
            SuspendLayout();
            var table = new TableLayoutPanel { ColumnCount = 1, RowCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            table.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            table.Controls.Add(_lblMessage, 0, 0);
            table.Controls.Add(_txtValue, 0, 1);
            Controls.Add(table);
            Controls.Add(_okCancel);
            ClientSize = new Size(444, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            _okCancel.OnOk += TryReadValue;
        }

        public bool IsModal => true;

        public string TextMessage { get => _lblMessage.Text; set => _lblMessage.Text = value; }

        public string Title { get => Text; set => Text = value; }

        public object Value { get; set; }

        public string ValueTypeName { get; set; }

        public string ErrorMessage { get; private set; }

        public DialogResult ShowDialog(int? hwnd = null)
        {
            // For an unknown name, TryGetValue leaves _valueType null, and the dialog aborts
            // before it is shown.
            if (ValueTypeName.Is() && !_types.TryGetValue(ValueTypeName, out _valueType))
                return Abort($"Неизвестный тип значения \"{ValueTypeName}\"");
            _valueType = _valueType ?? typeof(string);
            // A starting value that TryParseVal rejects for the chosen type also aborts; only the
            // check result matters here, and the parsed value is discarded.
            if (Value != null && !BaseTypesParser.TryParseVal(_valueType, Value, out _))
                return Abort($"Начальное значение \"{Value}\" не приводится к типу {_valueType.Name}");

            // A DateTime is shown as a short date in the current culture, without a time part.
            _txtValue.Text = Value is DateTime date ? date.ToShortDateString() : Value?.ToString();
            // An explicit window handle chooses the owner; otherwise the parameterless GetOwner is
            // asked. With no owner, the dialog is shown unowned.
            var owner = hwnd.HasValue ? MessageBox.GetOwner(hwnd) : MessageBox.GetOwner();
            var result = owner == null ? base.ShowDialog() : base.ShowDialog(owner);
            return (DialogResult)(int)result;
        }

        private bool TryReadValue()
        {
            // The text is trimmed first, and an empty entry is accepted as null for any type.
            var text = _txtValue.Text.Trim();
            if (text.IsNone())
            {
                Value = null;
                return true;
            }
            // Strings need no conversion, so the trimmed text is stored as it is.
            if (_valueType == typeof(string))
            {
                Value = text;
                return true;
            }
            if (BaseTypesParser.TryParseVal(_valueType, text, out var value))
            {
                Value = value;
                return true;
            }
            // Returning false makes OkCancelHelp keep the dialog open after the warning.
            MessageBox.ShowWarning($"Значение \"{text}\" не приводится к типу {_valueType.Name}", Text);
            return false;
        }

        private DialogResult Abort(string message)
        {
            // ShowDialog returns right after this call, so the window is never shown and
            // ErrorMessage tells the caller why.
            ErrorMessage = message;
            return UI.DialogResult.Abort;
        }
    }
}
