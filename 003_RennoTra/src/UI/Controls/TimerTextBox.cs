/*
 * Filter text box that raises OnTimer half a second after the last edit and shows a gray hint
 * while it is empty and unfocused. Every text change restarts one shared 500 ms timer, so only a
 * pause longer than the interval gets through. The Tick handler stops the timer before raising the
 * event, so one pause gives one OnTimer. The flag _showsEmptyText marks that the inner box holds
 * the hint rather than user input, and Text, IsValueSet and the TextChanged handler all read it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Поле фильтра: OnTimer возникает через полсекунды после того, как пользователь перестал печатать.
    /// Пустое поле без фокуса показывает серую подсказку FilterEmptyText.
    /// </summary>
    public class TimerTextBox : UserControl
    {
        private readonly TextBox _textBox = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
        private readonly Timer _timer = new Timer { Interval = 500 };
        private string _filterEmptyText;
        /// <summary>
        /// True while the inner box displays the hint. Only SetText changes it.
        /// </summary>
        private bool _showsEmptyText;

        public event Action OnTimer;

        public TimerTextBox()
        {
            Controls.Add(_textBox);
            Size = new Size(200, 22);
            ActiveControl = _textBox;
            _timer.Tick += (s, e) =>
            {
                _timer.Stop();
                OnTimer?.Invoke();
            };
            _textBox.TextChanged += (s, e) =>
            {
                // Showing the hint sets this flag before setting the text, so that text change
                // returns here and does not start the timer.
                if (_showsEmptyText)
                    return;
                // Stop then Start restarts the countdown from zero. For example, edits at 0, 300
                // and 700 ms raise OnTimer once, at 1200 ms.
                _timer.Stop();
                _timer.Start();
            };
            _textBox.Enter += (s, e) =>
            {
                // On focus the hint is swapped for an empty string in the normal color, so typing
                // starts in an empty box.
                if (_showsEmptyText)
                    SetText(string.Empty, false);
            };
            _textBox.Leave += (s, e) => ShowEmptyTextIfNeeded();
        }

        /// <summary>
        /// Подсказка в пустом поле.
        /// </summary>
        [DefaultValue(null)]
        public string FilterEmptyText
        {
            get => _filterEmptyText;
            set
            {
                _filterEmptyText = value;
                ShowEmptyTextIfNeeded();
            }
        }

        /// <summary>
        /// Введен текст (не подсказка).
        /// </summary>
        [Browsable(false)]
        public bool IsValueSet => !_showsEmptyText && _textBox.Text.Is();

        /// <summary>
        /// Введенный текст; подсказка читается как пустая строка. Запись подсказки очищает поле.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get => _showsEmptyText ? string.Empty : _textBox.Text;
            set
            {
                // Assigning the hint text itself stores an empty string, which is how ClearFilter
                // in the columns list empties the filter. The next call then brings the hint back
                // if the box is unfocused.
                SetText(value == _filterEmptyText ? string.Empty : value, false);
                ShowEmptyTextIfNeeded();
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            _textBox.BackColor = BackColor;
        }

        private void ShowEmptyTextIfNeeded()
        {
            // The hint needs a hint text and no focus. The already-showing case lets a new
            // FilterEmptyText replace the old hint.
            if (_filterEmptyText.Is() && !_textBox.Focused && (_showsEmptyText || _textBox.Text.IsNone()))
                SetText(_filterEmptyText, true);
        }

        private void SetText(string text, bool emptyText)
        {
            // The flag is set before the text, so the TextChanged handler sees the new state.
            _showsEmptyText = emptyText;
            _textBox.ForeColor = emptyText ? SystemColors.GrayText : ForeColor;
            _textBox.Text = text;
        }
    }
}
