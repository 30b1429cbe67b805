/*
 * Keeps a list of EventModuleHandler callbacks with no duplicates and calls each one in turn with
 * a key, sender and args. A handler is skipped if its target is a disposed IModule. If the target
 * implements ISyncContext and the call comes from another thread, the handler is run on the
 * target's own thread instead. Each handler runs in its own try block, so a failure is logged and
 * the rest still run. Handler return values are discarded.
 */
using System;
using System.Threading;

using log4net;
using System.Reflection;


namespace PELDEBEX.Client.Framework
{
    /// <summary>
    /// Repesents event handler of the module.
    /// </summary>
    public delegate EventArgs EventModuleHandler(string key, object sender, EventArgs e);

    /// <summary>
    /// This class is an implementation/wrapper around a multicast delegate.
    /// </summary>
    public class Event
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Private list of handlers.
        /// </summary>
        private event EventModuleHandler HandlerList;

        /// <summary>
        /// Add a handler.  
        /// </summary>
        /// <param name="handler">event handler</param>
        public void AddHandler(EventModuleHandler handler)
        {
            if (HandlerList != null)
            {
                Delegate[] handlers = HandlerList.GetInvocationList();
                foreach (EventModuleHandler item in handlers)
                {
                    // Delegate equality compares both target and method, so adding the same method
                    // on the same instance twice does nothing.
                    if (item == handler) return;
                }
            }
            HandlerList += handler;
        }


        /// <summary>
        /// Delegates the ability to remove handler.
        /// </summary>
        /// <param name="handler"> event handler</param>
        public void RemoveHandler(EventModuleHandler handler)
        {
            if (HandlerList == null) return;
            Delegate[] handlers = HandlerList.GetInvocationList();
            for (int i = 0; i < handlers.Length; i++)
            {
                if (handlers[i].Equals(handler))
                {
                    // AddHandler keeps at most one copy of each handler, so one removal is enough.
                    HandlerList -= handler;
                    return;
                }
            }

        }

        /// <summary>
        /// Clears all the handlers.
        /// </summary>
        public void Clear()
        {
            if (null == HandlerList) return;
            Delegate[] handlers = HandlerList.GetInvocationList();
            for (int i = 0; i < handlers.Length; i++)
            {
                // After every entry has been subtracted, HandlerList is null again, and later
                // calls return at their null checks.
                HandlerList -= (EventModuleHandler)handlers[i];
            }
        }

        /// <summary>
        /// Invokes the specified sender.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        public void Invoke(string key, object sender, EventArgs e)
        {
            if (HandlerList == null) return;

            // A snapshot is taken here, so handlers added or removed while the loop runs do not
            // change this round of calls.
            Delegate[] handlers = HandlerList.GetInvocationList();

            foreach (EventModuleHandler handler in handlers)
            {
                try
                {
                    if (handler.Target is IModule)
                    {
                        IModule module = (IModule)handler.Target;
                        // A disposed module no longer takes events; this check runs before the
                        // thread check.
                        if (module.IsModuleDisposed) continue;
                    }

                    if (handler.Target is ISyncContext)
                    {
                        ISyncContext objectSyncContext = (ISyncContext)handler.Target;
                        // Only a call from a different thread is marshalled; on the owning thread
                        // the handler is called directly further down.
                        if (Thread.CurrentThread.ManagedThreadId != objectSyncContext.ThreadId)
                        {
                            // Invoke
                            m_logger.DebugFormat("Event [{0}] on Module [{1}] Invoke Delegate by Module [{2}]",
                                key, handler.Method.DeclaringType.Name, sender == null ? string.Empty : sender.GetType().Name);

                            // Send blocks until the handler finishes on the target's thread.
                            objectSyncContext.SyncContext.Send(state => handler.Invoke(key, sender, e), null);
                            // This prevents a second, direct call of the same handler below.
                            continue;
                        }
                    }

                    // Invoke
                    m_logger.DebugFormat("Event [{0}] on Module [{1}] Invoke Delegate by Module [{2}]",
                           key, handler.Method.DeclaringType.Name, sender == null ? string.Empty : sender.GetType().Name);
                    handler.Invoke(key, sender, e);
                }
                catch (Exception ex)
                {
                    m_logger.Error("Failed to invoke event handler!", ex);
                }
            }
        }
    }
}
