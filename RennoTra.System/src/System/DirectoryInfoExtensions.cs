/*
 * Deletes a directory together with everything inside it.
 */
using System.IO;
namespace System
{
    public static class DirectoryInfoExtensions
    {
        public static void DeleteRecursive(this DirectoryInfo directory) => directory.Delete(true);
    }
}
