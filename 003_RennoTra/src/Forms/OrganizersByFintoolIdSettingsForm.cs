/*
 * Settings dialog for an organizers query: the user picks instrument or company codes, roles from
 * a tree, output fields, coverage, global or DFA instruments and an output target. InitForm loads
 * a settings object into the child controls and shows the form non-modally. OK passes GetSettings,
 * CheckSettings and OnSuccess to TryValidate. Switching between global and DFA goes through
 * UpdateAfterChangeInstrumentsType, which swaps the code cache, field list, fields command and
 * role tree and clears the selected roles. The DFA privilege and role list load lazily and block
 * the calling thread. InitForm must run before any type click, since it sets the current radio
 * button.
 */
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    public partial class OrganizersByFintoolIdSettingsForm : BaseNonmodalForm, IOrganizersByIdsSettingsForm
    {
        /// <summary>
        /// Field names given to every roles cache built in UpdateAfterChangeInstrumentsType.
        /// </summary>
        private static readonly string[] _cacheFields = new string[] { "Code", "RoleId", "NameRus" };

        /// <summary>
        /// Set only by InitForm from settings.IsInstruments and never cleared; it picks the
        /// instrument-code branch over the company-code branch.
        /// </summary>
        private bool _isInstruments = false;
        private readonly IUniversalFieldsProvider _fieldsProvider;
        private readonly Lazy<IEnumerable<OrgRole>> _allRoles;
        private readonly Lazy<bool> _hasDfaSubscription;

        /// <summary>
        /// Rebuilt on every type change, and GetSettings maps selected role codes through it, so it
        /// has to match the tree currently loaded.
        /// </summary>
        VeryLightCache<ITreeRecord> _rolesCache;
        // радиокнопка с текущим значением
        RadioButton _rbCurrentInstrumentsType;
        // Изменялся ли список ролей или список полей
        bool _columnsChanged = false;
        /// <summary>
        /// Four field-list commands read from the settings in InitForm; a cast that does not match
        /// the settings type leaves its pair null. The active one goes to the columns control on
        /// each type change.
        /// </summary>
        private Action _instrumentByCompanyFieldsCmd;
        private Action _dfaInstrumentByCompanyFieldsCmd;
        private Action _companyByInstrumentFieldsCmd;
        private Action _dfaCompanyByInstrumentFieldsCmd;

        /// <summary>
        /// Receives the gathered settings and an object once OK passes validation; it is handed to
        /// TryValidate, not called here.
        /// </summary>
        public Action<BaseOrganizersByIdsSettings, object> OnSuccess { get; set; }

        public OrganizersByFintoolIdSettingsForm(IEfirContainer requirements, IInfoComProvider infoComProvider, ISubscriptionProvider subscriptionProvider, IUniversalFieldsProvider fieldsProvider)
            : base(requirements)
        {
            // form design
            InitializeComponent();

            columnsTreeControl1.FieldsProvider = fieldsProvider;
            _fieldsProvider = fieldsProvider;
            // Task.Run runs the async check on the thread pool, so blocking on it with GetResult
            // waits without needing the UI context to resume it. The first read happens in
            // InitForm.
            _hasDfaSubscription = new Lazy<bool>(() => Task.Run(() => subscriptionProvider.HasPrivilegeAsync(Privilege.DataHubForExcelDfa)).GetAwaiter().GetResult());
            // Its DFA argument reads the privilege, so the first role load also forces the
            // privilege check.
            _allRoles = new Lazy<IEnumerable<OrgRole>>(() => Task.Run(() => infoComProvider.GetOrgRolesTreeAsync(false, _hasDfaSubscription.Value)).GetAwaiter().GetResult());

            //
            // ok
            //
            okCancelHelp1.OnOk += () => this.TryValidate(
                this.GetSettings,
                this.CheckSettings,
                OnSuccess
                );

            // The designer turns AutoCheck off on both buttons, so a click does not move the check
            // by itself; InstrumentsType_Change decides, and a No answer leaves the selection as
            // it was.
            rbDfa.Click += (s, e) => InstrumentsType_Change(s as RadioButton);
            rbGlobal.Click += (s, e) => InstrumentsType_Change(s as RadioButton);
            // Merely entering the fields control counts as a change, so switching type will prompt
            // even if nothing was edited.
            columnsTreeControl1.Enter += (s, e) => _columnsChanged = true;
        }

        /// <summary>
        /// Asks for confirmation only when roles are selected or the fields control has been
        /// entered, since the switch clears both.
        /// </summary>
        private void InstrumentsType_Change(RadioButton sender)
        {
            // выбрано то же что и до этого
            if (sender == _rbCurrentInstrumentsType)
                return;

            // проверки наличия введенного
            if (sender != null)
            {
                if (filteredTree1.Settings.Codes.HasAny() || _columnsChanged)
                {
                    if (UI.MessageBox.AskYesNo("Вы действительно хотите изменить тип инструментов? Выбранные поля и роли будут сброшены", "Подтвердите изменение типа инструментов") == UI.DialogResult.No)
                        return;
                }
            }

            // все проверки пройдены - меняем
            _rbCurrentInstrumentsType.Checked = false;
            // Both checks are set by hand because AutoCheck is off.
            sender.Checked = true;   
            _rbCurrentInstrumentsType = sender;
            UpdateAfterChangeInstrumentsType();
        }

        /// <summary>
        /// The pair of _isInstruments and rbDfa picks one of four setups for the code cache, field
        /// list and fields command. The role tree is then rebuilt and its selection cleared.
        /// </summary>
        private void UpdateAfterChangeInstrumentsType()
        {
            _columnsChanged = false;

            if (_isInstruments)
            {
                //
                // по инструментам
                //
                if (rbDfa.Checked)
                {
                    //
                    // ЦФА
                    //
                    tabPageCodes.Text = "ЦФА";
                    objectRefEdit1.ResolveCache<DataHubAdapter.IDfaInstrumentsCache>(true);
                    columnsTreeControl1.SetFields(_fieldsProvider.GetFields<DfaCompanyByFintoolOrganizersFieldsEx>(), true);
                    columnsTreeControl1.FieldsCommand = _dfaCompanyByInstrumentFieldsCmd;
                    // Coverage does not apply to DFA, so the group is disabled in both DFA
                    // branches and enabled in both global ones.
                    gbCoverage.Enabled = false;
                }
                else
                {
                    //
                    // Глобальные
                    //
                    tabPageCodes.Text = "Инструменты";
                    objectRefEdit1.ResolveCache<DataHubAdapter.IFinToolCache>(true);
                    columnsTreeControl1.SetFields(_fieldsProvider.GetFields<OrganizersByFintoolIdEx>(), true);
                    columnsTreeControl1.FieldsCommand = _companyByInstrumentFieldsCmd;
                    gbCoverage.Enabled = true;
                }
            }
            else
            {
                //
                // по организациям
                //
                tabPageCodes.Text = "Компании";

                // Company codes use the same cache for global and DFA; only the field list
                // differs.
                objectRefEdit1.ResolveCache<DataHubAdapter.ICompaniesCache>(true);
                if (rbDfa.Checked)
                {
                    //
                    // ЦФА
                    //
                    columnsTreeControl1.SetFields(_fieldsProvider.GetFields<DfaFintoolByCompanyOrganizersFieldsEx>(), true);
                    columnsTreeControl1.FieldsCommand = _dfaInstrumentByCompanyFieldsCmd;
                    gbCoverage.Enabled = false;
                }
                else
                {
                    //
                    // Глобальные
                    //
                    columnsTreeControl1.SetFields(_fieldsProvider.GetFields<OrganizersByFininstIdFieldsEx>(), true);
                    columnsTreeControl1.FieldsCommand = _instrumentByCompanyFieldsCmd;
                    gbCoverage.Enabled = true;
                }
            }

            // Direct parents of DFA roles. In DFA mode a DFA role X under parent P shows both X
            // and P, but P's own parent is left out.
            var dfaParents = _allRoles.Value.Where(r => r.Dfa.Is()).Select(r => r.GetParentId()).ToHashSetInvariant();

            // Global mode drops the role coded "Dfa" and its direct children.
            var roles = rbDfa.Checked ? _allRoles.Value.Where(v => v.Dfa.Is() || dfaParents.Contains(v.GetId())) : _allRoles.Value.Where(v => !v.GetParentId().EqualsInvariant("Dfa") && !v.Code.EqualsInvariant("Dfa"));

            // Only roles whose GroupCode passes Is() enter the cache, while the tree loads every
            // filtered role.
            _rolesCache = new VeryLightCache<ITreeRecord>(roles.Where(v => v.GroupCode.Is()), _cacheFields);
            filteredTree1.LoadTree(roles, _rolesCache);
            // Empty settings clear the role selection; InitForm puts saved roles back afterward.
            filteredTree1.Settings = new GenericAddressSettings();
        }


        public void InitForm(BaseOrganizersByIdsSettings settings, object worksheet)
        {
            // Every child control gets the worksheet before settings are assigned.
            CommonFunc.SetWorksheet(new IWorksheet[] { objectRefEdit1, filteredTree1, columnsTreeControl1, outputRefEdit1 }, worksheet);
            columnsTreeControl1.Settings = settings;
            objectRefEdit1.Settings = settings;
            outputRefEdit1.Settings = settings;

            _instrumentByCompanyFieldsCmd = (settings as OrganizersByFininstIdsSettings)?.InstrumentByCompanyFieldsCmd;
            _dfaInstrumentByCompanyFieldsCmd = (settings as OrganizersByFininstIdsSettings)?.DfaInstrumentByCompanyFieldsCmd;
            _companyByInstrumentFieldsCmd = (settings as OrganizersByFintoolIdsSettings)?.CompanyByInstrumentFieldsCmd;
            _dfaCompanyByInstrumentFieldsCmd = (settings as OrganizersByFintoolIdsSettings)?.DfaCompanyByInstrumentFieldsCmd;


            // RolesDictionary is read at click time and invoked only if set.
            llRolesDictionary.LinkClicked += (s, a) => settings.RolesDictionary?.Invoke();

            if (settings.IsInstruments)
                _isInstruments = true;

            // Without the privilege the group is disabled and the designer default, rbGlobal,
            // stays checked, so settings.IsDfa is not applied.
            if (!_hasDfaSubscription.Value)
                gbTypeInstruments.Enabled = false;
            else
            {
                rbDfa.Checked = settings.IsDfa;
                rbGlobal.Checked = !settings.IsDfa;
            }

            // The selection is copied before the field list loads and restored after, so whatever
            // loading does to settings.SelectedFields is undone. Reassigning Settings hands the
            // restored selection to the control.
            var tempSelectedFields = settings.SelectedFields?.ToArray();
            UpdateAfterChangeInstrumentsType();
            settings.SelectedFields = tempSelectedFields;
            columnsTreeControl1.Settings = settings;
            // Must be set before any click reaches InstrumentsType_Change, which unchecks this
            // button.
            _rbCurrentInstrumentsType = rbDfa.Checked ? rbDfa : rbGlobal;

            // Comes after the update, which resets the role selection to empty.
            filteredTree1.Settings = settings.Roles ?? new GenericAddressSettings();

            SetCoverType(settings.CoverType);

            // show non-modal form
            ShowForm(worksheet);
        }

        /// <summary>
        /// Stops at the first problem, empty codes first, then fields; each shows a warning and
        /// opens the tab where it can be fixed.
        /// </summary>
        public bool CheckSettings(BaseOrganizersByIdsSettings settings)
        {
            if (settings.Codes.HasNothing())
            {
                ShowWarning("Должен быть задан список инструментов");
                tabControl1.SelectedTab = tabPageCodes;
                return false;
            }

            if (!SettingsValidator.TryValidateSelectedFields(settings, out string message))
            {
                ShowWarning(message);
                tabControl1.SelectedTab = tabPageFields;
                return false;
            }

            return true;
        }

        public BaseOrganizersByIdsSettings GetSettings()
        {
            // The three controls' settings are merged, then roles, type and coverage are added.
            var settings = CommonFunc.CombineSettings(columnsTreeControl1.Settings, objectRefEdit1.Settings, outputRefEdit1.Settings) as BaseOrganizersByIdsSettings;
            settings.Roles = filteredTree1.Settings as GenericAddressSettings;
            // Selected role codes found in _rolesCache become RoleId values, with 0 for a role
            // that has none.
            settings.RoleIds = _rolesCache.FindItems(filteredTree1.Settings.Codes).Item1.Select(r => (r.Value as OrgRole).RoleId ?? 0).ToArray();
            settings.IsDfa = rbDfa.Checked;
            settings.CoverType = GetCoverType();
            return settings;
        }

        /// <summary>
        /// Checks Full, Nominal, Any in that order; if none is checked the result is All.
        /// </summary>
        private CoverType GetCoverType()
        {
            if (rbFull.Checked) return CoverType.Full;
            if (rbNominal.Checked) return CoverType.Nominal;
            if (rbAny.Checked) return CoverType.Any;

            return CoverType.All;
        }

        /// <summary>
        /// Only Full, Nominal and Any check a button; All or any other value leaves the current
        /// check, which the designer starts on rbAll.
        /// </summary>
        private void SetCoverType(CoverType coverType)
        {
            if (coverType == CoverType.Full) rbFull.Checked = true;
            if (coverType == CoverType.Nominal) rbNominal.Checked = true;
            if (coverType == CoverType.Any) rbAny.Checked = true;
        }
    }
}
