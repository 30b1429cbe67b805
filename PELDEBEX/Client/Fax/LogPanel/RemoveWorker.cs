/*
 * Fax version of the base remove worker; it only sets the tree list and the Fax item type.
 */
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;

namespace PELDEBEX.Client.Fax.LogPanel
{
	public class RemoveWorker : PELDEBEX.Library.BaseWorker.RemoveWorker<NewFaxEventArgs>
	{
		public RemoveWorker(ctrlBaseTreeList<NewFaxEventArgs>  treeList)
		{
			m_treeList = treeList;
			m_itemType = ServerCluster.Common.ItemType.Fax;
		}
	}
}
