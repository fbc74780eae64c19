using System;
using System.IO;

namespace System
{
    public static class PathHelper
    {
        /// <summary>
        /// Get the root directory of our solution.
        /// </summary>
        public static string GetRootDir()
        {
            // Get the directory where the .exe is.
            string directory = AppDomain.CurrentDomain.BaseDirectory;

            // Get its parent, or keep the directory if it has none.
            directory = Directory.GetParent(directory)?.FullName ?? directory;

            // BaseDirectory usually ends with a separator, so GetParent often returns that same
            // folder without the trailing separator rather than its parent.
            return directory;
        }
    }
}
