using System;
using System.IO;
using System.Linq;
using System.Text;
using PELDEBEX.ServerCluster.Database;
using DepotItem = PELDEBEX.ServerCluster.Depot.Depot;

namespace PELDEBEX.ServerCluster.BinaryFile
{
    /// <summary>Files kept in the depots: a BinaryFile row names the depot and the path below its folder.</summary>
    public static class BinaryFileOps
    {
        /// <summary>Copies the file into the first depot as type\id.ext and returns the new BinaryFile id.</summary>
        public static Guid Store(Access access, string sourcePath, string type)
        {
            DepotItem depot = EntityDao<DepotItem>.LoadAll(access, "SELECT * FROM Depot WHERE CVisRemoved=0").FirstOrDefault();
            if (depot == null)
                throw new InvalidOperationException("No depot to store the file in.");
            string objectPath = type + "\\" + Guid.NewGuid().ToString("N") + Path.GetExtension(sourcePath);
            string target = Path.Combine(depot.PrimaryPath, objectPath.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(sourcePath, target);
            return EntityDao<BinaryFileItem>.Insert(access, new BinaryFileItem { ObjectPath = objectPath, DepotId = depot.Id, Type = type });
        }

        /// <summary>The full path of a stored file, or null when there is no such row.</summary>
        public static string GetPath(Access access, Guid id)
        {
            BinaryFileItem file = EntityDao<BinaryFileItem>.Read(access, id);
            DepotItem depot = file == null ? null : EntityDao<DepotItem>.Read(access, file.DepotId);
            return depot == null ? null : Path.Combine(depot.PrimaryPath, file.ObjectPath.Replace('\\', Path.DirectorySeparatorChar));
        }
    }

    /// <summary>Comments are HTML kept as single-part MHT files of type Comment (what the search index reads).</summary>
    public static class CommentOps
    {
        private const string Header = "MIME-Version: 1.0\r\nContent-Type: text/html; charset=\"utf-8\"\r\n\r\n";

        public static Guid Insert(Access access, string html)
        {
            string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mht");
            File.WriteAllText(temp, Header + html, Encoding.UTF8);
            try
            {
                return BinaryFileOps.Store(access, temp, "Comment");
            }
            finally
            {
                File.Delete(temp);
            }
        }

        public static string Read(Access access, Guid id)
        {
            string path = BinaryFileOps.GetPath(access, id);
            if (path == null || !File.Exists(path))
                return null;
            string text = File.ReadAllText(path, Encoding.UTF8);
            int body = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            return body < 0 ? text : text.Substring(body + 4);
        }
    }
}
