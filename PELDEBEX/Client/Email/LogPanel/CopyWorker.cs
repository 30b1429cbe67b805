using System.Collections.Generic;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Library.ClientLibrary;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Email.Action.DragItems;

namespace PELDEBEX.Client.Email.LogPanel
{
	/// <summary>
	/// Worker to download email file from server
	/// </summary>
	public class CopyWorker : PELDEBEX.Library.BaseWorker.CopyWorker<NewEmailEventArgs>
	{
		/// <summary>
		/// Email DB Proxy
		/// </summary>
		private readonly IEmailDB m_db;

		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="treeList">TreeList</param>
		public CopyWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList)
			: this(treeList, ServerProvider.Server.EmailDB)
		{

		}
		
		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="treeList">TreeList</param>
		/// <param name="itemDB">Email DB Proxy</param>
		public CopyWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList, IEmailDB itemDB)
		{
			m_treeList = treeList;
			m_db = itemDB;
			m_itemType = ItemType.Email;
		}

		/// <summary>
		/// Start to download the file from server
		/// </summary>
		/// <param name="args">NewEmailEventArgs</param>
		/// <param name="ifRaiseProgress">If raise the progress event</param>
		/// <returns>Local file path</returns>
		protected override string Download(NewEmailEventArgs args, bool ifRaiseProgress)
		{
			// The progress handler is attached only for this call and is always detached in the
			// finally block, so handlers do not pile up across downloads or on failure.
			if (ifRaiseProgress)
				m_db.OnProgress += new ProgressEventDlg(m_itemDB_OnProgress);

			try
			{
				// The Read result provides both the temporary file path and the email id that
				// MovePath uses to place the file locally.
				ServerCluster.Email.EmailLong eL = m_db.Read(args.ItemId, true, false);
				string localPath = Disk.MovePath(ItemType.Email, eL.BinaryFilePath, eL.Email.Id);

				return localPath;
			}
			finally
			{
				// Removing a newly created delegate works because delegate equality compares
				// target and method, not instance.
				if (ifRaiseProgress)
					m_db.OnProgress -= new ProgressEventDlg(m_itemDB_OnProgress);
			}
		}

		/// <summary>
		/// Event raised while uploading/downloading file
		/// </summary>
		/// <param name="sender">EmailDB</param>
		/// <param name="args">EventArgs</param>
		private void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
		{
			OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
		}

		/// <summary>
		/// Cancel the file downloading
		/// </summary>
		protected override void CancelDownload()
		{
			// The name says upload, but this is the proxy's only cancel hook used here, and it is
			// called to stop the running download.
			m_db.CancelFileUpload();
		}

		/// <summary>
		/// Get the drag drop object
		/// </summary>
		/// <param name="args">Args collection</param>
		/// <returns>DataObject</returns>
		protected override DataObject GetDragObj(IList<NewEmailEventArgs> args)
		{
			// The list is copied into an array because EmailDragItem takes an array, and the copy
			// keeps the list's order.
			NewEmailEventArgs[] argsNew = new NewEmailEventArgs[args.Count];

			for (int i = 0; i < args.Count; i++)
				argsNew[i] = args[i];

			// The string names the log panel as the drag source, so drop targets can tell where
			// the items came from.
			EmailDragItem item = new EmailDragItem("Email.LogPanel.Modules.ctrlEmailLog", argsNew);

			DataObject dragObj = new DataObject();
			// The data is keyed by the EmailDragItem type, so a drop target must ask for that same
			// type to get it back.
			dragObj.SetData(typeof(EmailDragItem), item);

			return dragObj;

		}
	}

}
