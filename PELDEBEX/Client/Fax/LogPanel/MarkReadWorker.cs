/*
 * Sets up the generic mark-read worker for faxes by storing the tree list it acts on and tagging
 * items as fax.
 */
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Fax.LogPanel
{
    public class MarkReadWorker : PELDEBEX.Library.BaseWorker.MarkReadWorker<NewFaxEventArgs>
	{
        public MarkReadWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList)
		{
			m_treeList= treeList;   
			m_itemType = ItemType.Fax;   
		}
	}
}
