/*
 * Serves this server's binary files to remote callers. It turns binary-file records into portable
 * names made of the depot id in "N" format, a slash and the path inside the depot. It packs named
 * files into a zip, unpacks such a zip back under each depot's PrimaryPath, and moves plain files
 * in chunks. Every call that handles names reloads the depot table through Depots and resolves
 * each name with Resolve, so a name carries only a depot id and never a server path. Read, Write
 * and Delete take plain file paths, such as the archive path that CreateSyncFile returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Database;
using DepotItem = PELDEBEX.ServerCluster.Depot.Depot;

namespace PELDEBEX.ServerCluster.BinaryFile.Delegate.Impl.Main
{
    /// <summary>The files of this server for IFileTransferServer; binary files live below the PrimaryPath of their depot.</summary>
    public class FileTransferServer : MarshalByRefObject, IFileTransferServer
    {
        /// <summary>
        /// Disk.GetTempFolder runs once, on the first use by CreateSyncFile or Write; later calls
        /// reuse that folder.
        /// </summary>
        private readonly Lazy<string> m_tempFolder = new Lazy<string>(Disk.GetTempFolder);

        /// <summary>
        /// Maps each depot id to its PrimaryPath, read fresh on every call.
        /// </summary>
        private static IDictionary<Guid, string> Depots(Access access)
        {
            return EntityDao<DepotItem>.LoadAll(access, "SELECT * FROM Depot").ToDictionary(d => d.Id, d => d.PrimaryPath);
        }

        /// <summary>The file of "depot id/path in the depot" on this server.</summary>
        private static string Resolve(IDictionary<Guid, string> depots, string name)
        {
            // Splits at the first slash only, so "id/a/b.txt" keeps "a/b.txt" as the relative
            // path. A name with no slash makes Substring throw, a prefix that is not a Guid makes
            // Guid.Parse throw, and an unknown depot id makes the dictionary lookup throw.
            int slash = name.IndexOf('/');
            return Path.Combine(depots[Guid.Parse(name.Substring(0, slash))], name.Substring(slash + 1));
        }

        /// <summary>
        /// Returns one entry per id, in the same order. An entry is null when the record is
        /// missing, its depot is unknown, or the file is not on disk.
        /// </summary>
        public IList<string> GetPath(IList<Guid> ids)
        {
            List<string> names = new List<string>();
            using (Access access = Access.NewAccess("FileTransferServer"))
            {
                IDictionary<Guid, string> depots = Depots(access);
                foreach (Guid id in ids)
                {
                    BinaryFileItem file = EntityDao<BinaryFileItem>.Read(access, id);
                    // Backslashes become slashes, so ObjectPath "a\b.txt" in depot X gives
                    // "X/a/b.txt", with X in "N" format; that form splits cleanly in Resolve and
                    // serves as a zip entry name.
                    string name = file == null || !depots.ContainsKey(file.DepotId) ? null
                        : file.DepotId.ToString("N") + "/" + file.ObjectPath.Replace('\\', '/');
                    names.Add(name != null && File.Exists(Resolve(depots, name)) ? name : null);
                }
            }
            return names;
        }

        /// <summary>
        /// Each entry is named by its name as given, so ExtractSyncFile can resolve every entry
        /// back through the depot table.
        /// </summary>
        public string CreateSyncFile(string[] names)
        {
            string archive = Path.Combine(m_tempFolder.Value, Guid.NewGuid().ToString("N") + ".zip");
            using (Access access = Access.NewAccess("FileTransferServer"))
            using (ZipArchive zip = new ZipArchive(File.Create(archive), ZipArchiveMode.Create))
            {
                IDictionary<Guid, string> depots = Depots(access);
                foreach (string name in names)
                    using (Stream entry = zip.CreateEntry(name).Open())
                    using (FileStream file = File.OpenRead(Resolve(depots, name)))
                        file.CopyTo(entry);
            }
            return archive;
        }

        /// <summary>
        /// Creates missing folders and overwrites existing files. The archive is deleted only after
        /// every entry is written; an exception leaves it in place.
        /// </summary>
        public void ExtractSyncFile(string file)
        {
            using (Access access = Access.NewAccess("FileTransferServer"))
            using (ZipArchive zip = new ZipArchive(File.OpenRead(file), ZipArchiveMode.Read))
            {
                IDictionary<Guid, string> depots = Depots(access);
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string target = Resolve(depots, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream source = entry.Open())
                    using (FileStream stream = File.Create(target))
                        source.CopyTo(stream);
                }
            }
            Disk.SafeDelete(file);
        }

        /// <summary>
        /// Clamps the offset to the file length and the count to what remains, so reading at or
        /// past the end yields an empty array. Example: a 100-byte file with offset 90 and count 50
        /// gives position 90 and a 10-byte array.
        /// </summary>
        public byte[] Read(string file, long offset, int count)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                stream.Position = Math.Min(offset, stream.Length);
                byte[] data = new byte[Math.Min(count, stream.Length - stream.Position)];
                int read = 0;
                // A single Stream.Read may return fewer bytes than asked, hence the loop until the
                // array is full.
                while (read < data.Length)
                    read += stream.Read(data, read, data.Length - read);
                return data;
            }
        }

        /// <summary>
        /// A null file starts a new temp file and returns its path. Passing that path back appends
        /// the next chunk, because FileMode.Append creates or extends the file.
        /// </summary>
        public string Write(string file, byte[] data)
        {
            file = file ?? Path.Combine(m_tempFolder.Value, Guid.NewGuid().ToString("N"));
            using (FileStream stream = new FileStream(file, FileMode.Append))
                stream.Write(data, 0, data.Length);
            return file;
        }

        public void Delete(string file)
        {
            Disk.SafeDelete(file);
        }

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the object lives as long as its
        /// host.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
