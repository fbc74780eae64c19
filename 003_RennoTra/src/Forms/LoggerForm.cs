/*
 * Shows log records in a three-column list. Records already held by LogConsole are loaded in the
 * constructor. While the form is open, its handlers append each new record and drop the first row
 * whenever the log sends a trim notice. The clear-log button empties both LogConsole and the list.
 * The cache button passes the chosen CacheType to ClearCache, which the caller supplies.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.UI;

namespace RennoTra.Forms
{
    /// <summary>
    /// Журнал надстройки: последние записи лога (LogConsole) с дописыванием новых, очистка журнала
    /// и очистка выбранного кэша.
    /// </summary>
    public class LoggerForm : BaseForm, ILoggerForm
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        private readonly ComboBox _cbCaches = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 };

        public LoggerForm()
        {
            _list.Columns.Add("Время", 140);
            _list.Columns.Add("Уровень", 90);
            _list.Columns.Add("Сообщение", 700);
            // The combo gets one item per CacheType, and the first item is selected when there are
            // any.
            _cbCaches.FillCombo<CacheType>((value, description) => new EnumItem<CacheType> { Val = value, Descr = description });
            _cbCaches.SelectedIndex = _cbCaches.Items.Count > 0 ? 0 : -1;
            var btnClearLog = new Button { Text = "Очистить журнал", AutoSize = true };
            var btnClearCache = new Button { Text = "Очистить кэш", AutoSize = true };
            var panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            panel.Controls.AddRange(new Control[] { btnClearLog, _cbCaches, btnClearCache });
            Controls.Add(_list);
            Controls.Add(panel);
            ClientSize = new Size(1000, 500);
            Text = "Журнал надстройки";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;

            btnClearLog.Click += (s, e) =>
            {
                LogConsole.Clear();
                _list.Items.Clear();
            };
            btnClearCache.Click += (s, e) =>
            {
                // Nothing happens when no cache type is selected or ClearCache is not set.
                if (_cbCaches.SelectedItem is EnumItem<CacheType> item)
                    ClearCache?.Invoke(item.Val);
            };
            // Existing records are loaded once here; only later records come through the handlers.
            _list.Items.AddRange(LogConsole.AllRecords.Select(ToItem).ToArray());
            if (LogConsole.Instance != null)
            {
                // New records are added once the form is shown, so that they reach its list on its own thread.
                Load += (s, e) =>
                {
                    LogConsole.Instance.OnMessage += AddRecord;
                    LogConsole.Instance.OnTrimMessage += TrimRecord;
                };
                FormClosed += (s, e) =>
                {
                    // Unsubscribing on close stops LogConsole from calling into a list that is
                    // gone and from keeping the form alive through its handlers.
                    LogConsole.Instance.OnMessage -= AddRecord;
                    LogConsole.Instance.OnTrimMessage -= TrimRecord;
                };
            }
        }

        public bool IsModal => false;

        public Action<CacheType> ClearCache { get; set; }

        public void ShowForm(int excelHwnd) => ShowOverExcel(excelHwnd);

        // Records come from any thread; the list takes them on its own without making the writer wait.
        private void AddRecord(ConsoleRecord record) => _list.BeginInvoke((Action)(() => _list.Items.Add(ToItem(record)).EnsureVisible()));

        /// <summary>
        /// Each trim notice removes the first row. The count check keeps an empty list, such as one
        /// just cleared, from throwing on RemoveAt(0).
        /// </summary>
        private void TrimRecord() => _list.BeginInvoke((Action)(() => { if (_list.Items.Count > 0) _list.Items.RemoveAt(0); }));

        /// <summary>
        /// The time is shown as day.month.year and 24-hour time to the second. The level and
        /// message are shown as given.
        /// </summary>
        private static ListViewItem ToItem(ConsoleRecord record)
            => new ListViewItem(new[] { record.Time.ToString("dd.MM.yyyy HH:mm:ss"), record.LevelName, record.Message });
    }
}
