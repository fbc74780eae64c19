/*
 * Loads the add-in settings through the shared JSON loader, fills in defaults for header options
 * the file leaves unset, and then sets the site and documentation URLs.
 */
namespace RennoTra.Models
{
	public class AddinSettings : BaseAppSettings
	{
		public AppSettings appSettings { get; set; } = new AppSettings();
		public Serilog Serilog { get; set; } = new Serilog();

		public static AddinSettings FromFile(string path)
		{
			var result = BaseAppSettings.FromFile<AddinSettings>(path);

			// Only null values get replaced: tooltips default to true, header case to the enum's
			// default member, and header type to RusName.
			result.appSettings.WithTooltipsDefault = result.appSettings.WithTooltipsDefault ?? true;
			result.appSettings.HeaderCaseDefault = result.appSettings.HeaderCaseDefault ?? default(HeaderCaseEnum);
			result.appSettings.HeaderTypeDefault = result.appSettings.HeaderTypeDefault ?? HeaderTypes.RusName;

			// These two URLs are set on every load, so whatever the file holds for them is
			// overwritten.
			result.appSettings.BridazoSiteUrl = "https://portal.example";
			result.appSettings.DocumentationBaseUrl = "https://docs.example/addin/";

			return result;
		}
	}
}
