/*
 * Adapts the library's generic remove worker to email log rows. The base is built with no
 * arguments, so the constructor supplies the tree list and the item type through the inherited
 * fields.
 */
using System.Windows.Forms;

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
    public class RemoveWorker : PELDEBEX.Library.BaseWorker.RemoveWorker<NewEmailEventArgs>
    {
        public RemoveWorker(ctrlBaseTreeList<NewEmailEventArgs> treeList)
        {
            this.m_treeList = treeList;
            this.m_itemType = ItemType.EMAIL;
        }
    }
}
