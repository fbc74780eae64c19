/*
 * Builds a form's settings file path as the form name plus ".json" inside the forms settings
 * folder.
 */
using RennoTra.Models.Connection;
using System.IO;

namespace RennoTra.Models
{
    public static class CommonExt
    {
        public static string GetFormSettingsFilePath(this AppFolders appFolders, string formName)
        {
            return Path.Combine(appFolders!.FormsSettingsFolder, formName + ".json");
        }
    }
}
