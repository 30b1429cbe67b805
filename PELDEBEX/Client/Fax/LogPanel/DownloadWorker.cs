/*
 * Fax version of the base download worker: it reads a fax from the fax store into a temporary file
 * and returns that path, reporting transfer progress to the worker when asked.
 */
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;

namespace PELDEBEX.Client.Fax.LogPanel
{
	public class DownloadWorker : PELDEBEX.Library.BaseWorker.DownloadWorker<NewFaxEventArgs>
	{
		private IFaxDB m_itemDB;
		public DownloadWorker(ctrlBaseTreeList<NewFaxEventArgs>  treeList)
		{
			m_treeList = treeList;
			m_itemType = ItemType.Fax;
		}

		protected override string Download(NewFaxEventArgs args, bool ifRaiseProgress)
		{
			// FaxDB is fetched again on each download; CancelDownload uses the last one stored, and
			// a cancel before any download has nothing to stop.
			m_itemDB = ServerProvider.Server.FaxDB;

			// The progress handler is attached for this read only and detached in finally, even on
			// failure.
			if (ifRaiseProgress)
				m_itemDB.OnProgress += new ProgressEventDlg(m_itemDB_OnProgress);

			try
			{
				FaxLong fax = m_itemDB.Read(args.ItemId, true);
				return fax.TempLoc;
			}
			finally
			{
				if (ifRaiseProgress)
					m_itemDB.OnProgress -= new ProgressEventDlg(m_itemDB_OnProgress);
			}
		}

		private void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
		{
			// Maps the transferred and total bytes plus the store's message onto the worker's
			// progress report.
			OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
		}

		protected override void CancelDownload()
		{
			if (m_itemDB != null)
				m_itemDB.CancelFileUpload();
		}
	}
}
