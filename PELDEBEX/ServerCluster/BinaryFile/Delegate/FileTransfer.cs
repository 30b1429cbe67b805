using System;
using System.Collections.Generic;
using System.IO;

namespace PELDEBEX.ServerCluster.BinaryFile.Delegate
{
    /// <summary>
    /// A server's files, remoted (/fileServerProxy.rem: binary files, /largequery.rem: query results). A binary
    /// file is named "depot id/path in the depot", the same on every server; other files by their path on the server.
    /// </summary>
    public interface IFileTransferServer
    {
        /// <summary>The name of each binary file whose file is there, else null, in the order of ids.</summary>
        IList<string> GetPath(IList<Guid> ids);
        /// <summary>Packs the named binary files into an archive on the server; returns its path there.</summary>
        string CreateSyncFile(string[] names);
        /// <summary>Unpacks an archive of CreateSyncFile into this server's depots, then deletes it.</summary>
        void ExtractSyncFile(string file);
        byte[] Read(string file, long offset, int count);
        /// <summary>Appends to a file on the server (a new one when file is null); returns its path.</summary>
        string Write(string file, byte[] data);
        void Delete(string file);
    }

    public interface IFileTransferClient
    {
        IList<string> GetPath(IList<Guid> ids);
        /// <summary>Copies a server file into the local temp folder; returns the local path.</summary>
        string DownloadFile(string file, bool deleteRemote);
        /// <summary>Downloads the named binary files as one local archive.</summary>
        string DownloadSyncFile(string[] names);
        /// <summary>Uploads a local archive and unpacks it into the server's depots.</summary>
        void UploadSyncFile(string archivePath);
    }

    /// <summary>The archive transfer to a server on this machine.</summary>
    public interface ILocalFileTransferClient
    {
        string DownloadSyncFile(string[] names);
        void UploadSyncFile(string archivePath);
    }

    /// <summary>Moves files to and from one server in chunks.</summary>
    public class FileTransferClient : IFileTransferClient, ILocalFileTransferClient
    {
        private const int ChunkSize = 1024 * 1024;
        private readonly IFileTransferServer m_server;
        private readonly string m_tempFolder;

        public FileTransferClient(IFileTransferServer server, string tempFolder)
        {
            m_server = server;
            m_tempFolder = tempFolder;
        }

        public IList<string> GetPath(IList<Guid> ids)
        {
            return m_server.GetPath(ids);
        }

        public string DownloadFile(string file, bool deleteRemote)
        {
            Directory.CreateDirectory(m_tempFolder);
            string local = Path.Combine(m_tempFolder, Guid.NewGuid().ToString("N") + Path.GetExtension(file));
            using (FileStream stream = File.Create(local))
            {
                byte[] chunk;
                do
                {
                    chunk = m_server.Read(file, stream.Position, ChunkSize);
                    stream.Write(chunk, 0, chunk.Length);
                }
                while (chunk.Length == ChunkSize);
            }
            if (deleteRemote)
                m_server.Delete(file);
            return local;
        }

        public string DownloadSyncFile(string[] names)
        {
            return DownloadFile(m_server.CreateSyncFile(names), true);
        }

        public void UploadSyncFile(string archivePath)
        {
            string remote = null;
            using (FileStream stream = File.OpenRead(archivePath))
            {
                byte[] buffer = new byte[ChunkSize];
                int read;
                do
                {
                    read = stream.Read(buffer, 0, ChunkSize);
                    byte[] chunk = new byte[read];
                    Array.Copy(buffer, chunk, read);
                    remote = m_server.Write(remote, chunk);
                }
                while (read == ChunkSize);
            }
            m_server.ExtractSyncFile(remote);
        }
    }
}
