/*
 * Nonmodal settings dialog for auction data. The constructor fills the column picker from the
 * fields provider and hooks OK to TryValidate, which takes the combined settings from GetSettings,
 * checks them with CheckSettings and hands them to OnSuccess. InitForm binds both controls to the
 * worksheet and to the same settings object before showing the form.
 */
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls.RefEdit;
using System;

namespace RennoTra.Forms
{
	public partial class AuctionSettingsForm : BaseNonmodalForm, IAuctionSettingsForm
    {
        public AuctionSettingsForm(IEfirContainer requirements, IUniversalFieldsProvider fieldsProvider) : base(requirements)
		{
			InitializeComponent();

			columnsControl1.FieldsProvider = fieldsProvider;
			columnsControl1.SetFields(fieldsProvider.GetFields<AuctionDataFieldsEx>());

			// OnSuccess is read only when OK is clicked, so it can be assigned after construction.
			okCancelHelp1.OnOk += () => TryValidate<AuctionSettings>(GetSettings, CheckSettings, OnSuccess);
		}

		public Action<AuctionSettings, object> OnSuccess { get; set; }

		public bool CheckSettings(AuctionSettings settings)
		{
			if (!SettingsValidator.TryValidateDateFromTo(settings, out string message))
			{
				ShowWarning(message);
				return false;
			}

			return true;
		}

		public AuctionSettings GetSettings() => CommonFunc.CombineSettings<ICommandSettings>(columnsControl1.Settings, dateFromToRef1.Settings) as AuctionSettings;

		public void InitForm(AuctionSettings settings, object worksheet)
		{
			CommonFunc.SetWorksheet(new IWorksheet[] { columnsControl1, dateFromToRef1 }, worksheet);

			columnsControl1.Settings = settings;
			dateFromToRef1.Settings = settings;

			ShowForm(worksheet);
        }
	}
}
