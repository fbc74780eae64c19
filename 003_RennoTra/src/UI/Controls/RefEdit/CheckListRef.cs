/*
 * A WinForms control that lets a user choose items either by ticking them in a checked list or by
 * pointing at a worksheet range whose text parses to identifiers. LoadItems must run first, since
 * it fills the list and stores the cache and selector delegates that Settings and SetItems use.
 * Ticking an item by hand clears the range address, while a change to the range's address or value
 * re-ticks the list from the parsed identifiers. Settings reads from the range when an address is
 * set, and otherwise from the ticked items.
 */
using Common;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.SystemEx;
using Efir.DataHub.Models;
using Newtonsoft.Json;
using NetOffice;
using NetOffice.ExcelApi;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RefEditControl;
using System.Drawing;

namespace RennoTra.UI.Controls.RefEdit
{
	public class CheckListRef<T> : UserControl, IWorksheet
	{
		private IEnumerable<T> _items;
		private VeryLightCache<T> _itemsCache;
		private Func<T, string> _itemsSelector;
		private IEnumerable<Func<T, string>> _itemsFieldsSelectors;
		private Func<T, string> _toStringMethod;
		/// <summary>
		/// True only while code sets a tick itself, so the ItemCheck handler leaves the range
		/// address alone.
		/// </summary>
		private bool _ignoreItemCheck;
		private ValueAddress<string[]> _settings;

		private IContainer components;
		private RefEditDotNet RefEdit1;
		private GroupBox gbRoles;
		private BackgroundWorker backgroundWorker1;
		private CheckedListBox ComboListBox1;

		public bool IsEnabled
		{
			get
			{
				return ComboListBox1.Enabled;
			}
			set
			{
				ComboListBox1.Enabled = value;
				RefEdit1.Enabled = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Worksheet Worksheet {
			get => RefEdit1.Worksheet;
			set
			{
				RefEdit1.Worksheet = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ValueAddress<string[]> Settings
		{
			get
			{
				// With an address, the range text is parsed and looked up in the cache, and a
				// failed parse gives an empty array bound to that address. Without an address, the
				// ticked items are mapped through the item selector and carry no address.
				_settings = RefEdit1.Address.Is()
					? RefEdit1.SelectionValueFiltered.TryParse(out string[] parsedRoles)
						? _itemsCache.FindItems(parsedRoles.Select(r => new TypedId(r))).entity.Values.Select(_itemsSelector).ToArray().GetValueAddress(RefEdit1.Address)
						: new string[] { }.GetValueAddress(RefEdit1.Address)
					: ComboListBox1.CheckedItems.Cast<T>().Select(_itemsSelector).ToArray().GetValueAddress();
				return _settings;
			}
			set
			{
				_settings = value;
				var items = (value.Value ?? new string[] { }).ToHashSetInvariant();
				// An item is ticked when any of its field selectors yields a value in the given
				// set. The address is assigned only after the ticks are set.
				ComboListBox1.Items.Cast<T>().ForEach((v, i) => SetItemChecked(i, _itemsFieldsSelectors.Any(f => items.Contains(f(v)))));
				RefEdit1.Address = value.Address;
			}
		}

		public CheckListRef()
		{
			InitializeComponent();
			ComboListBox1.ItemCheck += (s, e) =>
			{
				if (!_ignoreItemCheck)
				{
					RefEdit1.Address = null;
				}
			};
			ComboListBox1.Format += (s, e) => ItemToString(s, e);
			RefEdit1.AddressChanged += (sender, e) => SetItems();
			RefEdit1.RangeValueChanged += (sender, e) => SetItems();
		}

		public void LoadItems(IEnumerable<T> items,
			VeryLightCache<T> itemsCache,
			Func<T, string> itemsSelector,
			Func<T, string> toStringMethod,
			IEnumerable<Func<T, string>> itemsFieldsSelectors)
		{
			_items = items;
			_itemsCache = itemsCache;
			_itemsSelector = itemsSelector;
			_toStringMethod = toStringMethod;
			_itemsFieldsSelectors = itemsFieldsSelectors;
			ComboListBox1.Items.AddRange(_items.Select(i => (object)i).ToArray());
			ComboListBox1.DisplayMember = "shortname_rus";
		}

		private void ItemToString(object sender, ListControlConvertEventArgs e)
		{
			e.Value = _toStringMethod((T)e.ListItem);
		}

		private void SetItemChecked(int index, bool value)
		{
			// Raise the flag around the call, so this programmatic tick is not treated as a user
			// edit.
			_ignoreItemCheck = true;
			ComboListBox1.SetItemChecked(index, value);
			_ignoreItemCheck = false;
		}

		private void SetItems()
		{
			// Before LoadItems has filled the list, there is nothing to tick.
			if (ComboListBox1.Items.Count == 0)
			{
				return;
			}
			// All ticks are cleared first, so a range that fails to parse leaves nothing ticked.
			ComboListBox1.Items.Cast<object>().ForEach((eventType, i) =>
			{
				SetItemChecked(i, false);
			});
			if (!RefEdit1.SelectionValueFiltered.TryParse(out string[] parsedRoles))
			{
				return;
			}
			parsedRoles.ForEach(role =>
			{
				var (found, notFound) = _itemsCache.FindItems(new TypedId[] { new TypedId(role) });
				if (found.Any())
				{
					// Each identifier the cache finds is matched to a list item by comparing
					// selector output, using the first cache hit only.
					var index = ComboListBox1.Items.Cast<T>().IndexOf((v) => _itemsSelector(v) == _itemsSelector(found.Values.First()));
					SetItemChecked(index, true);
				}
			});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			RefEdit1 = new RefEditDotNet();
			gbRoles = new GroupBox();
			ComboListBox1 = new CheckedListBox();
			backgroundWorker1 = new BackgroundWorker();
			gbRoles.SuspendLayout();
			SuspendLayout();
			// 
			// RefEdit1
			// 
			RefEdit1.BackColor = SystemColors.Control;
			RefEdit1.Dock = DockStyle.Top;
			RefEdit1.Location = new Point(3, 18);
			RefEdit1.Name = "RefEdit1";
			RefEdit1.Size = new Size(616, 28);
			RefEdit1.TabIndex = 6;
			// 
			// gbRoles
			// 
			gbRoles.Controls.Add(ComboListBox1);
			gbRoles.Controls.Add(RefEdit1);
			gbRoles.Dock = DockStyle.Fill;
			gbRoles.Location = new Point(0, 0);
			gbRoles.Name = "gbRoles";
			gbRoles.Size = new Size(622, 433);
			gbRoles.TabIndex = 7;
			gbRoles.TabStop = false;
			// 
			// ComboListBox1
			// 
			ComboListBox1.CheckOnClick = true;
			ComboListBox1.Dock = DockStyle.Fill;
			ComboListBox1.Enabled = false;
			ComboListBox1.FormattingEnabled = true;
			ComboListBox1.Location = new Point(3, 46);
			ComboListBox1.Margin = new Padding(4);
			ComboListBox1.Name = "ComboListBox1";
			ComboListBox1.Size = new Size(616, 384);
			ComboListBox1.TabIndex = 7;
			// 
			// CheckListRef
			// 
			AutoScaleDimensions = new SizeF(8F, 16F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(gbRoles);
			Name = "CheckListRef";
			Size = new Size(622, 433);
			gbRoles.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
