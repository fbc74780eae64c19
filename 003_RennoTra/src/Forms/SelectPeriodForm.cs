/*
 * Non-modal dialog for choosing a date period tied to an Excel worksheet. InitForm hands the
 * worksheet and PeriodSettings to the date range control and shows the form. OK passes
 * GetSettings, CheckSettings and OnSuccess to TryValidate. The link label runs
 * ShowFieldsDictionary.
 */
using System;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.UI.Controls;
using RennoTra.UI.Controls.RefEdit;
using NetOffice.ExcelApi;

namespace RennoTra.Forms
{
    public class SelectPeriodForm : BaseNonmodalForm, ISelectPeriodForm
    {
        private System.ComponentModel.IContainer components;
        private OkCancelHelp okCancelHelp1;
        private LinkLabel llFieldsDictionary;
        private DateFromToRef dateFromToRef1;

        #region ISelectPeriodForm

        public Action ShowFieldsDictionary { get; set; }

        public Action<PeriodSettings, object> OnSuccess { get; set; }

        public SelectPeriodForm()
        {
            InitializeComponent();

            llFieldsDictionary.LinkClicked += delegate
            {
                // The null-conditional call makes the link do nothing while no handler is
                // assigned.
                ShowFieldsDictionary?.Invoke();
            };

            okCancelHelp1.OnOk += () => TryValidate(GetSettings, CheckSettings, OnSuccess);
        }

        public void InitForm(PeriodSettings settings, object worksheet)
        {
            // The cast throws InvalidCastException when the object passed in is not a NetOffice
            // Excel Worksheet.
            dateFromToRef1.Worksheet = (Worksheet)worksheet;
            dateFromToRef1.Settings = settings;
            ShowForm(worksheet);
        }

        public bool CheckSettings(PeriodSettings settings)
        {
            string s;
            // On failure, the validator's message is shown as a warning and false is returned.
            if (!SettingsValidator.TryValidateDateFromTo(settings, out s))
            {
                ShowWarning(s);
                return false;
            }
            return true;
        }

        public PeriodSettings GetSettings()
        {
            // The as cast yields null, not an exception, when the control holds settings of
            // another type.
            return dateFromToRef1.Settings as PeriodSettings;
        }

        #endregion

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
            this.llFieldsDictionary = new LinkLabel();
            this.okCancelHelp1 = new OkCancelHelp();
            this.dateFromToRef1 = new DateFromToRef();
            this.SuspendLayout();

            this.llFieldsDictionary.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.llFieldsDictionary.AutoSize = true;
            this.llFieldsDictionary.Location = new System.Drawing.Point(12, 125);
            this.llFieldsDictionary.Margin = new Padding(4, 7, 4, 0);
            this.llFieldsDictionary.Name = "llFieldsDictionary";
            this.llFieldsDictionary.Size = new System.Drawing.Size(253, 16);
            this.llFieldsDictionary.TabIndex = 20;
            this.llFieldsDictionary.TabStop = true;
            this.llFieldsDictionary.Text = "Выгрузить на лист справочник полей";

            this.okCancelHelp1.Dock = DockStyle.Bottom;
            this.okCancelHelp1.LinkVisible = true;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 142);
            this.okCancelHelp1.Margin = new Padding(1);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.OkEnabled = true;
            this.okCancelHelp1.Size = new System.Drawing.Size(631, 46);
            this.okCancelHelp1.TabIndex = 15;

            this.dateFromToRef1.Location = new System.Drawing.Point(15, 11);
            this.dateFromToRef1.Margin = new Padding(3, 2, 3, 2);
            this.dateFromToRef1.Name = "dateFromToRef1";
            this.dateFromToRef1.Settings = null;
            this.dateFromToRef1.Size = new System.Drawing.Size(604, 101);
            this.dateFromToRef1.TabIndex = 21;

            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(631, 188);
            this.Controls.Add(this.dateFromToRef1);
            this.Controls.Add(this.llFieldsDictionary);
            this.Controls.Add(this.okCancelHelp1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectPeriodForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Выберите период";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
