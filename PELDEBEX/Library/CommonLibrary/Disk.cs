using System;
using System.IO;

namespace PELDEBEX.Library.CommonLibrary
{
    public static class Disk
    {
        /// <summary>A new empty folder under the system temp folder, for the caller alone (it may delete it).</summary>
        public static string GetTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
