/*
 * Dialog for objects-period-fields settings, with a parameters tab (dates and objects) and a
 * fields tab. The constructor only hands the fields provider to the columns control, so callers
 * fill the columns through SetColumns and pick the object cache through ResolveCache. InitForm
 * binds the child controls to the worksheet and applies the settings before showing the form. On
 * OK, GetSettings merges the controls' settings and CheckSettings vets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;

namespace RennoTra.Forms
{
    public partial class ObjectsPeriodFieldsSettingsForm : BaseNonmodalForm,
        IObjectsPeriodFieldsSettingsForm
    {
        public ObjectsPeriodFieldsSettingsForm(IEfirContainer requirements,
            IUniversalFieldsProvider fieldsProvider) :
            base(requirements)
        {
            InitializeComponent();
            okCancelHelp1.OnOk += () => this.TryValidate(GetSettings, CheckSettings, OnSuccess);
            columnsControl1.FieldsProvider = fieldsProvider;
        }

        public Action<ObjectsPeriodFieldsSettings, object> OnSuccess { get; set; }

        public void ResolveCache<T>() where T : ITypedCache
        {
            objectRefEdit1.ResolveCache<T>();
        }

        public void SetColumns<T>(Func<BaseColumns, bool> filter = null)
        {
            // A null filter keeps every field of type T; otherwise only the fields the predicate
            // accepts reach the control.
            IEnumerable<BaseColumns> fields = columnsControl1.FieldsProvider.GetFields<T>();

            IEnumerable<BaseColumns> filteredFields = filter == null ? fields : fields.Where(filter);
 
            columnsControl1.SetFields(filteredFields);
        }

        public bool CheckSettings(ObjectsPeriodFieldsSettings settings)
        {
            // Fields are checked before dates here. A failure selects the matching tab and
            // control, warns and returns false.
            if (!SettingsValidator.TryValidateSelectedFields(settings, out var comment))
            {
                tabControl.SelectedTab = tabPageFields;
                columnsControl1.Select();
                ShowWarning(comment);
                return false;
            }
            if (!SettingsValidator.TryValidateDateFromTo(settings, out comment))
            {
                tabControl.SelectedTab = tabPageParams;
                dateFromToRef1.Select();
                ShowWarning(comment);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The merge is cast with as, so this returns null if CombineSettings yields another type.
        /// </summary>
        public ObjectsPeriodFieldsSettings GetSettings() =>
            CommonFunc.CombineSettings(columnsControl1.Settings,
                objectRefEdit1.Settings,
                dateFromToRef1.Settings) as ObjectsPeriodFieldsSettings;

        public void InitForm(ObjectsPeriodFieldsSettings settings, object worksheet)
        {
            CommonFunc.SetWorksheet(new IWorksheet[]
            { objectRefEdit1, dateFromToRef1, columnsControl1}, worksheet);

            objectRefEdit1.Settings = settings;
            dateFromToRef1.Settings = settings;
            columnsControl1.Settings = settings;
            ShowForm(worksheet);
        }
    }
}
