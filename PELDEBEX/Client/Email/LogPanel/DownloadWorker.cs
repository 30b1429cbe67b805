/*
 * Fetches one email record from the server's email database for a tree-list item and moves its
 * binary and preview files to local paths built from the item id. It then writes those paths and
 * the attachment list back onto the item's args. The base worker drives the Download and
 * CancelDownload overrides. When progress is requested, the database's OnProgress event is
 * forwarded to OnWorkerProgress only for the length of that call. The database used by the last
 * Download is kept so that CancelDownload can reach it.
 */
using System;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Email.LogPanel
{
    public class DownloadWorker : PELDEBEX.Library.BaseWorker.DownloadWorker<NewEmailEventArgs>
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

        public DownloadWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList)
        {
            m_treeList = treeList;
            m_itemType = ServerCluster.Common.ItemType.Email;
        }

        private IEmailDB m_db;

        protected override string Download(NewEmailEventArgs args, bool ifRaiseProgress)
        {
            // The database is looked up again on each call and stored, so that CancelDownload acts
            // on the one in use.
            m_db = ServerProvider.Server.EmailDB;
			if ( ifRaiseProgress )
				m_db.OnProgress += this.m_itemDB_OnProgress;
			try
			{
				m_logger.DebugFormat( "Downloading email file of '{0}'...", (object) args.ItemId );
				var serverEmail = m_db.Read(args.ItemId, false, true);

				// A file is moved only if a path is given and the file exists; otherwise
				// args.BinaryFilePath keeps whatever value it already had.
				if (!String.IsNullOrWhiteSpace(serverEmail.BinaryFilePath) && System.IO.File.Exists(serverEmail.BinaryFilePath))
				{
					args.BinaryFilePath = PELDEBEX.Library.ClientLibrary.Disk.MovePath(ItemType.Email, serverEmail.BinaryFilePath, args.ItemId);
				}
				if ( !String.IsNullOrWhiteSpace( serverEmail.PreviewFilePath ) && System.IO.File.Exists( serverEmail.PreviewFilePath ) )
				{
					args.PreviewFilePath = PELDEBEX.Library.ClientLibrary.Disk.MovePath( Client.Global.Global.EmailPreviewPath, serverEmail.PreviewFilePath, args.ItemId );
				}
				args.PreviewAttachments = serverEmail.Attachments;

				// This can be the earlier value of args.BinaryFilePath, or null, when the server
				// gave no usable binary file.
				return args.BinaryFilePath;
			}
			finally
			{
				// Removing the handler here, even when Read throws, stops handlers from piling up
				// across calls, which would report each later download's progress more than once.
				if ( ifRaiseProgress )
					m_db.OnProgress -= this.m_itemDB_OnProgress;
			}
        }

        void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
        {
            OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
        }

        /// <summary>
        /// Cancels through the database used by the last Download call; before any Download
        /// there is nothing to cancel.
        /// </summary>
        protected override void CancelDownload()
        {
            if (m_db != null)
                m_db.CancelFileUpload();
        }
    }
}
