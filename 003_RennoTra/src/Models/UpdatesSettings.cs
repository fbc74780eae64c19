/*
 * Holds the update settings for the add-in and the templates, each with its own source URL and
 * update flags, loaded through the shared JSON loader.
 */
using RennoTra.Models.Connection;

namespace RennoTra.Models
{
	public class UpdatesSettings: BaseAppSettings
	{
		/// <summary>
		/// Properties missing from the JSON keep these defaults, since the loader starts from the
		/// parameterless constructor.
		/// </summary>
		public UpdateSettings AddinSettings { get; set; } = new UpdateSettings() { UpdateUrl = StorageConstants.AddinUpdatesUrl };
		public UpdateSettings TemplatesSettings { get; set; } = new UpdateSettings() { UpdateUrl = StorageConstants.TemplatesUpdateUrl };

        public class UpdateSettings
        {
            public string UpdateUrl { get; set; }
            /// <summary>
            /// Automatic updates are on unless the file turns them off.
            /// </summary>
            public bool AutoUpdate { get; set; } = true;
            public bool DontAskUpdate { get; set; }
        }

        public static UpdatesSettings FromFile(string path) => BaseAppSettings.FromFile<UpdatesSettings>(path);
    }
}
