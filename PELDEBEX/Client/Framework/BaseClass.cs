using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace PELDEBEX.Client.Framework
{
    /// <summary>
    /// The base for every module: it keeps named actions and events, a list of child modules that
    /// it disposes, and the disposal state flags.
    /// </summary>
    public class BaseClass : IModule
    {
        #region Init Class Resource

        // Fields
        private readonly Actions m_actions;
        private readonly List<IModule> m_childList;
        private readonly Events m_events;

        /// <summary>
        /// A new module starts neither disposing nor disposed, with empty action, event and child
        /// collections.
        /// </summary>
        public BaseClass()
        {
            IsModuleDisposing = false;
            IsModuleDisposed = false;
            m_actions = new Actions();
            m_events = new Events();
            m_childList = new List<IModule>();
        }

        // Properties of the object interface
        /// <summary>
        /// BaseClass.InstanceId
        /// </summary>        
        private string m_strInstanceId;
        /// <summary>
        /// One logger shared by all modules, named after BaseClass.
        /// </summary>
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public string InstanceId
        {
            get { return m_strInstanceId; }
            set { m_strInstanceId = value; }
        }

        /// <summary>
        /// BaseClass.ModuleInfo
        /// </summary>        
        private ModuleInfo m_moduleInfo;
        public ModuleInfo ModuleInfo
        {
            get { return m_moduleInfo; }
            set { m_moduleInfo = value; }
        }

        /// <summary>
        /// Container.ThreadId
        /// </summary>        
        private int m_nThreadId;
        public int ThreadId
        {
            get { return m_nThreadId; }
            set { m_nThreadId = value; }
        }

        /// <summary>
        /// Container.SyncContext
        /// </summary>        
        private SynchronizationContext m_syncContext;
        public SynchronizationContext SyncContext
        {
            get { return m_syncContext; }
            set { m_syncContext = value; }
        }

        /// <summary>
        /// Container.IsPrimary
        /// </summary>        
        private bool m_bIsPrimary;
        public bool IsPrimary
        {
            get { return m_bIsPrimary; }
            set { m_bIsPrimary = value; }
        }

        #endregion

        #region UI and Class relationship

        /// <summary>
        /// Add a child module to the child list.
        /// </summary>
        /// <param name="module">Child module</param>
        public void AddChildModule(IModule module)
        {
            // Adding the same module twice has no effect. Membership is checked with the module's
            // Equals.
            if (!m_childList.Contains(module))
                m_childList.Add(module);
        }

        /// <summary>
        /// Remove a child module from the child list.
        /// </summary>
        /// <param name="module">Child module</param>
        public void RemoveChildModule(IModule module)
        {
            if (m_childList.Contains(module))
                m_childList.Remove(module);
        }

        /// <summary>
        /// Get all child containers of current container.
        /// </summary>
        /// <returns>A list of child containers</returns>
        public IList<IModule> GetAllChildModules()
        {
            // Returns the live list, not a copy. A caller that changes it changes this module's
            // children, and one that enumerates it while Dispose runs will see the list change.
            return m_childList;
        }

        /// <summary>
        /// Clear all containers of child list. 
        /// </summary>
        /// <returns>void</returns>
        public void ClearAllChildModules()
        {
            // Only detaches the children and does not dispose them. Dispose will then no longer
            // reach them.
            m_childList.Clear();
        }

        #endregion

        #region Actions

        #region Non-generic Support Actions


        /// <summary>
        /// Container.AddSupportedAction
        /// </summary>
        public void AddSupportedAction(string key,
                                                ActionModuleHandler actionHandler)
        {
            m_actions.AddSupportedAction(key, actionHandler);
        }


        /// <summary>
        /// Container.RemoveSupportedActions
        /// </summary>
        public void RemoveSupportedActions(string key)
        {
            m_actions.RemoveSupportedActions(key);
        }


        /// <summary>
        /// Container.IsActionSupported
        /// </summary>
        public bool IsActionSupported(string key)
        {
            return m_actions.IsActionSupported(key);
        }


        /// <summary>
        /// Container.PerformAction
        /// </summary>
        public EventArgs PerformAction(string key,
                                            object sender,
                                            EventArgs e)
        {
            return m_actions.PerformModuleAction(key, sender, e);
        }

        #endregion 
       
        #endregion

        #region Events

        #region Non-generic Support Events


        /// <summary>
        /// Container.AddSupportedEvent
        /// </summary>
        public void AddSupportedEvent(string key,
                                                EventModuleHandler handler)
        {
            m_events.AddSupportedEvent(key, handler);
        }


        /// <summary>
        /// Container.RemoveSupportedEvent
        /// </summary>
        public void RemoveSupportedEvent(string key, EventModuleHandler handler)
        {
            m_events.RemoveSupportedEvent(key, handler);
        }


        /// <summary>
        /// Container.RemoveSupportedEvent
        /// </summary>
        public void RemoveSupportedEvent(string key)
        {
            m_events.RemoveSupportedEvent(key);
        }


        /// <summary>
        /// Container.IsEventSupported
        /// </summary>
        public bool IsEventSupported(string key)
        {
            return m_events.IsEventSupported(key);
        }


        /// <summary>
        /// Container.RaiseSupportedEvent
        /// </summary>
        public void RaiseSupportedEvent(string key,
                                                object sender,
                                                EventArgs e)
        {
            m_events.RaiseSupportedEvent(key, sender, e);
        }

        #endregion

        #endregion

        #region generic UI Action and Event Support

        /// <summary>
        /// Container.ShowUI
        /// </summary>
        public virtual DialogResult ShowUI(bool ifShowDlg, Control owner)
        {
            // The default for modules that have no UI. Subclasses override it to show a form,
            // either modal or not, as ifShowDlg selects.
            return DialogResult.None;
        }

        /// <summary>
        /// Container.HideUI
        /// </summary>
        public virtual void HideUI()
        {
        }

        /// <summary>
        /// Container.CloseUI
        /// </summary>
        public virtual void CloseUI()
        {
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// To avoid the call of Dispose() multipe times.
        /// </summary>
        public bool IsModuleDisposed
        {
            get { return m_bDisposed; }
            private set { m_bDisposed = value; }
        }
        private bool m_bDisposed;

        public bool IsModuleDisposing
        {
            get { return m_bDisposing; }
            private set { m_bDisposing = value; }
        }
        private bool m_bDisposing;

        /// <summary>
        /// Allow developer to dispose its own resources and remove Actions and Event handlers.
        /// </summary>
        protected virtual void DisposeModule()
        {
        }

        /// <summary>
        /// BaseClass.ParentModule
        /// </summary>
        public IModule ParentModule
        {
            get { return m_parentModule; }
            set { m_parentModule = value; }
        }
        private IModule m_parentModule;

        /// <summary>
        /// Container.Dispose
        /// </summary>
        public void Dispose()
        {
            // Marks the module as disposing before any teardown starts, so a child that reaches
            // back to this parent during its own Dispose sees the flag and does not start a second
            // disposal.
            IsModuleDisposing = true;

            // The outer try/finally sets the flags to "disposed, not disposing" even when teardown
            // fails, so a failed Dispose never leaves the module stuck as disposing.
            try
            {
                try
                {
                    //Remove actions and events
                    this.m_actions.ClearSupportedActions();
                    // Handlers are cleared before children are disposed, so a child that raises an
                    // event or performs an action on this module during its own teardown reaches
                    // no handler.
                    this.m_events.ClearSupportedEvents();

                    //Close all child containers and handlers
                    while (true)
                    {
                        if (m_childList.Count == 0)
                        {
                            break;
                        }

                        // Children are taken from the end of the list, so they are disposed in
                        // reverse order of addition.
                        IModule childModule = m_childList[m_childList.Count - 1];


                        // The child leaves the list before its Dispose runs. If that child removes
                        // itself from this parent, or adds a module back, the loop still sees a
                        // list it can handle and does not index past its end.
                        this.m_childList.RemoveAt(m_childList.Count - 1);
                        try
                        {
                            // Skips a child that is already disposing or disposed. This covers a
                            // module reachable from more than one parent and guards against cycles
                            // back to this module.
                            if (!childModule.IsModuleDisposing && !childModule.IsModuleDisposed)
                                childModule.Dispose();
                        }
                        catch (Exception exc)
                        {
                            // One failing child is logged and the loop goes on, so the remaining
                            // children are still disposed.
                            m_logger.Error(exc);
                        }
                    }
                    // The list is already empty when the loop exits, so this Clear only makes that
                    // state certain.
                    m_childList.Clear();

                    //Remove this from module info list in case of disposing this container actively.
                    this.ModuleInfo.RemoveModule(this);

                    //Call to allow developer to remove his own overload events and dispose resources.
                    DisposeModule();

                    //GC.Collect to collect all necessary objects.
                    GC.Collect();

                    // Runs after DisposeModule so that finalizers of objects released by this
                    // module and its children finish before Dispose returns. It blocks the calling
                    // thread for that time.
                    GC.WaitForPendingFinalizers();
                }
                catch (Exception exc)
                {
                    // If ModuleInfo is null, the RemoveModule call above throws, DisposeModule is
                    // never reached, and the failure ends up here. The null check keeps the log
                    // message itself from throwing.
                    m_logger.Error("Failed to dispose module: " + (this.ModuleInfo == null ? "<unknown>" : this.ModuleInfo.Name),
                                    exc);
                }
            }
            finally
            {
                // These flags are set whether or not teardown succeeded. IsModuleDisposed
                // therefore means "Dispose has run", not "Dispose succeeded".
                IsModuleDisposing = false;
                IsModuleDisposed = true;
            }
        }


        #endregion 


        #region Events and Actions Helper Functions

       
       

        /// <summary>
        /// Allow developer to register actions and events. This function is called after Initialize.
        /// </summary>
        public virtual void RegisterHandlers()
        {
        }

        #endregion

        #region Actions

        #region Generic Support Actions

        /// <summary>
        /// Builds the key from the full type name and the command's ToString(), for example
        /// "Ns.Orders.Save" for TItem Ns.Orders with an enum command Save. Two commands whose
        /// ToString() gives the same text on the same TItem share one key. A null command throws
        /// NullReferenceException.
        /// </summary>
        private string GetKey<TItem, TCommand>(TCommand commandValue)
        {
            return string.Format("{0}.{1}", typeof(TItem).FullName, commandValue.ToString());
        }
       

        /// <summary>
        /// Add an action to the current module
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TCommand"></typeparam>
        /// <param name="command"></param>
        /// <param name="actionHandler"></param>
        public void AddSupportedAction<TItem, TCommand>(TCommand command,
                                                        ActionModuleHandler actionHandler)
        {
            AddSupportedAction(GetKey<TItem, TCommand>(command),
                                 actionHandler);
        }


        /// <summary>
        /// Remove an action from the current module
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TCommand"></typeparam>
        /// <param name="command"></param>
        public void RemoveSupportedActions<TItem, TCommand>(TCommand command)
        {
            RemoveSupportedActions(GetKey<TItem, TCommand>(command));
        }


        /// <summary>
        /// Indicate whether a command is supported in the module
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TCommand"></typeparam>
        /// <param name="command"></param>
        /// <returns></returns>
        public bool IsActionSupported<TItem, TCommand>(TCommand command)
        {
            return IsActionSupported(GetKey<TItem, TCommand>(command));
        }


        /// <summary>
        /// Perform a supported action in the module
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TCommand"></typeparam>
        /// <param name="command"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public EventArgs PerformAction<TItem, TCommand>(TCommand command,
                                                        object sender,
                                                        EventArgs e)
        {
            return PerformAction(GetKey<TItem, TCommand>(command),
                                    sender,
                                    e);
        }

        #endregion
        #endregion

        #region Event Support

        #region Generic Support Events

        /// <summary>
        /// Add an event to the current module
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TCommand"></typeparam>
        /// <param name="command"></param>
        /// <param name="handler"></param>
        public void AddSupportedEvent<TItem, TCommand>(TCommand command,
                                                        EventModuleHandler handler)
        {
            AddSupportedEvent(GetKey<TItem, TCommand>(command),
                                handler);
        }


        /// <summary>
        /// Remove an event from the current module
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TCommand"></typeparam>
        /// <param name="command"></param>
        /// <param name="handler"></param>
        public void RemoveSupportedEvent<TItem, TCommand>(TCommand command,
                                                            EventModuleHandler handler)
        {
            RemoveSupportedEvent(GetKey<TItem, TCommand>(command),
                                    handler);
        }


        /// <summary>
        /// Remove an event from the current module
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TCommand"></typeparam>
        /// <param name="command"></param>
        public void RemoveSupportedEvent<TItem, TCommand>(TCommand command)
        {
            RemoveSupportedEvent(GetKey<TItem, TCommand>(command));
        }


        /// <summary>
        /// Indicate whether a command is supported in the module
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TCommand"></typeparam>
        /// <param name="command"></param>
        /// <returns></returns>
        public bool IsEventSupported<TItem, TCommand>(TCommand command)
        {
            return IsEventSupported(GetKey<TItem, TCommand>(command));
        }


        /// <summary>
        /// Raise a supported event in the module
        /// </summary>
        /// <typeparam name="TItem"></typeparam>
        /// <typeparam name="TCommand"></typeparam>
        /// <param name="command"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void RaiseSupportedEvent<TItem, TCommand>(TCommand command,
                                                            object sender,
                                                            EventArgs e)
        {
            RaiseSupportedEvent(GetKey<TItem, TCommand>(command),
                                    sender,
                                    e);
        }

        #endregion
        #endregion
    }



}
