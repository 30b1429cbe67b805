/*
 * Adapts the library's generic mark-spam worker to email log rows by giving it the tree list to
 * act on and the EMAIL item type; everything else is inherited.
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
    public class MarkSpamWorker : PELDEBEX.Library.BaseWorker.MarkSpamWorker<NewEmailEventArgs>
    {
        public MarkSpamWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList)
        {
            this.m_treeList = treeList;
            this.m_itemType = ItemType.EMAIL;
        }
    }
}
