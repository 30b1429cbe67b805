/*
 * Fax version of the base comment worker: it targets ItemType.Fax and saves a comment by passing
 * the fax and its ItemNew record to the fax store.
 */
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;

namespace PELDEBEX.Client.Fax.LogPanel
{
	public class CommentWorker : PELDEBEX.Library.BaseWorker.CommentWorker<NewFaxEventArgs>
	{
		private readonly IFaxDB m_itemDB;
		public CommentWorker(ctrlBaseTreeList<NewFaxEventArgs>  treeList) : this(treeList, ServerProvider.Server.FaxDB)
        { }

		public CommentWorker(ctrlBaseTreeList<NewFaxEventArgs>  treeList, IFaxDB faxDB)
		{
			m_treeList = treeList;
			m_itemDB = faxDB;
			m_itemType = ItemType.Fax;
		}

		protected override NewFaxEventArgs Update(NewFaxEventArgs args, ItemNew itemNew)
		{
			// The fax returned by the store replaces the one on args, so callers see the saved
			// copy.
			PELDEBEX.ServerCluster.Fax.Fax fax = m_itemDB.Update(args.Fax, itemNew);
			args.Fax = fax;

			return args;
		}
	}
}
