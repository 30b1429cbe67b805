/*
 * Makes a DevExpress form act as a module, with its own Actions and Events tables, a list of child
 * modules, and the thread and synchronization context it was created on. That thread and context
 * let cross-thread actions run on the form's thread. The IModule members mostly forward to those
 * tables, and the generic overloads turn a type and a command into the same string keys. On the
 * first paint the form raises FullyPainted and shrinks to fit the screen's working area. Disposal
 * drops handlers and children, detaches the form from its ModuleInfo and then disposes the form
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Library.WindowsAPI;

namespace PELDEBEX.Client.Framework
{
    public class BaseForm : XtraForm, IModule, ISyncContext
    {
        #region Fields
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly Actions m_actions;
        /// <summary>
        /// Children registered with this module; they are disposed along with it, newest first.
        /// </summary>
        private readonly IList<IModule> m_childList;
        private readonly Events m_events;
        /// <summary>
        /// Set on the first paint, so FullyPainted and the resize happen only once per form.
        /// </summary>
        private bool m_isFullyPainted = false;
        #endregion
        
        #region Constructs
        public BaseForm()
        {
            IsModuleDisposing = false;
            IsModuleDisposed = false;
            m_actions = new Actions();
            m_events = new Events();
            m_childList = new List<IModule>();
            // Captured in the constructor, so the form must be created on the UI thread for
            // Actions to marshal calls back to that thread.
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
                    // The flag is set before the event is raised, so a handler that causes another
                    // paint does not raise it again.
                    m_isFullyPainted = true;
                    if (FullyPainted != null)
                        FullyPainted(this, null);
                    // Runs after the event handlers, so any size they set is the size that gets
                    // scaled.
                    AdjustDimensions(); 
                }
            }
        }

        protected void AdjustDimensions()
        {
            Rectangle rect = Screen.GetWorkingArea(this);//获取工作区大小
            double width = Size.Width;
            double height = Size.Height;
            // Each value is the ratio of working area to form size; a value below 1 means the form
            // is too large on that axis.
            double widthPercent = rect.Width / width;
            double heightPercent = rect.Height / height;
            double minPercent = (widthPercent < heightPercent) ? widthPercent : heightPercent;//调整到不超出屏幕范围的比例
            // A form that fits on both axes keeps its size and position; at exactly 1 it is
            // recentred without changing size.
            if (minPercent > 1) return;

            // Both sides use the smaller ratio, keeping the aspect ratio. Example: a 2000x1000
            // form on a 1600x1200 work area gives 0.8 and 1.2, so it becomes 1600x800, flush left
            // and 200 pixels down from the top.
            Width = (int)(minPercent * Width);
            Height=(int)(minPercent*Height);
            Location = new System.Drawing.Point(rect.Left + (rect.Width - Width) / 2, rect.Top + (rect.Height - Height) / 2);     
        }

        #endregion

        #region IModule Members

        public string InstanceId { get; set; }
        public ModuleInfo ModuleInfo { get; set; }
       
        public bool IsPrimary { get; set; }

        public void AddChildModule(IModule module)
        {
            // Contains uses equality, so the same module is never listed twice.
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
            // Returns the live list, not a copy, so changes made by the caller alter this module's
            // children.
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
            m_events.RaiseSupportedEvent(key, sender, e);
        }

        public DialogResult ShowUI(bool ifShowDlg, Control owner)
        {
            //恢复非最小化
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;

            // A modal show disposes the form once the dialog closes. The module then cannot be
            // shown again and has already left its ModuleInfo.
            if (ifShowDlg)
            {
                try
                {
                    return (owner == null) ? ShowDialog() : ShowDialog(owner);
                }
                finally
                {
                    Dispose();
                }
            }
            else
            {
                if (owner == null)
                    this.Show();
                else
                    this.Show(owner);
                
                //激活具有友好意义的显示                
                if (!IsDisposed)
                    WindowsAPI.BringWindowToTop(Handle);
                
                // A modeless show returns without waiting, so there is no dialog result to give.
                return DialogResult.None;
            }
        }
        public void HideUI()
        {
            Hide();
        }
        public void CloseUI()
        {
            try
            {
                // Closing a modeless form disposes it, which runs the Dispose override below; any
                // exception is logged, not thrown.
                Close();
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to close form!", ex);
            }
        }
        /// <summary>
        /// Empty hook for subclasses; nothing in this class calls it.
        /// </summary>
        public virtual void Initialize()
        {
            
        }
        /// <summary>
        /// Called from Dispose after children are gone and the module has left its ModuleInfo,
        /// before base disposal.
        /// </summary>
        protected virtual void DisposeModule()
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
        public IModule ParentModule
        {
            get;
            set;
        }
        public virtual void RegisterHandlers()
        {
            
        }
        public int ThreadId {
            get;
            private set;
        }
        public System.Threading.SynchronizationContext SyncContext {
            get;
            private set;
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Any module disposing its children sees this flag and skips this form while teardown
            // runs.
            IsModuleDisposing = true;
            try
            {
                // Handlers are dropped first, so no action or event is dispatched to the form
                // during teardown.
                m_actions.ClearSupportedActions();
                m_events.ClearSupportedEvents();
                IModule subModule;
                while (m_childList.Count > 0)
                {
                    subModule = m_childList[m_childList.Count - 1];
                    // Removing the child before disposing it shortens the list on every pass, even
                    // when disposal throws, so the loop always ends.
                    m_childList.RemoveAt(m_childList.Count - 1);
                    try
                    {
                        // A child that is already being disposed, or is done, is not disposed
                        // twice.
                        if (!subModule.IsModuleDisposing && !subModule.IsModuleDisposed)
                            subModule.Dispose();
                    }
                    catch (Exception ex)
                    {
                        m_logger.Error(ex);
                    }
                }
                m_childList.Clear();

                // As in BaseUserControl, ModuleInfo is checked for null here, so a form without
                // one still reaches DisposeModule and base disposal.
                if (ModuleInfo != null)
                    ModuleInfo.RemoveModule(this);
                DisposeModule();

                base.Dispose(disposing);
                // Forces a full collection and waits for finalizers on every module disposal,
                // blocking this thread until they finish.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to dispose module: " + (ModuleInfo == null ? "<unknown>" : ModuleInfo.Name), ex);
            }
            finally 
            {
                // The module counts as disposed even if a step above failed and was only logged.
                IsModuleDisposing = false;
                IsModuleDisposed = true;
            }
        }

        #endregion


        #region Generic based in type and command
        private string GetKey<TItem, TCommand>(TCommand commandValue)
        {
            // Same key format as Actions.GetKey, so keys registered here match the static generic
            // PerformAction calls.
            return $"{typeof(TItem).FullName}.{commandValue.ToString()}";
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
