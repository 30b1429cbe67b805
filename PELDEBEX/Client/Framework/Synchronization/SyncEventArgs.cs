/*
 * Wraps a synchronization record from another client, giving the item's type and its relations, in
 * an event payload.
 */
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Framework.Synchronization.EventArgs
{
    /// <summary>An item that came from another client (Synchronization.EventKeys.ItemSync).</summary>
    public class SyncEventArgs : System.EventArgs
    {
        public SyncEventArgs(ItemSyncRecord itemSyncRecord)
        {
            ItemSyncRecord = itemSyncRecord;
        }

        public ItemSyncRecord ItemSyncRecord { get; private set; }
    }

    public class ItemSyncRecord
    {
        public ItemType ItemType { get; set; }
        /// <summary>
        /// This property is never initialized, so it is null until assigned; check it before
        /// enumerating.
        /// </summary>
        public IList<ItemRelation> ItemRelations { get; set; }
    }
}
