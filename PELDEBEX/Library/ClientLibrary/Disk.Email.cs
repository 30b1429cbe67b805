using System;
using System.IO;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Library.ClientLibrary
{
    public static partial class Disk
    {
        /// <summary>Moves a downloaded file to the client's folder of its item type, named by the item's id; returns the new path.</summary>
        public static string MovePath(ItemType type, string path, Guid id)
        {
            return MovePath(Path.Combine(Client.Global.Global.TempPath, type.ToString()), path, id);
        }

        /// <summary>Moves a downloaded file into the folder (created when missing), named by the item's id; returns the new path.</summary>
        public static string MovePath(string folder, string path, Guid id)
        {
            string target = Path.Combine(GetTempFolder(folder), id.ToString("N") + Path.GetExtension(path));
            if (!string.Equals(Path.GetFullPath(path), Path.GetFullPath(target), StringComparison.Ordinal))
            {
                if (File.Exists(target))
                    File.Delete(target);
                File.Move(path, target);
            }
            return target;
        }
    }
}
