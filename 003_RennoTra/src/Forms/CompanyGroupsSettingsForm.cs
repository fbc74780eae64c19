/*
 * Edits a CompanyGroupsSettings object for a worksheet. InitForm copies the groups type, picks the
 * field set for the columns tab, binds the company, column and result-type controls to the
 * worksheet, loads the settings into the controls and shows the form. When OK is clicked, the form
 * gathers the settings from the controls, validates them, and hands them on through OnSuccess.
 */
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.SystemEx;
using RennoTra.UI;
using DataHubAdapter;
using System;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    public partial class CompanyGroupsSettingsForm : BaseNonmodalForm, ICompanyGroupsSettingsForm
    {
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public Action<CompanyGroupsSettings, object> OnSuccess { get; set; }

        public CompanyGroupsType GroupsType { get; set; }

        public CompanyGroupsSettingsForm(IEfirContainer requirements, IUniversalFieldsProvider universalFieldsProvider) : base(requirements)
        {
            InitializeComponent();
            _fieldsProvider = universalFieldsProvider;
            columnsControl1.FieldsProvider = _fieldsProvider;

            oreCompanies.ResolveCache<ICompaniesCache>(false);

            // The lambda reads OnSuccess when OK is clicked, not at construction, so callers may
            // assign OnSuccess after the form is built.
            okCancelHelp1.OnOk += () => TryValidate(GetSettings, CheckSettings, OnSuccess);

            resultTypeIdComboRef.SetEnumValues<CompanyGroupsResultTypeAffilatesDesc>(false);
        }

        private void UpdateFields()
        {
            // Every type other than ByInclusions, ByAffiliates included, gets the universal
            // members field set.
            if (GroupsType == CompanyGroupsType.ByInclusions)
                columnsControl1.SetFields(_fieldsProvider.GetFields<CompanyGroupsByInclusionsFieldsEx>());
            else
                columnsControl1.SetFields(_fieldsProvider.GetFields<UniversalCompanyGroupsMembersFieldsEx>());
        }

        public void InitForm(CompanyGroupsSettings settings, object worksheet)
        {
            GroupsType = settings.GroupsType;

            if (GroupsType == CompanyGroupsType.ByAffiliates)
            {
                // Only ByAffiliates changes the caption; other types keep the designer title.
                Text = "Список связанных компаний";
            }

            // Runs after GroupsType is assigned, since UpdateFields branches on it.
            UpdateFields();

            CommonFunc.SetWorksheet(new IWorksheet[] { oreCompanies, columnsControl1, resultTypeIdComboRef }, worksheet);
            ApplySettings(settings);
            ShowForm(worksheet);
        }

        public void ApplySettings(CompanyGroupsSettings settings)
        {
            CommonFunc.SetDate(dtpActualDate, settings.Date);
            oreCompanies.Settings = settings;
            columnsControl1.Settings = settings;
            resultTypeIdComboRef.Value = settings.ResultTypeId;
        }

        public CompanyGroupsSettings GetSettings()
        {
            // The column and company settings are merged into one object. The date and result type
            // come from controls with no settings object of their own, so they are set on it
            // afterwards.
            var settings = (CommonFunc.CombineSettings(columnsControl1.Settings, oreCompanies.Settings) as CompanyGroupsSettings);
            settings.Date = CommonFunc.GetDate(dtpActualDate);
            settings.ResultTypeId = resultTypeIdComboRef.GetValue<CompanyGroupsResultTypeAffilatesDesc>();
            return settings;
        }

        public bool CheckSettings(CompanyGroupsSettings settings)
        {
            string message;
            // Checks run in order: companies, selected fields, result type. The first failure
            // switches to the tab holding that input, warns, and returns false, so later checks
            // are skipped.
            if (!settings.TryValidateCompanies(out message))
            {
                tabControl1.SelectedTab = mainTabPage;
                ShowWarning(message);
                return false;
            }

            if (!settings.TryValidateSelectedFields(out message))
            {
                tabControl1.SelectedTab = columnsTabPage;
                ShowWarning(message);
                return false;
            }

            if(!resultTypeIdComboRef.IsValueCorrect())
            {
                // Lists the enum names joined by commas; unlike the checks above, this one does
                // not switch tabs.
                ShowWarning($"Заданно некорректное значение в настройке \"Тип результата\". Доступные значения для указания по ссылке: {String.Join(", ", Enum.GetNames(typeof(CompanyGroupsResultTypeAffilatesDesc)))} или значения, указанные в выпадающем списке");
                return false;
            }

            return true;
        }
    }
}
