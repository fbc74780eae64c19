/*
 * Opens the settings editor on the add-in's settings file and, when it returns a result, replaces
 * the container's AppSettings.
 */
using Autofac;
using RennoTra.Forms;
using NetOffice.ExcelApi;

namespace RennoTra.Commands.HelpHandler
{
    internal class ShowAppSettings : BaseNonmodalSystemCommand
    {
        private readonly IEfirAddin _addin;

        public ShowAppSettings(IEfirAddin addin)
        {
            _addin = addin;
        }

        public override void ShowForm(Worksheet worksheet)
        {
            var settingsForm = Container.Resolve<IAppSettingsForm>();
            var settings = settingsForm.EditSettings(_addin.AppFolders.AppSettingsFile);
            // A default result leaves the current settings in place.
            if (settings != default)
            {
                EfirContainer.AppSettings = settings.appSettings;
            }
        }
    }
}
