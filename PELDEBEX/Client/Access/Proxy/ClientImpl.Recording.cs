/*
 * Runs the recording operations in this process and mimics a file transfer by raising one
 * completed progress event after each insert or read. Insert stores the recording through
 * RecordingOps and reports the length of its temporary file. ReadPath copies the stored audio
 * under a fresh name in the client temp folder and reports that copy. Subscribers to OnProgress
 * always see a single event, with the transferred and total sizes equal.
 */
using System;
using System.IO;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Recording;
using DbAccess = PELDEBEX.ServerCluster.Database.Access;

namespace PELDEBEX.Client.Access.Proxy
{
    public partial interface IClientImpl
    {
        IRecordingDB RecordingDB { get; }
    }

    public partial class ClientImpl
    {
        private readonly RecordingDB m_recordingDB = new RecordingDB();

        public IRecordingDB RecordingDB { get { return m_recordingDB; } }
    }

    public interface IRecordingDB
    {
        event ProgressEventDlg OnProgress;
        void CancelFileUpload();
        Guid Insert(RecordingLong recording, ItemNew itemNew);
        RecordingLong Read(Guid id);
        /// <summary>A copy of the recording's audio in the client's temp folder (the caller may move it).</summary>
        string ReadPath(Guid id);
    }

    /// <summary>Runs the recording operations of the server cluster in this process.</summary>
    public class RecordingDB : IRecordingDB
    {
        public event ProgressEventDlg OnProgress;

        public void CancelFileUpload() { }

        public Guid Insert(RecordingLong recording, ItemNew itemNew)
        {
            Guid id;
            using (DbAccess access = DbAccess.NewAccess())
                id = RecordingOps.Insert(access, recording, itemNew);
            // Progress is raised only after the insert's access is closed, using the length of the
            // recording's temporary file.
            Progress(recording.TempLoc);
            return id;
        }

        public RecordingLong Read(Guid id)
        {
            using (DbAccess access = DbAccess.NewAccess())
                return RecordingOps.Read(access, id);
        }

        public string ReadPath(Guid id)
        {
            string path;
            using (DbAccess access = DbAccess.NewAccess())
                path = RecordingOps.GetFilePath(access, id);
            // The random name keeps the stored file's extension, so repeated reads of the same
            // recording never overwrite each other's copies.
            string local = Path.Combine(Global.Global.TempPath, Guid.NewGuid().ToString("N") + Path.GetExtension(path));
            // File.Copy throws when the stored file is missing, and then no progress is raised.
            File.Copy(path, local);
            Progress(local);
            return local;
        }

        private void Progress(string file)
        {
            // A null or missing file is reported with length 0 rather than failing.
            long length = file != null && File.Exists(file) ? new FileInfo(file).Length : 0;
            // Transferred and total are both set to the length, with IsCompleted true, so
            // listeners see the transfer as already finished.
            OnProgress?.Invoke(this, new FileTransferEventArgs(length, length, null) { IsCompleted = true });
        }
    }
}
