using System;
using System.Windows.Forms;

namespace RennoTra.UI.Controls.RefEdit
{
    /// <summary>
    /// Текстовое (числовое, код) значение или ссылка на ячейку.
    /// </summary>
    public class TextRef : BaseRef
    {
        private readonly TextBox _textBox;

        public TextRef() : this(new TextBox())
        {
        }

        private TextRef(TextBox textBox) : base(textBox)
        {
            _textBox = textBox;
            // Ввод вручную отвязывает значение от диапазона.
            _textBox.KeyPress += (s, e) => RefEdit.Address = null;
        }

        protected override object GetEditorValue() => _textBox.Text.IsNone() ? null : _textBox.Text;

        protected override void SetEditorValue(object value) => _textBox.Text = value?.ToString();
    }
}
