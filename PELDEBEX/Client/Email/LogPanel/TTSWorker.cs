/*
 * Supplies the email download step for the library's text-to-speech worker. The email record is
 * read from an IEmailDB, by default the server's email database, and its binary file path is
 * passed through Disk.MovePath, whose result is returned. Database progress reaches the worker
 * only when requested, and cancelling calls the database's upload cancellation.
 */
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.Library.ClientLibrary;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Access.Proxy;

namespace PELDEBEX.Client.Email.LogPanel
{
    public class TTSWorker : PELDEBEX.Library.BaseWorker.TTSWorker<NewEmailEventArgs>
    {
        readonly IEmailDB m_db;

        public TTSWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList) :
            this(treeList, ServerProvider.Server.EmailDB) { }

        public TTSWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList, IEmailDB itemDB)
        {
            this.m_treeList = treeList;
            this.m_db = itemDB;
            this.m_itemType = ItemType.EMAIL;
        }

        protected override string Download(NewEmailEventArgs args, bool ifRaiseProgress)
        {
            // The handler is detached in finally, so it is removed even when Read throws. A new
            // delegate instance still unsubscribes, because delegates compare equal by target and
            // method.
            if (ifRaiseProgress)
                m_db.OnProgress += new ProgressEventDlg(m_itemDB_OnProgress);

            try
            {
                EmailLong email = m_db.Read(args.ItemId, true, false);
                return Disk.MovePath(ItemType.EMAIL, email.BinaryFilePath, email.Email.Id);
            }
            finally
            {
                if (ifRaiseProgress)
                    m_db.OnProgress -= new ProgressEventDlg(m_itemDB_OnProgress);
            }
        }

        private void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
        {
            OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
        }

        protected override void CancelDownload()
        {
            m_db.CancelFileUpload();
        }
    }
}
