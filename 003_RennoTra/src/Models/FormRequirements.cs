/*
 * Carries the application settings and folders together; both are assigned once in the
 * constructor, stored as given, and only this class can set them.
 */
using RennoTra.Models.Connection;
using RennoTra.SystemEx;

namespace RennoTra.Models
{
    public class FormRequirements
    {
        public FormRequirements(IAppSettings appSettings, AppFolders appFolders)
        {
            AppSettings = appSettings;
            AppFolders = appFolders;
        }

        public IAppSettings AppSettings { get; private set; }

        public AppFolders AppFolders { get; private set; }
    }
}
