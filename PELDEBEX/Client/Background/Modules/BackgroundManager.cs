/*
 * Collects background load requests from the shell and works through them on a single thread.
 * OnAddRequests runs on the caller's thread: it puts each request into the queue for its item type
 * and signals the worker. Run waits on that signal, then drains every queue through Dequeue until
 * none has a request or the module is closed. Load hands fax and email requests to the matching
 * download worker and then raises ItemUpdated on the main form's thread. Both threads share the
 * queue dictionary, which is always accessed under a lock on it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using BackgroundQueue;
using log4net;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Background.Types;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Background.Modules
{
    /// <summary>
    /// The shell's background requests: one queue per item type (BackgroundQueue's RequestQueue, which drops
    /// repeated requests for an item), filled by Background.SupportedKeys.AddRequests and emptied by
    /// a background thread, which fetches the file of each item to load (New, Item) to where its
    /// viewer reads it and tells the lists (Default.EventKeys.ItemUpdated, BinaryFile).
    /// </summary>
    [Module("Background.Modules.BackgroundManager", InstantiateOnRegistration = true)]
    public class BackgroundManager : BaseClass
    {
        private static readonly ILog m_logger = LogManager.GetLogger(typeof(BackgroundManager));
        /// <summary>
        /// Queues are created lazily in GetQueue and shared by both threads, so every access must
        /// hold a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<ItemType, RequestQueue> m_queues = new Dictionary<ItemType, RequestQueue>();
        /// <summary>
        /// An auto-reset signal collapses several adds into one wake-up; this is enough because the
        /// worker drains every queue each time it wakes.
        /// </summary>
        private readonly AutoResetEvent m_added = new AutoResetEvent(false);
        /// <summary>
        /// Volatile so the worker thread sees the flag that DisposeModule sets without extra
        /// locking.
        /// </summary>
        private volatile bool m_closed;

        public BackgroundManager()
        {
            // A background thread, so it does not keep the process alive if the module is never
            // disposed.
            new Thread(Run) { IsBackground = true, Name = "Background requests" }.Start();
        }

        public override void RegisterHandlers()
        {
            base.RegisterHandlers();
            AddSupportedAction("Background.SupportedKeys.AddRequests", OnAddRequests);
        }

        protected override void DisposeModule()
        {
            // The flag is set before the signal, so the woken thread sees it and leaves its loop.
            m_closed = true;
            m_added.Set();
        }

        private System.EventArgs OnAddRequests(string key, object sender, System.EventArgs e)
        {
            // Each request goes to the queue for its own item type, created on first use.
            foreach (RequestInfo request in ((RequestEventArgs)e).Requests)
                GetQueue(request.ItemType).AcknowledgeDispatch(request);
            m_added.Set();
            return null;
        }

        private void Run()
        {
            // After each wake-up, a set close flag ends the thread.
            while (m_added.WaitOne() && !m_closed)
            {
                RequestInfo request;
                // Drains all queues before waiting again, so requests added while loading are
                // picked up in the same pass.
                while (!m_closed && (request = Dequeue()) != null)
                {
                    try
                    {
                        // An exception is logged for that request only, and the loop goes on with
                        // the next one.
                        Load(request);
                    }
                    catch (Exception ex)
                    {
                        m_logger.Error(string.Format("Failed to load {0} {1}", request.ItemType, request.Id), ex);
                    }
                }
            }
        }

        /// <summary>The next request of any item type, or null when none waits.</summary>
        private RequestInfo Dequeue()
        {
            lock (m_queues)
            {
                // The first queue in the dictionary's enumeration that has a request wins, so one
                // item type can be served before the others.
                foreach (RequestQueue queue in m_queues.Values)
                {
                    RequestInfo request = queue.Dequeue();
                    if (request != null)
                        return request;
                }
                return null;
            }
        }

        private void Load(RequestInfo request)
        {
            // Only New and Item requests are loaded; all other request types are dropped silently.
            if (request.RequestType != RequestType.New && request.RequestType != RequestType.Item)
                return;
            // The args type picks the worker, and the request's owner must be the list with the
            // matching args type for the cast. Args of any other type are ignored.
            if (request.Args is NewFaxEventArgs)
                Load(new Fax.LogPanel.DownloadWorker((ctrlBaseTreeList<NewFaxEventArgs>)request.Owner), (NewFaxEventArgs)request.Args);
            else if (request.Args is NewEmailEventArgs)
                Load(new Email.LogPanel.DownloadWorker((ctrlBaseTreeList<NewEmailEventArgs>)request.Owner), (NewEmailEventArgs)request.Args);
        }

        private void Load<T>(DownloadWorker<T> worker, T args) where T : IItemArgs
        {
            // Runs synchronously on the background thread, so the UI is told only after the
            // download has finished.
            worker.Run(new List<T> { args });
            Form main = Global.Global.FrmMain;
            // The event is raised on the UI thread through BeginInvoke. It is skipped when there
            // is no main form or the module is closing.
            if (main != null && !m_closed)
                main.BeginInvoke((MethodInvoker)(() => ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Default.EventKeys.ItemUpdated", this,
                    new ItemUpdatedEventArgs<T>(args, ItemUpdatedType.BinaryFile))));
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
