namespace System
{
    public static class VersionExtensions
    {
        public static string GetVersionString(this Version version)
        {
            return version != new Version() ? $"{version.Major}.{version.Minor}.{version.Build:D4}.{version.Revision}" : "0.0.0.0";
        }
    }

}
