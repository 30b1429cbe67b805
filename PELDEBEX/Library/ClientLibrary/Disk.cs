using System.IO;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Library.ClientLibrary
{
    /// <summary>The client's local files.</summary>
    public static partial class Disk
    {
        /// <summary>The folder, created when missing.</summary>
        public static string GetTempFolder(string folder)
        {
            return Directory.CreateDirectory(folder).FullName;
        }

        /// <summary>Moves the file into the subfolder of its item type beside it and returns the new path.</summary>
        public static string MovePath(ItemType type, string path)
        {
            string target = Path.Combine(GetTempFolder(Path.Combine(Path.GetDirectoryName(path), type.ToString())), Path.GetFileName(path));
            File.Move(path, target);
            return target;
        }
    }
}
