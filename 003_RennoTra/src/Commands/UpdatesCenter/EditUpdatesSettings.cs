/*
 * Opens the updates settings form and reacts when either of the two auto-update switches changes.
 * The previous values are read from the settings file before the form opens and are then compared
 * with the values the form returns. If the form returns null, nothing changes.
 */
using System.Windows.Forms;
using RennoTra.Forms;
using RennoTra.Models;

namespace RennoTra.Commands.UpdatesCenter
{
	internal class EditUpdatesSettings : BaseNonmodalSystemCommand
	{
		private readonly IEfirAddin _addin;
		private readonly CheckUpdatesCommand _checkUpdatesCommand;

		public EditUpdatesSettings(IEfirAddin addin, CheckUpdatesCommand checkUpdatesCommand)
		{
			_addin = addin;
			_checkUpdatesCommand = checkUpdatesCommand;
		}

		public override void ShowForm(NetOffice.ExcelApi.Worksheet worksheet)
		{
			var settingsServer = UpdatesSettings.FromFile(_addin.AppFolders.UpdatesSettingsFile);
			var oldSettings = settingsServer.AddinSettings.AutoUpdate;

			var oldTemplatesSettingsTemp = settingsServer.TemplatesSettings.AutoUpdate;

			var result = Container.Resolve<IUpdatesSettingsForm>().EditSettings(_addin.AppFolders.UpdatesSettingsFile);
			if (result == null)
				return;

			var newAddinSettings = result.AddinSettings.AutoUpdate;
			var newTemplatesSettings = result.TemplatesSettings.AutoUpdate;

			if (newAddinSettings != oldSettings)
			{
				// Switching add-in auto-update on starts an add-in update check at once. Switching
				// it off kills and disposes any running updater process, clears the static
				// reference and refreshes the ribbon's update button.
				if (newAddinSettings)
				{
					_checkUpdatesCommand.CheckUpdates(CheckUpdate.Addin);
				}
				else if (newAddinSettings != oldSettings)
				{
					if (AddinUpdater.UpdaterProcess != null)
					{
						AddinUpdater.UpdaterProcess.Kill();
						AddinUpdater.UpdaterProcess.Dispose();
						AddinUpdater.UpdaterProcess = null;

						EfirRibbon.InvalidateControl(RibbonButtons.UpdateAddin);
					}
                }
			}

			if (newTemplatesSettings == oldTemplatesSettingsTemp)
			{
				return;
			}

			// For templates, only switching auto-update on has an effect: it starts a templates
			// update check.
			if (newTemplatesSettings)
			{
				_checkUpdatesCommand.CheckUpdates(CheckUpdate.Templates);
			}
		}
	}
}
