/*
 * Fax version of the comment worker. It ties the generic comment worker to a fax tree list and a
 * fax store. Its Update override writes the new item through the store and puts the returned fax
 * back on the event args.
 */
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Client.Library.ObjectItem;

namespace PELDEBEX.Client.Fax.ListPanel
{
    using Fax = PELDEBEX.ServerCluster.Fax.Fax;
    public class CommentWorker : CommentWorker<NewFaxEventArgs>
    {
        /// <summary>
        /// This constructor uses the server's shared fax store. The two-argument overload lets a
        /// caller pass any IFaxDB instead.
        /// </summary>
        public CommentWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList) :
            this(treeList, ServerProvider.Server.FaxDB) { }
        private readonly IFaxDB m_itemDB;
        public CommentWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList, IFaxDB itemDB)
        {
            m_treeList = treeList;
            m_itemDB = itemDB;
            m_itemType = ItemType.FAX;
        }

        protected override NewFaxEventArgs Update(NewFaxEventArgs args, ItemNew itemNew)
        {
            // The same args object is changed in place and returned, so code that already holds it
            // sees the fax the store returned.
            Fax fax = m_itemDB.Update(args.Fax, itemNew);
            args.Fax = fax;
            return args;
        }
    }
}
