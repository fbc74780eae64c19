/*
 * Shows a tool window that lists running paged data loads, one row each with command name,
 * worksheet, progress bar and cancel button. AddPaging registers a display item with
 * PagersConsole, adds its row and starts a background task that fetches pages through the
 * request's FetchAllPages, giving it a per-page fetch delegate and a per-page callback. The
 * callback moves that row's progress bar. When the fetch ends, finishPaging gets the result, the
 * row and its controls are removed, and the window hides once PagersConsole reports no pagers
 * left. ResizeAll keeps the columns filling the list width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DataHubAdapter;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Requests.V2;
using RennoTra.Forms;
using RennoTra.UI.PagingForm;
using RennoTra.Models;

namespace RennoTra.UI
{
    public partial class PagingListForm: BaseForm, IPagingListForm
    {
        /// <summary>
        /// Source of cancellation objects; a fresh one is taken for each fetch and for each page
        /// request.
        /// </summary>
        private readonly ICancellationSource _cancellation;
        /// <summary>
        /// Set while ResizeAll changes widths, so its own column changes do not raise
        /// ColumnWidthChanged into ResizeAll again.
        /// </summary>
        private bool _ignoreColResizeEvent;
        public int ParentHwnd { get; private set; }
        public bool IsModal => false;

        public PagingListForm(ICancellationSource cancellation)
        {
            InitializeComponent();
            _cancellation = cancellation;

            Resize += (s, e) => ResizeAll();
            FormClosed += (s, e) => PagersConsole.PagersForm = null;
            listViewEmbedding1.ColumnWidthChanged += (s, e) =>
            {
                if (!_ignoreColResizeEvent)
                    ResizeAll();
            };

            // Adds rows for pagers already in PagersConsole when the form is created.
            PagersConsole.Collection.ForEach(AddLVitem);
        }

        public void ShowForm(int excelHwnd)
        {
            ParentHwnd = excelHwnd;
            // Excel's window as the owner, none without one (as BaseForm.ShowOverExcel).
            Show(MessageBox.GetOwner(excelHwnd));

            ResizeAll();
        }

        public void AddPaging<TRequest, TResponse>(string commandName, string worksheetName, Func<TRequest, CancellationToken?, Task<IQueryResult<IEnumerable<TResponse>>>> fetch, TRequest request, Action<IQueryResult<IEnumerable<TResponse>>> finishPaging)
            where TRequest : Request, IPagedRequest, new()
            where TResponse : class, IPagingBase
        {
            var displayItem = new PagingDisplayItem
            {
                WorksheetName = worksheetName,
                CommandName = commandName,
                Cancellation = _cancellation.GetCancellation()
            };

            // Register first, then AddLVitem places the embedded controls on the item's own row.
            PagersConsole.RegisterPager(displayItem);
            AddLVitem(displayItem);
            ResizeAll();

            // The Tag lets CancelFetch get the display item back from the clicked button.
            displayItem.Button.Tag = displayItem;
            displayItem.Button.Click += (s, e) => CancelFetch((Button) s);
            // The fetch runs on a pool thread and is not awaited, so AddPaging returns at once.
            Task.Run(async () => await FetchPages(displayItem, request, fetch, finishPaging));
        }

        /// <summary>
        /// Columns 0 and 1 hold text, and the progress bar and button are embedded in columns 2 and
        /// 3 at this row's index. After the text columns fit their content, ResizeAll gives column
        /// 2 the remaining width.
        /// </summary>
        private void AddLVitem(PagingDisplayItem displayItem)
        {
            var lvi = listViewEmbedding1.Items.Add(displayItem.CommandName);
            lvi.SubItems.AddRange(new[] { displayItem.WorksheetName });
            lvi.Tag = displayItem;
            listViewEmbedding1.AddEmbeddedControl(displayItem.ProgressBar, 2, lvi.Index);
            listViewEmbedding1.AddEmbeddedControl(displayItem.Button, 3, lvi.Index);
            listViewEmbedding1.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
            listViewEmbedding1.AutoResizeColumn(1, ColumnHeaderAutoResizeStyle.ColumnContent);

            ResizeAll();
        }

        private void CancelFetch(Button button)
        {
            // Disabling the button blocks a second click.
            button.Enabled = false;
            var val = (PagingDisplayItem)button.Tag;
            val.Cancellation.Cancel();
            // Besides cancelling the page in flight, Cancelled makes FetchAllPages refuse every
            // later page without calling fetch.
            val.Cancelled = true;
            PagersConsole.CancelFetch(val.WorksheetName);
        }

        private async Task FetchPages<TRequest, TResponse>(
            PagingDisplayItem displayItem,
            TRequest request,
            Func<TRequest, CancellationToken?, Task<IQueryResult<IEnumerable<TResponse>>>> fetch,
            Action<IQueryResult<IEnumerable<TResponse>>> finishPaging)
                where TRequest : Request, IPagedRequest, new()
                where TResponse : class, IPagingBase
        {

            try
            {
                // The callback finds the item by RequestId, so each page response must carry this
                // item's id.
                request.requestId = displayItem.RequestId;
                request.pageNum = 1;
                displayItem.Cancellation = _cancellation.GetCancellation();
                var result = await request.FetchAllPages<TRequest, TResponse>(x => FetchAllPages(displayItem, x, fetch), (page, response) =>
                {
                    // Control changes go through InvokeExt because this callback runs in the task
                    // started by Task.Run.
                    this.InvokeExt(form =>
                    {
                        if (!response.Fail)
                        {
                            var item = PagersConsole.Collection.FirstOrDefault(v => v.RequestId == response.RequestId);
                            if (item != null)
                            {
                                var value = ((response as IQueryResult<IEnumerable<TResponse>>).Value);
                                // The maximum grows only from a full page, since a short page is
                                // the last one. For example, with Maximum 3 and a full page whose
                                // GetLastPage is 5, Maximum becomes 5.
                                int newMax = value.GetLastPage();
                                if (newMax > item.ProgressBar.Maximum &&
                                    value.Count() == page.pageSize)
                                {
                                    item.ProgressBar.Maximum = newMax;
                                }
                                // Value may not exceed Maximum on a ProgressBar. With Maximum 2
                                // and Value 2, Maximum becomes 3 before Value goes to 3.
                                if (item.ProgressBar.Value == item.ProgressBar.Maximum)
                                {
                                    item.ProgressBar.Maximum++;
                                }
                                item.ProgressBar.Value++;
                            }
                        }
                    });
                });
                // Runs only if the fetch returns without throwing. The finally block below runs
                // either way.
                this.InvokeExt(form => finishPaging(result));
            }
            finally
            {
                // The pager is removed from the console before the UI cleanup, and the result says
                // whether any pagers remain.
                var shouldHide = PagersConsole.RemovePagerAndIsEmpty(displayItem);
                this.InvokeExt(form =>
                {
                    try
                    {
                        listViewEmbedding1.RemoveEmbeddedControl(displayItem.ProgressBar);
                        listViewEmbedding1.RemoveEmbeddedControl(displayItem.Button);
                        var lvItem = listViewEmbedding1.Items.OfType<ListViewItem>().FirstOrDefault(v => v.Tag == displayItem);
                        if (lvItem != null)
                            listViewEmbedding1.Items.Remove(lvItem);
                    }
                    finally
                    {
                        // Kept in a finally block, so the window still hides when removing the row
                        // throws.
                        if (shouldHide)
                        {
                            this.Visible = false;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Column 3 is fixed at 150 and column 2 takes the rest minus a 50 margin. For example,
        /// with width 1172, column 0 at 200 and column 1 at 150, workWidth is 550 and column 2 gets
        /// 622.
        /// </summary>
        private void ResizeAll()
        {
            _ignoreColResizeEvent = true;
            listViewEmbedding1.Columns[3].Width = 150;
            int workWidth = listViewEmbedding1.Columns[0].Width + listViewEmbedding1.Columns[1].Width + listViewEmbedding1.Columns[3].Width + 50;
            listViewEmbedding1.Columns[2].Width = listViewEmbedding1.Width - workWidth;
            _ignoreColResizeEvent = false;
        }

        private Task<IQueryResult<IEnumerable<TResponse>>> FetchAllPages<TRequest, TResponse>(PagingDisplayItem displayItem, TRequest page, Func<TRequest, CancellationToken?, Task<IQueryResult<IEnumerable<TResponse>>>> fetch)
            where TRequest : Request, IPagedRequest, new()
            where TResponse : class, IPagingBase
        {
            // A cancelled item returns a failed result holding a TaskCanceledException instead of
            // throwing, and no request is sent.
            if (displayItem.Cancelled)
            {
                return Task.FromResult(
                    new FailQueryResult<IEnumerable<TResponse>>(
                            new TaskCanceledException("Запрос отменен пользователем"))
                        .ToIfc());
            }

            // Each page gets a new cancellation, so Cancel stops the request that is in flight at
            // that moment.
            displayItem.Cancellation = _cancellation.GetCancellation();
            return fetch(page, displayItem.Cancellation.Token);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Centering waits until the handle exists, once the window has an owner.
            this.CenterToParent();
        }

        /// <summary>
        /// A minimal failed result for refused pages: both Value properties give null or default.
        /// ToIfc returns it typed as the interface so that Task.FromResult produces the Task type
        /// the fetch delegate must return.
        /// </summary>
        private class FailQueryResult<T> : IQueryResult<T>
        {
            public FailQueryResult(Exception ex)
            {
                Exception = ex;
            }

            public Exception Exception { get; private set; }

            public bool Success => false;
            public bool Fail => true;
            public object Value => null;
            public string RequestId { get; set; }
            public object Request { get; set; }

            T IQueryResult<T>.Value => default;

            public IQueryResult<T> ToIfc() => this;
        }
    }
}
