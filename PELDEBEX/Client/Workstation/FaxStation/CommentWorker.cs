/*
 * Sends a comment update for a fax to the fax database and puts the returned fax back into the
 * event args. The worker is bound to a tree list and to the fax item type.
 */
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Workstation.FaxStation
{
	using Fax = PELDEBEX.ServerCluster.Fax.Fax;
	/// <summary>
	/// Fax（留言）更新worker，实现remote调用。
	/// </summary>
	internal class CommentWorker : CommentWorker<NewFaxEventArgs>
	{
		private readonly IFaxDB m_itemDB;

		public CommentWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
			: this(treeList, ServerProvider.Server.FaxDB)
		{
		}

		public CommentWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList, IFaxDB itemDB)
		{
			m_treeList = treeList;
			m_itemDB = itemDB;
			m_itemType = ItemType.Fax;
		}

		protected override NewFaxEventArgs Update(NewFaxEventArgs args, ItemNew itemNew)
		{
			// The database returns the updated fax, so the same args object is updated in place
			// and then returned.
			Fax item = m_itemDB.Update(args.Fax, itemNew);
			args.Fax = item;

			return args;
		}
	}
}
