/*
 * Edits FintoolListingSettings in a non-modal form. InitForm loads the calculation date, the
 * trading-statistics flag and the instrument references into the controls, then shows the form. OK
 * passes GetSettings, CheckSettings and OnSuccess to TryValidate. GetSettings writes back into the
 * settings object held by objectRefEdit1, so InitForm must come first.
 */
using System;
using DataHubAdapter;
using RennoTra.Models;
using RennoTra.UI;

namespace RennoTra.Forms
{
    public interface IFintoolListingSettingsForm : INonModalForm<FintoolListingSettings>, IFieldsDictionary
    {
    }

    public partial class FintoolListingSettingsForm : BaseNonmodalForm, IFintoolListingSettingsForm
    {
        public FintoolListingSettingsForm(IEfirContainer requirements) : base(requirements)
        {
            InitializeComponent();
            // Instruments are resolved through the fintool cache, which fits the instrument check
            // in CheckSettings.
            objectRefEdit1.ResolveCache<IFinToolCache>();
            llFieldsDictionary.LinkClicked += (s, e) => this.ShowFieldsDictionary?.Invoke();
            okCancelHelp1.OnOk += () =>
                this.TryValidate<FintoolListingSettings>(GetSettings, CheckSettings, OnSuccess);
        }

        public Action ShowFieldsDictionary { get; set; }

        public void InitForm(FintoolListingSettings settings, object worksheet)
        {
            objectRefEdit1.SetWorksheet(worksheet);
            objectRefEdit1.Settings = settings;
            dtDate.SetDate(settings.Date);
            chWithStat.Checked = settings.WithStat;
            ShowForm(worksheet);
        }


        /// <summary>
        /// Only instrument references are validated, and the date and WithStat flag are accepted as
        /// they are.
        /// </summary>
        public bool CheckSettings(FintoolListingSettings settings)
        {
            string err;
            if (SettingsValidator.TryValidateInstruments(settings, out err) == false)
            {
                ShowWarning(err);
                return false;
            }

            return true;
        }


        public FintoolListingSettings GetSettings()
        {
            var settings = objectRefEdit1.Settings as FintoolListingSettings;
            settings.WithStat = chWithStat.Checked;
            settings.Date = dtDate.GetDate();

            return settings;
        }

        public Action<FintoolListingSettings, object> OnSuccess { get; set; }
    }
}
