/*
 * Fax version of the delete worker. The constructor keeps the tree list and the last multi-entity
 * request. DeleteFormLog announces each removed fax to other modules by raising the RemoveFax
 * event on the default module.
 */
using System;

using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Library.ObjectItem;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;

namespace PELDEBEX.Client.Fax.ListPanel
{
    public class DeleteWorker : DeleteWorker<NewFaxEventArgs>
    {
        public DeleteWorker(ctrlBaseTreeList<NewFaxEventArgs> treeList, MultiEntityArgs lastRequest)
        {
            m_treeList = treeList;
            m_lastRequest = lastRequest;
            m_itemType = ItemType.FAX;
        }


        protected override void DeleteFormLog(NewFaxEventArgs args)
        {
            // A new NewFaxEventArgs is built from the item's direction, known flag, fax, read flag
            // and timestamp, so listeners receive a separate object rather than the worker's own
            // args.
            ModuleInfoCollection.DefaultModule.RaiseSupportedEvent(
                "Fax.Action.EventKeys.RemoveFax", 
                this, new NewFaxEventArgs(args.ItemDirection, args.IsKnown, args.Fax, args.IsRead, args.ItemTimestamp));
        }
    }
}
