/*
 * Routes named actions to handler delegates registered per module, and moves a call onto the
 * module's own thread when needed. Each module holds an Actions instance that maps a string key to
 * one ActionModuleHandler. The static PerformAction overloads find modules by object, by module
 * name, or by name plus instance id, and reach that map through IModule.PerformAction. The generic
 * overloads build keys from the item type's full name, a dot and the command's text, so they match
 * keys registered the same way.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace PELDEBEX.Client.Framework
{
    public class Actions
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds one handler per key; the first handler added for a key stays until it is removed.
        /// </summary>
        private readonly IDictionary<string, ActionModuleHandler> m_supportedActions;

        public static EventArgs PerformAction(IModule module, string key, object sender, EventArgs e)
        {
            // A module that lacks the key yields null instead of an exception, so sending to every
            // module under a name is harmless.
            if (!module.IsActionSupported(key))
                return null;
            return module.PerformAction(key, sender, e);
        }

        public static EventArgs PerformAction(string moduleName, string key, object sender, EventArgs e)
        {
            ModuleInfo module = ModuleInfoCollection.InstanceOf()[moduleName];
            if (null == module)
                return null;

            EventArgs function_ret = null;
            // Every module under the name receives the action, but only a primary module's result
            // is kept. With several primaries the last one in index order wins; with none the
            // caller gets null.
            for (int i = 0; i < module.NumItems; ++i)
            {
                IModule imodule = module[i];
                EventArgs ret = PerformAction(imodule, key, sender, e);
                if (imodule.IsPrimary)
                    function_ret = ret;
            }

            return function_ret;
        }

        public static EventArgs PerformAction(string moduleName, string instanceId, string key, object sender, EventArgs e)
        {
            ModuleInfo module = ModuleInfoCollection.InstanceOf()[moduleName];
            if (null == module)
                return null;

            for (int i = 0; i < module.NumItems; ++i)
            {
                IModule imodule = module[i];
                // Only the first module whose InstanceId matches is called; no match or an unknown
                // module name returns null.
                if (imodule.InstanceId == instanceId)
                {
                    return PerformAction(imodule, key, sender, e);
                }
            }
            return null;
        }


        #region Constructs

        public Actions()
        {
            m_supportedActions = new Dictionary<string, ActionModuleHandler>();
        }

        #endregion

        public void AddSupportedAction(string key, ActionModuleHandler actionHandler)
        {
            // Adding a key that already exists is silently ignored; the old handler is not
            // replaced.
            if (!m_supportedActions.ContainsKey(key))
                m_supportedActions.Add(key, actionHandler);
        }

        public void RemoveSupportedActions(string key)
        {
            m_supportedActions.Remove(key);
        }

        public void ClearSupportedActions()
        {
            m_supportedActions.Clear();
        }

        public bool IsActionSupported(string key)
        {
            return m_supportedActions.ContainsKey(key);
        }
        /// <summary>
        /// 1. Module(UIForm) should implement ISyncContext interface.
        /// 2. ISyncContext.ThreadId should be initialized for those Module(UIForm)s declared on Main UIForm(Main Thread).
        /// 3. ISyncContext should be initialized when Module(UIForm) constructor.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public EventArgs PerformModuleAction(string key, object sender, EventArgs e)
        {
            try
            {
                if (!IsActionSupported(key))
                {
                    m_logger.ErrorFormat("Action {0} is not supported by module!", key);
                    throw new ApplicationException(string.Format("Action {0} is not supported by module!", key));
                }

                ActionModuleHandler handler = m_supportedActions[key];
                // Target is the object that owns an instance-method handler; for a static method
                // it is null and the handler runs directly on the calling thread.
                if (handler.Target != null && handler.Target is ISyncContext)
                {
                    ISyncContext module = (ISyncContext)handler.Target;
                    // The module records the thread it was built on; a call from any other thread
                    // goes through that thread's context.
                    if( Thread.CurrentThread.ManagedThreadId != module.ThreadId )
                    {
                        m_logger.DebugFormat("Event [{0}] on Module [{1}] Invoke Delegate by Module [{2}]", key, handler.Method.DeclaringType.Name, sender == null ? string.Empty : sender.GetType().Name);
                        EventArgs retArgs = null;
                        // Send blocks until the delegate has run, so retArgs is set before it is
                        // returned. A module built where SynchronizationContext.Current was null
                        // has no context, and the call ends in the catch with null.
                        module.SyncContext.Send(delegate
                        {
                            retArgs = handler(key, sender, e);

                        }, null);
                        return retArgs;
                    }
                }
                
                m_logger.DebugFormat("Event [{0}] on Module [{1}] Invoke Delegate by Module [{2}]", key, handler.Method.DeclaringType.Name, sender == null ? string.Empty : sender.GetType().Name);
                return handler(key, sender, e);
            }
            catch (Exception ex)
            {
                // An unsupported key, thrown above, and an exception from the handler both end
                // here as a logged null result.
                m_logger.Error("Failed to perforce module action!", ex);
                return null;
            }
        }

        #region Generic based in type and command
        private static string GetKey<TItem, TCommand>(TCommand commandValue)
        {
            // Example: for a TItem whose full name is Shop.Order and a command value Save, the key
            // is "Shop.Order.Save".
            return $"{typeof(TItem).FullName}.{commandValue.ToString()}";
        }

        public static EventArgs PerformAction<TItem, TCommand>(IModule module, TCommand command, object sender, EventArgs e)
        {
            return PerformAction(module, GetKey<TItem, TCommand>(command), sender, e);
        }

        public static EventArgs PerformAction<TItem, TCommand>(string moduleName, TCommand command, object sender, EventArgs e)
        {
            return PerformAction(moduleName, GetKey<TItem, TCommand>(command), sender, e);
        }


        #endregion

    }
}
