using Microsoft.Extensions.Configuration;

namespace RennoTra
{
    /// <summary>
    /// Configuration of the running add-in read from its settings file (Configs/appsettings.json)
    /// when asked, so a change of the file applies to the next call.
    /// </summary>
    internal static class CurrentAddin
    {
        public static AddinConfiguration Configuration =>
            new ConfigurationBuilder()
                .AddJsonFile(EfirContainer.AppFolders.AppSettingsFile, optional: true)
                .Build()
                .Get<AddinConfiguration>() ?? new AddinConfiguration();

        public class AddinConfiguration
        {
            /// <summary>
            /// The Moscow Exchange history is asked from the service's test method.
            /// </summary>
            public bool IsMoexTest { get; set; }
        }
    }
}
