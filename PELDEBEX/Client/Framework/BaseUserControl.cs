/*
 * Gives a DevExpress user control the same module behaviour as BaseForm: action and event tables,
 * child modules, and the creating thread and synchronization context that Actions marshals onto.
 * Showing embeds the control in an owner and fills it instead of opening a window. Hiding or
 * closing only detaches it from its parent. The first paint raises FullyPainted once, with no
 * resizing. Disposal clears handlers, disposes children newest first, leaves the ModuleInfo and
 * then disposes the control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Threading;

namespace PELDEBEX.Client.Framework
{
    public class BaseUserControl : XtraUserControl, IModule, ISyncContext
    {
        #region Fields

        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Actions m_actions;
        private readonly IList<IModule> m_childList;
        private readonly Events m_events;
        /// <summary>
        /// First-paint flag, so FullyPainted fires once per control.
        /// </summary>
        private bool m_isFullyPainted = false;
        #endregion
        
        #region Constructs
        public BaseUserControl()
        {
            IsModuleDisposing = false;
            IsModuleDisposed = false;

            m_actions = new Actions();
            m_events = new Events();
            m_childList = new List<IModule>();
            // Recorded at construction, so the control must be built on the UI thread for
            // cross-thread actions to reach it there.
            ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            SyncContext = System.Threading.SynchronizationContext.Current;
        }
        #endregion
        
        #region Events

        public event EventHandler FullyPainted;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 15) //WM_PAINT = 15;
            {
                if (!m_isFullyPainted)
                {
                    // Set before the event, so a repaint caused by a handler does not raise it
                    // twice.
                    m_isFullyPainted = true;

                    if (FullyPainted != null)
                        FullyPainted(this, null);
                }
            }
        }
        #endregion

        public string InstanceId { get; set; }
        public ModuleInfo ModuleInfo { get; set; }
        public bool IsPrimary { get; set; }
        public void AddChildModule(IModule module)
        {
            if (!m_childList.Contains(module))
                m_childList.Add(module);
        }
        public void RemoveChildModule(IModule module)
        {
            if (m_childList.Contains(module))
                m_childList.Remove(module);
        }
        public IList<IModule> GetAllChildModules()
        {
            // The live list rather than a copy; the caller's changes affect this module.
            return m_childList;
        }
        public void ClearAllChildModules()
        {
            m_childList.Clear();
        }
        public void AddSupportedAction(string key, ActionModuleHandler actionHandler)
        {
            m_actions.AddSupportedAction(key, actionHandler);
        }
        public void RemoveSupportedActions(string key)
        {
            m_actions.RemoveSupportedActions(key);
        }
        public bool IsActionSupported(string key)
        {
            return m_actions.IsActionSupported(key);
        }
        public EventArgs PerformAction(string key, object sender, EventArgs e)
        {
            return m_actions.PerformModuleAction(key, sender, e);
        }
        public void AddSupportedEvent(string key, EventModuleHandler handler)
        {
            m_events.AddSupportedEvent(key, handler);
        }
        public void RemoveSupportedEvent(string key, EventModuleHandler handler)
        {
            m_events.RemoveSupportedEvent(key, handler);
        }
        public void RemoveSupportedEvent(string key)
        {
            m_events.RemoveSupportedEvent(key);
        }
        public bool IsEventSupported(string key)
        {
            return m_events.IsEventSupported(key);
        }
        public void RaiseSupportedEvent(string key, object sender, EventArgs e)
        {
            m_events.RaiseSupportedEvent(key,sender,e);
        }
        public DialogResult ShowUI(bool ifShowDlg, Control owner)
        {
            // Detaching first lets the same control move from one owner to another.
            HideUI();
            Dock = DockStyle.Fill;
            // The owner is required here: a null owner throws. ifShowDlg is not used, so the call
            // never blocks.
            owner.Controls.Add(this);
            BringToFront();
            return DialogResult.None;
        }
        public void HideUI()
        {
            // Removal from the parent is all the hiding there is; the control keeps its state and
            // can be shown again.
            if (Parent != null && Parent.Controls.Contains(this))
                 Parent.Controls.Remove(this);
        }
        public void CloseUI()
        {
            // Closing only detaches the control and does not dispose it; disposal must be
            // requested separately.
            HideUI();
        }
        /// <summary>
        /// Empty hook for subclasses; nothing in this class calls it.
        /// </summary>
        public virtual void Initialize()
        {
            
        }
        /// <summary>
        /// Run by Dispose after children are disposed and the module has left its ModuleInfo,
        /// before the control itself is disposed.
        /// </summary>
        protected virtual void DisposeModule()
        {
            
        }
        public IModule ParentModule
        {
            get;
            set;
        }
        public virtual void RegisterHandlers()
        {
            
        }
        public bool IsModuleDisposed
        {
            get;
            private set;
        }
        public bool IsModuleDisposing
        {
            get;
            private set;
        }
        public int ThreadId {
            get;
            private set;
        }
        public SynchronizationContext SyncContext {
            get;
            private set;
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Other modules disposing their children check this flag and skip this control while
            // its teardown runs.
            IsModuleDisposing = true;
            try
            {
                m_actions.ClearSupportedActions();
                m_events.ClearSupportedEvents();
                IModule subModule;
                while (m_childList.Count > 0)
                {
                    subModule = m_childList[m_childList.Count - 1];
                    // Removed before disposal, so each pass shortens the list and a child that
                    // throws cannot stall the loop.
                    m_childList.RemoveAt(m_childList.Count - 1);
                    try
                    {
                        // A child already being disposed, or already done, is not disposed again.
                        if (!subModule.IsModuleDisposing && !subModule.IsModuleDisposed)
                            subModule.Dispose();
                    }
                    catch (Exception ex)
                    {
                        m_logger.Error(ex);
                    }
                }

                m_childList.Clear();

                // Unlike BaseForm, a missing ModuleInfo is logged as an error, but disposal still
                // continues.
                if (ModuleInfo == null)
                    m_logger.ErrorFormat("ModuleInfo of module '{0}' is null!", this.GetType().Name);
                else
                    ModuleInfo.RemoveModule(this);
                DisposeModule();

                base.Dispose(disposing);
                // A full collection plus a wait for finalizers runs on every control disposal and
                // blocks this thread until the finalizers finish.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                m_logger.Error(string.Format("Failed to dispose module '{0}'!", this.GetType()), ex);
            }
            finally
            {
                // Marked disposed even when a step failed and was only logged.
                IsModuleDisposing = false;
                IsModuleDisposed = true;
            }
        }

        #endregion

        #region Generic based in type and command
        private string GetKey<TItem, TCommand>(TCommand commandValue)
        {
            // Produces the same text as the interpolated keys in BaseForm and Actions, so keys
            // agree across all three.
            return string.Format("{0}.{1}", typeof(TItem).FullName, commandValue.ToString());
        }

        public void AddSupportedAction<TItem, TCommand>(TCommand command, ActionModuleHandler actionHandler)
        {
            AddSupportedAction(GetKey<TItem, TCommand>(command), actionHandler);
        }

        public void RemoveSupportedActions<TItem, TCommand>(TCommand command)
        {
            RemoveSupportedActions(GetKey<TItem, TCommand>(command));
        }

        public bool IsActionSupported<TItem, TCommand>(TCommand command)
        {
            return IsActionSupported(GetKey<TItem, TCommand>(command));
        }

        public EventArgs PerformAction<TItem, TCommand>(TCommand command, object sender, EventArgs e)
        {
            return PerformAction(GetKey<TItem, TCommand>(command), sender, e);
        }

        public void AddSupportedEvent<TItem, TCommand>(TCommand command, EventModuleHandler handler)
        {
            AddSupportedEvent(GetKey<TItem, TCommand>(command), handler);
        }

        public void RemoveSupportedEvent<TItem, TCommand>(TCommand command, EventModuleHandler handler)
        {
            RemoveSupportedEvent(GetKey<TItem, TCommand>(command), handler);
        }

        public void RemoveSupportedEvent<TItem, TCommand>(TCommand command)
        {
            RemoveSupportedEvent(GetKey<TItem, TCommand>(command));
        }

        public bool IsEventSupported<TItem, TCommand>(TCommand command)
        {
            return IsEventSupported(GetKey<TItem, TCommand>(command));
        }

        public void RaiseSupportedEvent<TItem, TCommand>(TCommand command, object sender, EventArgs e)
        {
            RaiseSupportedEvent(GetKey<TItem, TCommand>(command), sender, e);
        }

        #endregion
    }
}
