/*
 * Keeps a shared, lock-guarded list of running paged requests, each with a progress bar, a cancel
 * button, its own request id and a cancellation source, for a pager list form to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Forms;
using RennoTra.Models;

namespace RennoTra.UI.PagingForm
{
	// Отображаемые данные
	class PagingDisplayItem
	{
		public string CommandName { get; set; }
		public string WorksheetName { get; set; }
		public System.Windows.Forms.ProgressBar ProgressBar { get; } = new System.Windows.Forms.ProgressBar { Maximum = 1 };
		public System.Windows.Forms.Button Button { get; } = new System.Windows.Forms.Button { Text = "Отменить", UseVisualStyleBackColor = true };

		/// <summary>
		/// Created once per item, so every display item gets a distinct id.
		/// </summary>
		public string RequestId { get; } = Guid.NewGuid().ToString();
		public System.Threading.CancellationTokenSource Cancellation { get; set; }
		public bool Cancelled { get; set; }
	}

	// Консоль формы
	public static class PagersConsole
	{
		static readonly List<PagingDisplayItem> _consoleStorage = new List<PagingDisplayItem>();
		static readonly object _syncRoot = new object();

		public static int PagersCount
		{
			get
			{
				lock (_syncRoot)
				{
					return _consoleStorage.Count;
				}
			}
		}
		internal static PagingDisplayItem[] Collection
		{
			get
			{
				lock (_syncRoot)
				{
					// Returns a copy, so callers can iterate it while other threads register or
					// remove pagers.
					return _consoleStorage.ToArray();
				}
			}
		}

		public static IPagingListForm PagersForm { get; set; }
		public static Action<string> CancelFetch { get; set; }

		internal static bool RemovePagerAndIsEmpty(PagingDisplayItem item)
		{
			lock (_syncRoot)
			{
				_consoleStorage.Remove(item);
				// The count is read inside the same lock as the removal, so a concurrent
				// RegisterPager cannot slip in between.
				return _consoleStorage.Count == 0;
			}
		}

		internal static void RegisterPager(PagingDisplayItem item)
		{
			lock (_syncRoot)
			{
				_consoleStorage.Add(item);
			}
		}
	}
}
