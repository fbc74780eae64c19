/*
 * Shows the records of TasksConsole in a list refreshed every half second and terminates the
 * selected ones on a button press. Each row keeps its TaskRecord in Tag. RefreshTasks matches rows
 * to records by that reference: it drops rows whose record is gone, adds rows for new records and
 * rewrites only the elapsed column. The timer is disposed when the form closes.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Models.UI;
using RennoTra.UI;

namespace RennoTra.Forms
{
    /// <summary>
    /// Панель фоновых задач (TasksConsole): название, тип и время выполнения; выбранные задачи можно прервать.
    /// Список обновляется раз в полсекунды.
    /// </summary>
    public class AsyncTasksForm : BaseForm, IAsyncTasksForm
    {
        /// <summary>
        /// HideSelection off keeps the chosen rows highlighted while focus is on the terminate
        /// button.
        /// </summary>
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        /// <summary>
        /// A WinForms timer raises Tick on the UI thread, so RefreshTasks can touch the list
        /// directly.
        /// </summary>
        private readonly Timer _timer = new Timer { Interval = 500 };

        public AsyncTasksForm()
        {
            _list.Columns.Add("Название", 350);
            _list.Columns.Add("Тип", 150);
            _list.Columns.Add("Прошло времени", 150);
            var btnTerminate = new Button { Text = "Прервать", AutoSize = true, Dock = DockStyle.Bottom };
            // The list goes in before the button, so the bottom-docked button is laid out first
            // and the filled list takes the space left.
            Controls.Add(_list);
            Controls.Add(btnTerminate);
            ClientSize = new Size(680, 300);
            Text = "Панель задач";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterParent;

            btnTerminate.Click += (s, e) => _list.SelectedItems.Cast<ListViewItem>().ForEach(v => ((TaskRecord)v.Tag).Terminate());
            _timer.Tick += (s, e) => RefreshTasks();
            FormClosed += (s, e) => _timer.Dispose();
            // Fills the list at once instead of leaving it empty until the first tick.
            RefreshTasks();
            _timer.Start();
        }

        public bool IsModal => false;

        public void ShowForm(int excelHwnd) => ShowOverExcel(excelHwnd);

        private void RefreshTasks()
        {
            // One snapshot serves both the removal and the update pass.
            var records = TasksConsole.TaskRecords.ToArray();
            _list.BeginUpdate();
            // ToList copies the stale rows first, since removing from Items while enumerating it
            // would fail. For example, with rows A and C and records A and B, C is removed, A is
            // updated and B is added.
            _list.Items.Cast<ListViewItem>().Where(v => !records.Contains(v.Tag)).ToList().ForEach(v => _list.Items.Remove(v));
            foreach (var record in records)
            {
                var item = _list.Items.Cast<ListViewItem>().FirstOrDefault(v => v.Tag == record)
                           ?? _list.Items.Add(new ListViewItem(new[] { record.Name, record.TaskTypeName, string.Empty }) { Tag = record });
                item.SubItems[2].Text = record.Elapsed;
            }
            _list.EndUpdate();
        }
    }
}
