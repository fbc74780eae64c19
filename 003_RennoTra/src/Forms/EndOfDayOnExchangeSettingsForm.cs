/*
 * Dialog for end-of-day exchange settings, with tabs for instruments (index 0), trade sites (1),
 * period (2) and fields (3). InitForm loads the exchange tree, binds the child controls to the
 * worksheet, shows the form and then fills the controls. On OK, GetSettings merges the child
 * controls' settings with the trade-site choices, and CheckSettings vets the result before it goes
 * to OnSuccess.
 */
using System;
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;

namespace RennoTra.Forms
{
    public partial class EndOfDayOnExchangeSettingsForm : BaseNonmodalForm, IEndOfDayOnExchangeSettingsForm
    {
        private readonly ITradingInstrumentsProvider _dataProvider;

        /// <summary>
        /// Run when the link at the bottom of the trade-sites tab is clicked; nothing happens while
        /// it is null.
        /// </summary>
        public Action ExchangesDictionary { get; set; }

        /// <summary>
        /// InitForm also calls this with two nulls when no exchange tree is returned.
        /// </summary>
        public Action<EndOfDayOnExchangesSettings, object> OnSuccess
        { get; set; }

        public EndOfDayOnExchangeSettingsForm(IEfirContainer requirements, IUniversalFieldsProvider fieldsProvider,
            ITradingInstrumentsProvider dataProvider) : base(requirements)
        {
            InitializeComponent();
            // The board tree is editable only while "selected trade sites" is checked. The
            // designer starts it disabled with the default site checked, and LoadSettings toggles
            // it through this handler when it checks a radio button.
            rbSelectedTradeSites.CheckedChanged += (s, a) =>
            { boardsTree.Enabled = rbSelectedTradeSites.Checked; };
            columnsControl1.FieldsProvider = fieldsProvider;
            columnsControl1.SetFields(fieldsProvider.GetFields<EndOfDayOnExchangeFieldsEx>());
            _dataProvider = dataProvider;
            objectRefEdit1.ResolveCache<ITradingInstrumentsCache>();
            llExchanges.LinkClicked += (s, e) => ExchangesDictionary?.Invoke();
            okCancelHelp1.OnOk += () => this.TryValidate(GetSettings, CheckSettings, OnSuccess);
        }

        public void InitForm(EndOfDayOnExchangesSettings settings, object worksheet)
        {
            // Blocks the calling thread until the exchange tree has been fetched on a pool thread.
            var exchanges = Task.Run(async () => await _dataProvider.GetExchangeTreeAsync()).Result;
            if (exchanges == null)
            {
                // With no tree, the form is disposed without ever being shown.
                OnSuccess?.Invoke(null, null);
                Dispose();
                return;
            }
            CommonFunc.SetWorksheet(new IWorksheet[]
            { objectRefEdit1, dateFromToRef1, columnsControl1, boardsTree }, worksheet);
            var cache = SimpleCacheFactory.CreateExchangeTreeCache(exchanges);
            boardsTree.LoadTree(exchanges, cache);
            ShowForm(worksheet);
            LoadSettings(settings);
        }

        private void LoadSettings(EndOfDayOnExchangesSettings settings)
        {
            dateFromToRef1.Settings = settings;
            objectRefEdit1.Settings = settings;
            columnsControl1.Settings = settings;
            boardsTree.Settings = settings.TradeSites;
            cbOfficial.Checked = settings.IsOfficial;
            if (settings.UseDefaultTradeSite)
                rbDefaultTradeSite.Checked = true;
            else
                rbSelectedTradeSites.Checked = true;
        }

        public bool CheckSettings(EndOfDayOnExchangesSettings settings)
        {
            if (!SettingsValidator.TryValidateDateFromTo(settings, out var comment))
            {
                // Checks run in this order: date range, instruments, start-date rule, fields. The
                // first failure switches to the tab holding the bad input, warns and returns
                // false.
                tabControl.SelectedIndex = 2;
                ShowWarning(comment);
                return false;
            }
            if (!SettingsValidator.TryValidateInstruments(settings, out comment))
            {
                tabControl.SelectedIndex = 0;
                ShowWarning(comment);
                return false;
            }
            var dateFrom = settings.DateFromValueAddress.Value;
            var dateTo = settings.DateToValueAddress.Value;
            // A start date after today is rejected only when there is no end date. With today the
            // 10th, From = 11th and To empty fails; From = 11th with any To passes this check.
            if (dateFrom.HasValue && dateFrom.Value > DateTime.Today.ToUnspecified() && !dateTo.HasValue)
            {
                tabControl.SelectedIndex = 2;
                ShowWarning("Дата, указанная в поле \"Дата С\" некорректна. " +
                    "Значение должно быть не позже предыдущего торгового дня.");
                return false;
            }
            if (!SettingsValidator.TryValidateSelectedFields(settings, out comment))
            {
                tabControl.SelectedIndex = 3;
                columnsControl1.Select();
                ShowWarning(comment);
                return false;
            }
            return true;
        }

        public EndOfDayOnExchangesSettings GetSettings()
        {
            var set = CommonFunc.CombineSettings(
                columnsControl1.Settings,
                objectRefEdit1.Settings,
                dateFromToRef1.Settings) as EndOfDayOnExchangesSettings;
            set.UseDefaultTradeSite = rbDefaultTradeSite.Checked;
            set.IsOfficial = cbOfficial.Checked;
            // For the default site, the tree gets an empty GenericAddressSettings, so TradeSites
            // comes back with no sites selected.
            if (rbDefaultTradeSite.Checked)
            {
                boardsTree.Settings = new GenericAddressSettings();
            }
            set.TradeSites = boardsTree.Settings as GenericAddressSettings;
            return set;
        }
    }
}
