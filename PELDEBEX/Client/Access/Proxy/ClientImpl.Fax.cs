/*
 * Serves the client's fax calls in this process, with one FaxDB instance behind FaxDB, FaxUserDB
 * and WorkstationDB, so all three share its state. Database calls each open a fresh DbAccess and
 * go through FaxOps or EntityDao, while sending, previewing, restarting and cover pages go
 * straight to FaxServer.Instance. Status reports reach the client through RaiseUpdate, either from
 * the fax server's StatusChanged event or from a preview that PreviewFax parks until its caller
 * removes an OnProgress handler on the same thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using DbAccess = PELDEBEX.ServerCluster.Database.Access;
using PELDEBEX.ServerCluster.Fax;
using FaxRecord = PELDEBEX.ServerCluster.Fax.Fax;

namespace PELDEBEX.Client.Access.Proxy
{
    public partial interface IClientImpl
    {
        IFaxDB FaxDB { get; }
        IFaxUserDB FaxUserDB { get; }
        IWorkstationDB WorkstationDB { get; }
    }

    public partial class ClientImpl
    {
        /// <summary>
        /// A single FaxDB is returned by all three properties below, so its pending previews and
        /// progress handlers are shared by every caller of any of them.
        /// </summary>
        private readonly FaxDB m_faxDB = new FaxDB();

        public IFaxDB FaxDB { get { return m_faxDB; } }
        public IFaxUserDB FaxUserDB { get { return m_faxDB; } }
        public IWorkstationDB WorkstationDB { get { return m_faxDB; } }
    }

    /// <summary>The faxes: lists, files, comments, and the fax server's send, preview and restart.</summary>
    public interface IFaxDB
    {
        event ProgressEventDlg OnProgress;
        void CancelFileUpload();
        IList<FaxRecord> ReadAll(EntityBase entity, EntityBase parentEntity, ItemDirection direction, DateTime startTime, DateTime endTime);
        IList<FaxItemUser> ReadAll(Guid userId, DateTime timestamp);
        FaxLong Read(Guid id, bool ifDownload);
        FaxRecord Update(FaxRecord fax, ItemNew itemNew);
        IList<FaxRecord> SendFax(FaxSendRequest request);
        string PreviewFax(FaxSendRequest request);
        string DownloadFax(string path);
        void RestartFax(string jobId);
        IList<FaxCoverPage> GetCoverPageList();
    }

    public interface IFaxUserDB
    {
        FaxUser Read(Guid userId);
    }

    /// <summary>The fax station's faxes (all users').</summary>
    public interface IWorkstationDB
    {
        IList<FaxRecord> ReadAll(ItemDirection direction, string startTime, string endTime);
        void RemoveFaxItem(Guid faxId);
    }

    /// <summary>
    /// Runs the fax operations of the server cluster in this process, and hands the fax server's
    /// status reports to the client as Fax.Action.EventKeys.UpdateStatus (on the main window's thread).
    /// </summary>
    public class FaxDB : IFaxDB, IFaxUserDB, IWorkstationDB
    {
        /// <summary>
        /// Pending preview results, keyed by the managed thread id of the thread that called
        /// PreviewFax; a second preview on the same thread before a handler is removed replaces the
        /// first.
        /// </summary>
        private readonly Dictionary<int, FaxClientRecord> m_previews = new Dictionary<int, FaxClientRecord>();
        private ProgressEventDlg m_onProgress;

        /// <summary>
        /// Subscribes once per instance; records without an ItemNew are raised on every client, and
        /// records with one only when it belongs to the login user.
        /// </summary>
        public FaxDB()
        {
            // the fax server reports a received fax once for each user: the login user's report is this client's
            FaxServer.Instance.StatusChanged += record => { if (record.ItemNew == null || record.ItemNew.UserId == Global.Global.LoginUserId) RaiseUpdate(record); };
        }

        /// <summary>
        /// The progress of a call. A caller of PreviewFax lets go of it on its own thread once the call has
        /// returned and the caller holds the message id: the preview's report follows then.
        /// </summary>
        public event ProgressEventDlg OnProgress
        {
            add { m_onProgress += value; }
            // Removing any handler releases the thread's pending preview, not only the handler
            // added by the previewing caller; a removal on another thread finds nothing, and the
            // preview stays parked.
            remove
            {
                m_onProgress -= value;
                FaxClientRecord preview;
                lock (m_previews)
                    if (m_previews.TryGetValue(Thread.CurrentThread.ManagedThreadId, out preview))
                        m_previews.Remove(Thread.CurrentThread.ManagedThreadId);
                // Raised after the lock is released, so update handlers never run while m_previews
                // is held.
                if (preview != null)
                    RaiseUpdate(preview);
            }
        }

        public void CancelFileUpload() { }

        private static void RaiseUpdate(FaxClientRecord record)
        {
            MethodInvoker raise = () => ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Fax.Action.EventKeys.UpdateStatus", FaxServer.Instance, new UpdateFaxEventArgs(record));
            // With no main window, or when already on its thread, the event is raised
            // synchronously; otherwise BeginInvoke queues it and this returns without waiting.
            Form main = Global.Global.FrmMain;
            if (main != null && main.InvokeRequired) main.BeginInvoke(raise);
            else raise();
        }

        public IList<FaxRecord> ReadAll(EntityBase entity, EntityBase parentEntity, ItemDirection direction, DateTime startTime, DateTime endTime)
        {
            using (DbAccess access = DbAccess.NewAccess())
                return FaxOps.ReadAll(access, entity, parentEntity, direction, startTime, endTime);
        }

        public IList<FaxItemUser> ReadAll(Guid userId, DateTime timestamp)
        {
            using (DbAccess access = DbAccess.NewAccess())
                return FaxOps.ReadAll(access, userId, timestamp);
        }

        public FaxLong Read(Guid id, bool ifDownload)
        {
            FaxLong fax;
            using (DbAccess access = DbAccess.NewAccess())
                fax = new FaxLong(FaxOps.Read(access, id));
            // The path is replaced only when the file exists; otherwise TempLoc keeps the fax
            // server's path and no progress is reported.
            if (ifDownload && File.Exists(fax.TempLoc))
                fax.TempLoc = DownloadFax(fax.TempLoc);
            return fax;
        }

        /// <summary>Copies a file of the fax server to the client's temp folder.</summary>
        public string DownloadFax(string path)
        {
            // The copy is named by a new GUID in "N" form with the source extension kept, so
            // "C:\out\page.tif" becomes TempPath plus 32 hex digits plus ".tif", and repeated
            // downloads of one file do not collide.
            string local = Path.Combine(Global.Global.TempPath, Guid.NewGuid().ToString("N") + Path.GetExtension(path));
            File.Copy(path, local);
            long length = new FileInfo(local).Length;
            // Reported once, already complete, with the copied length as both the transferred and
            // the total size.
            m_onProgress?.Invoke(this, new FileTransferEventArgs(length, length, null) { IsCompleted = true });
            return local;
        }

        public FaxRecord Update(FaxRecord fax, ItemNew itemNew)
        {
            using (DbAccess access = DbAccess.NewAccess())
            {
                // The fax row and the new-item row are written separately, then the fax is read
                // back so the caller gets the stored values.
                FaxOps.Update(access, fax);
                ServerProvider.Server.ItemNewDB.Update(itemNew);
                return FaxOps.Read(access, fax.Id);
            }
        }

        public IList<FaxRecord> SendFax(FaxSendRequest request)
        {
            return FaxServer.Instance.SendFax(request);
        }

        /// <summary>Has the fax server render the pages; the result comes as a status report with the request's message id (see OnProgress).</summary>
        public string PreviewFax(FaxSendRequest request)
        {
            string messageId = Guid.NewGuid().ToString();
            string path = FaxServer.Instance.PreviewFax(request);
            // A null path from the fax server is recorded as SourceFilesNotFound instead of
            // PreviewSuccess.
            lock (m_previews)
                m_previews[Thread.CurrentThread.ManagedThreadId] = new FaxClientRecord { MessageId = messageId, PreviewPath = path, PreviewStatus = path == null ? FaxStatus.SourceFilesNotFound : FaxStatus.PreviewSuccess };
            return messageId;
        }

        public void RestartFax(string jobId)
        {
            FaxServer.Instance.RestartFax(jobId);
        }

        public IList<FaxCoverPage> GetCoverPageList()
        {
            return FaxServer.Instance.GetCoverPageList();
        }

        public FaxUser Read(Guid userId)
        {
            using (DbAccess access = DbAccess.NewAccess())
            {
                Parameters parameters = new Parameters();
                parameters.Add("@userId", userId);
                // Returns null when the user has no FaxUser row.
                return EntityDao<FaxUser>.LoadAll(access, "SELECT * FROM FaxUser WHERE CVuserId=@userId", parameters).FirstOrDefault();
            }
        }

        public IList<FaxRecord> ReadAll(ItemDirection direction, string startTime, string endTime)
        {
            // Both times go through DateTime.Parse in the current culture, so a string it cannot
            // read throws FormatException before the query runs.
            using (DbAccess access = DbAccess.NewAccess())
                return FaxOps.ReadAll(access, direction, DateTime.Parse(startTime), DateTime.Parse(endTime));
        }

        public void RemoveFaxItem(Guid faxId)
        {
            using (DbAccess access = DbAccess.NewAccess())
                FaxOps.Delete(access, faxId);
        }
    }
}
