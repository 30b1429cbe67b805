using System.Collections.Generic;
using App.ItemStatus.Models;
using BackgroundQueue;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Background.Types;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Background.Modules
{
    /// <summary>
    /// The shell's background requests: one queue per item type (038's RequestQueue, which drops
    /// repeated requests for an item), filled by Background.SupportedKeys.AddRequests and emptied by
    /// the loaders of each item type through Dequeue.
    /// </summary>
    [Module("Background.Modules.BackgroundManager", InstantiateOnRegistration = true)]
    public class BackgroundManager : BaseClass
    {
        private readonly Dictionary<ItemType, RequestQueue> m_queues = new Dictionary<ItemType, RequestQueue>();

        public override void RegisterHandlers()
        {
            base.RegisterHandlers();
            AddSupportedAction("Background.SupportedKeys.AddRequests", OnAddRequests);
        }

        private System.EventArgs OnAddRequests(string key, object sender, System.EventArgs e)
        {
            foreach (RequestInfo request in ((RequestEventArgs)e).Requests)
                GetQueue(request.ItemType).AcknowledgeDispatch(request);
            return null;
        }

        /// <summary>The next request for an item of this type, or null when none waits.</summary>
        public RequestInfo Dequeue(ItemType type)
        {
            return GetQueue(type).Dequeue();
        }

        public ItemCounts GetCounts(ItemType type)
        {
            return GetQueue(type).GetCounts();
        }

        private RequestQueue GetQueue(ItemType type)
        {
            lock (m_queues)
            {
                RequestQueue queue;
                if (!m_queues.TryGetValue(type, out queue))
                    m_queues[type] = queue = new RequestQueue(type);
                return queue;
            }
        }
    }
}
