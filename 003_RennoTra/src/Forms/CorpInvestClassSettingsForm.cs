/*
 * Edits CorpInvestClassSettings in a non-modal form. InitForm copies a settings object's two
 * dates, credit quality and company references into the controls, then shows the form. Pressing OK
 * hands GetSettings, CheckSettings and OnSuccess to TryValidate. GetSettings writes the control
 * values back into the same settings object held by objectRefEdit1, so InitForm must run before OK
 * is pressed.
 */
using System;
using DataHubAdapter;
using RennoTra.Models;
using RennoTra.UI;

namespace RennoTra.Forms
{
    public interface ICorpInvestClassSettingsForm : INonModalForm<CorpInvestClassSettings>, IFieldsDictionary
    {
    }

    public partial class CorpInvestClassSettingsForm : BaseNonmodalForm, ICorpInvestClassSettingsForm
    {
        public CorpInvestClassSettingsForm(IEfirContainer requirements) : base(requirements)
        {
            InitializeComponent();
            // The reference editor looks up companies through the companies cache, which fits the
            // company check in CheckSettings.
            objectRefEdit1.ResolveCache<ICompaniesCache>();
            llFieldsDictionary.LinkClicked += (s, e) => this.ShowFieldsDictionary?.Invoke();
            okCancelHelp1.OnOk += () =>
                this.TryValidate<CorpInvestClassSettings>(GetSettings, CheckSettings, OnSuccess);
        }

        public Action ShowFieldsDictionary { get; set; }

        public void InitForm(CorpInvestClassSettings settings, object worksheet)
        {
            objectRefEdit1.SetWorksheet(worksheet);
            objectRefEdit1.Settings = settings;
            dtDate.SetDate(settings.Date);
            dtActual.SetDate(settings.ActualDate);
            SetQuality(settings.CreditQuality);
            ShowForm(worksheet);
        }

        /// <summary>
        /// Shows one warning and returns false at the first rule that fails, checking company
        /// references first and then the quality range.
        /// </summary>
        public bool CheckSettings(CorpInvestClassSettings settings)
        {
            string err;
            if (SettingsValidator.TryValidateCompanies(settings, out err) == false)
            {
                ShowWarning(err);
                return false;
            }

            // Also catches the 0 that GetQuality returns when no quality button is checked.
            if (settings.CreditQuality < 1 || settings.CreditQuality > 5)
            {
                this.ShowWarning("Значение категории качества должно быть от 1 до 5 включительно");
                return false;
            }

            return true;
        }


        public CorpInvestClassSettings GetSettings()
        {
            var settings = objectRefEdit1.Settings as CorpInvestClassSettings;
            settings.ActualDate = dtActual.Value;
            settings.Date = dtDate.Value;
            settings.CreditQuality = GetQuality();
            return settings;
        }

        /// <summary>
        /// A value outside 1..5 checks no button and leaves the earlier selection in place, so a
        /// quality of 7 on a fresh form still shows the designer default of 1.
        /// </summary>
        private void SetQuality(int quality)
        {
            if (quality == 1) rbQuality1.Checked = true;
            if (quality == 2) rbQuality2.Checked = true;
            if (quality == 3) rbQuality3.Checked = true;
            if (quality == 4) rbQuality4.Checked = true;
            if (quality == 5) rbQuality5.Checked = true;
        }

        /// <summary>
        /// All five buttons sit in panel1, so at most one is checked, and the first checked button
        /// in order 1..5 decides the result.
        /// </summary>
        private int GetQuality()
        {
            if (rbQuality1.Checked) return 1;
            if (rbQuality2.Checked) return 2;
            if (rbQuality3.Checked) return 3;
            if (rbQuality4.Checked) return 4;
            if (rbQuality5.Checked) return 5;

            return 0;
        }

        public Action<CorpInvestClassSettings, object> OnSuccess { get; set; }
    }
}
