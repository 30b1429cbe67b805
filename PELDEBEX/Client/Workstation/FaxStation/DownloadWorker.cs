/*
 * Downloads one fax from the server's fax database and returns the local temporary path of its
 * file. When progress is wanted, the database's progress event is forwarded to the worker's
 * progress for the length of the read. It is unsubscribed in the finally block, so this also
 * happens if the read throws.
 */
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Workstation.FaxStation
{
	/// <summary>
	/// Fax下载。
	/// </summary>
	public class DownloadWorker : DownloadWorker<NewFaxEventArgs>
	{
		private IFaxDB m_itemDB;

		public DownloadWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
		{
			m_treeList = treeList;
			m_itemType = ItemType.Fax;
		}

		protected override string Download(NewFaxEventArgs args, bool ifRaiseProgress)
		{
			// Fetched on each call, so CancelDownload acts on the database used by the latest
			// download.
			m_itemDB = ServerProvider.Server.FaxDB;

			if (ifRaiseProgress)
				m_itemDB.OnProgress += new ProgressEventDlg(m_itemDB_OnProgress);
			try
			{
				FaxLong faxFileLong = m_itemDB.Read(args.ItemId, true);
				return faxFileLong.TempLoc;
			}
			finally
			{
				if (ifRaiseProgress)
					m_itemDB.OnProgress -= new ProgressEventDlg(m_itemDB_OnProgress);
			}
		}

		void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
		{
			OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
		}

		/// <summary>
		/// 取消下载
		/// </summary>
		protected override void CancelDownload()
		{
			// A cancel can arrive before the first Download has fetched the database.
			if (m_itemDB != null)
				m_itemDB.CancelFileUpload();
		}
	}
}
