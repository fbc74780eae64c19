/*
 * Collects settings for an accounting statements report: companies, the reporting quarters found
 * for them, the fields to output and the table orientation. Choosing companies loads their
 * available report dates into the quarter list. Checking quarters picks which field set is shown,
 * split at the year 2012, and blocks a mix of years on both sides. On OK, GetSettings builds the
 * result, CheckSettings validates it, and OnSuccess receives it.
 */
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RennoTra.Forms
{
	public partial class RsbuReportSettingsForm : BaseNonmodalForm, IRsbuReportSettingsForm, INonModalForm<RsbuReportSettings>, INonModalForm, IEditableForm, IForm
	{
		private const string QUARTERS_WARNING = "Невозможен вывод отчетов за периоды одновременно до и после 2012 года";
		private readonly IUniversalFieldsProvider _fieldsProvider;
		private RsbuFieldsType _curYear;
		/// <summary>
		/// Given company ids, returns their report list entries; InitForm reads only period_date
		/// from each entry.
		/// </summary>
		public Func<IEnumerable<TypedId>, IEnumerable<Efir.DataHub.Models.Models.Emitent.RsbuReportListFields>> ReportsListLoader { get; set; }
		public Action<RsbuReportSettings, object> OnSuccess { get; set; }
		/// <summary>
		/// Stops the mixed-period warning from repeating on each later check change until the
		/// selection is valid again.
		/// </summary>
		private bool _showWarning = true;

		public RsbuReportSettingsForm(IEfirContainer requirements, IUniversalFieldsProvider fieldsProvider) : base(requirements)
		{
			InitializeComponent();
			_fieldsProvider = fieldsProvider;
			columnsControl1.FieldsProvider = fieldsProvider;
			// Lets the companies editor resolve its entries through the companies cache.
			oreCompanies.ResolveCache<DataHubAdapter.ICompaniesCache>(false);
			lvQuarters.ItemChecked += delegate (object s, ItemCheckedEventArgs e)
			{
				SetColumns();
			};
			oreCompanies.OnItemsChanged += delegate
			{
				SetCompaniesWarnings();
			};
			okCancelHelp1.OnOk += delegate
			{
				// Ok builds settings with GetSettings, checks them with CheckSettings, then passes
				// them to OnSuccess.
				return TryValidate(GetSettings, CheckSettings, OnSuccess);
			};
		}

		public void InitForm(RsbuReportSettings settings, object worksheet)
		{
			CommonFunc.SetWorksheet(oreCompanies, worksheet);
			oreCompanies.Settings = settings;
			columnsControl1.Settings = settings;
			Action<System.Collections.Generic.IEnumerable<TypedId>> load_quarters = delegate (System.Collections.Generic.IEnumerable<TypedId> ids)
			{
				// With no ids or no loader set, the quarter list keeps its current items.
				if (!ids.HasAny() || ReportsListLoader == null)
				{
					return;
				}
				// Each period date appears once, in ascending order, whatever the number of
				// reports that share it.
				System.Linq.IOrderedEnumerable<DateTime> orderedEnumerable = ReportsListLoader(ids)?.Select((Efir.DataHub.Models.Models.Emitent.RsbuReportListFields v) => v.period_date).Distinct().OrderBy((DateTime v) => v);
				if (!orderedEnumerable.HasAny())
				{
					return;
				}
				// Check marks carry over from the list as it stands, or come from the saved
				// settings if the list is still empty.
				DateTime[] checkedQuarters = lvQuarters.Items.Count > 0 ? GetQuarters().Quarters : settings.Quarters;
				lvQuarters.Items.Clear();
				orderedEnumerable.ForEach(delegate (DateTime v)
				{
					ListViewItem listViewItem = lvQuarters.Items.Add($"{v.Year} - {v.DateQuarter()} кв");
					ListViewItem listViewItem2 = listViewItem;
					DateTime[] quarters = checkedQuarters;
					// Check marks come from the previous list state, or from the saved settings on the first load.
					listViewItem2.Checked = quarters != null && quarters.Contains(v);
					listViewItem.Tag = v;
				});
			};
			load_quarters(((GenericAddressSettings)settings).Codes);
			SetColumns();
			SetLayout(settings.TableLayout);
			ShowForm(worksheet);
			// Later company loads rebuild the list from the ids already in the editor plus the new
			// ones, so quarters of all chosen companies stay listed.
			oreCompanies.OnObjectsLoaded += (System.Collections.Generic.IEnumerable<TypedId> typedIds) => load_quarters(oreCompanies.TypedIds.Concat(typedIds));
		}

		private bool HasBothPeriods(DateTime[] quarters)
		{
			if (_curYear != 0)
			{
				// True only when the quarters include a year before 2012 and a year of 2012 or
				// later, e.g. 2011 and 2013. An empty array gives false, since both All checks
				// pass. A zero _curYear always gives false.
				return !(quarters.All((DateTime q) => q.Year < 2012)) && !(quarters.All((DateTime q) => q.Year >= 2012));
			}
			return false;
		}

		private void SetColumns()
		{
			var (array, item, rsbuFieldsType) = GetQuarters();
			// The hint panel stays visible only while no quarter is checked.
			fieldsSplitContainer.Panel1Collapsed = array.Any();
			if (HasBothPeriods(array))
			{
				if (_showWarning)
				{
					ShowWarning("Невозможен вывод отчетов за периоды одновременно до и после 2012 года");
				}
				_showWarning = false;
				// A mixed selection leaves the field list and _curYear as they were.
				return;
			}
			// The field set follows the latest checked year: 2012 or later selects NewVersion.
			_curYear = rsbuFieldsType;
			System.Collections.Generic.IEnumerable<RsbuColumns> fields = _fieldsProvider.GetCastedFields<RsbuColumns>().Where((RsbuColumns v) => v.YEAR_TYPE == _curYear || v.YEAR_TYPE == RsbuFieldsType.Undefined);
			columnsControl1.SetFields(fields);
			_showWarning = true;
		}

		private void SetCompaniesWarnings()
		{
			EmptyCompaniesLabel.Visible = !oreCompanies.HasVisibleItems;
			lvQuarters.Visible = oreCompanies.HasVisibleItems;
		}

		private (DateTime[] Quarters, RsbuFieldsType StartFrom, RsbuFieldsType EndOn) GetQuarters()
		{
			// Items without a Tag are skipped, so only checked items that carry a date are
			// counted.
			DateTime[] array = (from i in lvQuarters.Items.Cast<ListViewItem>().NoNulls((ListViewItem i) => i?.Tag)
				where i.Checked
				select (DateTime)i.Tag).ToArray();
			if (!array.HasAny())
			{
				return (Quarters: array, StartFrom: RsbuFieldsType.Undefined, EndOn: RsbuFieldsType.Undefined);
			}
			// For 2010 and 2013, StartFrom is OldVersion and EndOn is NewVersion; two dates in
			// 2014 give NewVersion for both.
			RsbuFieldsType item = ((array.Min((DateTime v) => v.Year) <= 2011) ? RsbuFieldsType.OldVersion : RsbuFieldsType.NewVersion);
			RsbuFieldsType rsbuFieldsType = ((array.Max((DateTime v) => v.Year) >= 2012) ? RsbuFieldsType.NewVersion : RsbuFieldsType.OldVersion);
			return (Quarters: array, StartFrom: item, EndOn: rsbuFieldsType);
		}

		private void SetLayout(TableLayout layout)
		{
			rbHorizontal.Checked = layout == TableLayout.Horizontal;
			rbVertical.Checked = layout == TableLayout.Vertical;
		}

		private TableLayout GetLayout()
		{
			// With neither button checked, the layout falls back to Vertical.
			if (!rbHorizontal.Checked)
			{
				return TableLayout.Vertical;
			}
			return TableLayout.Horizontal;
		}

		/// <summary>
		/// Checks run in order: companies, then at least one quarter, then no mix of years on both
		/// sides of 2012. Only the first failure is shown.
		/// </summary>
		public bool CheckSettings(RsbuReportSettings settings)
		{
			if (!SettingsValidator.TryValidateCompanies(settings, out var message))
			{
				ShowWarning(message);
				return false;
			}
			DateTime[] quarters = GetQuarters().Quarters;
			if (!quarters.Any())
			{
				ShowWarning("Не выбран ни один квартал");
				return false;
			}
			if (HasBothPeriods(quarters))
			{
				ShowWarning("Невозможен вывод отчетов за периоды одновременно до и после 2012 года");
				return false;
			}
			return true;
		}

		public RsbuReportSettings GetSettings()
		{
			RsbuReportSettings rsbuReportSettings = CommonFunc.CombineSettings(oreCompanies.Settings, columnsControl1.Settings) as RsbuReportSettings;
			DateTime[] quarters = GetQuarters().Quarters;
			// Quarters are read from the list's check marks, not from the combined settings.
			rsbuReportSettings.Quarters = quarters.ToArray();
			rsbuReportSettings.TableLayout = GetLayout();
			return rsbuReportSettings;
		}
	}
}
