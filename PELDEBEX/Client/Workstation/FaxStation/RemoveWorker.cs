/*
 * Removes faxes one at a time. Each is deleted on the server and collected, and its local file is
 * deleted if one exists. The collected items are then removed from the tree list in a single call.
 * Cancel is checked only after an item is finished, so the item in progress is always fully
 * removed.
 */
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using System.Collections.Generic;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Library.BaseWorker;
using System.IO;
using PELDEBEX.Library.CommonLibrary;
namespace PELDEBEX.Client.Workstation.FaxStation
{
	/// <summary>
	/// 移除Fax Item
	/// </summary>
	internal class RemoveWorker : AsyncWorker<IList<NewFaxEventArgs>, IList<NewFaxEventArgs>>
	{
		private readonly ctrlBaseTreeList<NewFaxEventArgs> m_treeList;

		public RemoveWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
		{
			m_treeList = treeList;
		}

		private static readonly IClientImpl m_server = ServerProvider.Server;

		protected ctrlBaseTreeList<NewFaxEventArgs> TreeList
		{
			get { return m_treeList; }
		}

		private TreeListHandler<NewFaxEventArgs> m_treeListHandler;

		private TreeListHandler<NewFaxEventArgs>
			TreeListHandler
		{
			get
			{
				if(m_treeListHandler == null)
					m_treeListHandler = new TreeListHandler<NewFaxEventArgs>(TreeList);
				return m_treeListHandler;
			}
		}

		protected override IList<NewFaxEventArgs> _Run(IList<NewFaxEventArgs> param)
		{
			List<NewFaxEventArgs> NewFaxEventArgsList = new List<NewFaxEventArgs>();

			int total = param.Count;
			OnWorkerProgress(0, total, null);
			for (int i = 0; i < total; i++)
			{
				NewFaxEventArgs args = param[i];

				// The bar counts finished items while the text counts from one. With 3 items, the
				// first step reports 0 of 3, and the text gets 1 and 3.
				OnWorkerProgress(i, total, string.Format(LanguageService.GetString("Progress.Fax.2"), (i + 1), total));

				m_server.WorkstationDB.RemoveFaxItem(args.Fax.Id);
				NewFaxEventArgsList.Add(args);
				if (Disk.IsValidFile(args.BinaryFilePath))
				{
					File.Delete(args.BinaryFilePath);
					// Cleared so the args no longer point at the deleted file.
					args.BinaryFilePath = null;
				}

				if (IfCancel) break;

			}

			// This also runs after a cancel, so items already removed on the server leave the tree
			// too.
			TreeListHandler.Remove(NewFaxEventArgsList);
			return NewFaxEventArgsList;
		}
	}
}
