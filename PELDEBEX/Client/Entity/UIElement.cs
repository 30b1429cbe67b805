/*
 * A generic base user control for editors that show a value of type T. It provides an overridable
 * Data property, a Modified event raised on edit-value changes, and an IsEnabled setter that
 * cascades through the control tree. When the control loads and whenever child controls are added
 * or removed, controls are passed to the attach and detach helpers, which connect edits to the
 * Modified event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using PELDEBEX.Client.Entity.Properties;

namespace PELDEBEX.Client.Entity
{
    public interface IUIElement
    {
        bool IsEnabled { set; }

        void SetEnabled(bool isEnabled);
    }

    [Description("UIElement")]
    public partial class UIElement<T>: DevExpress.XtraEditors.XtraUserControl, IUIElement
    {
        /// <summary>
        /// 委托
        /// </summary>
        private EventHandler _Modified;
        /// <summary>
        /// Explicit accessors combine into the private _Modified delegate, which
        /// ctrl_EditValueChanged invokes.
        /// </summary>
        public event EventHandler Modified
        {
            add { _Modified = (EventHandler)Delegate.Combine(_Modified, value); }
            remove { _Modified = (EventHandler)Delegate.Remove(_Modified, value); }
        }
        /// <summary>
        /// Plain backing store. Subclasses such as CtrlPhone override Data to read from and write
        /// to their editors instead.
        /// </summary>
        private T _Data;
        [Browsable(false)]
        public virtual T Data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
            }
        }

        /// <summary>
        /// 设置自己和子控件的可用性
        /// </summary>
        [Browsable(false)]
        public bool IsEnabled
        {
            set
            {
                SetEnabled(value);//设置自己的可用性
                //设置子控件可用性
                Stack stack = new Stack();
                foreach (Control ctrl in Controls)
                {
                    stack.Push(ctrl);
                }
                // Depth-first walk of the child tree. A nested IUIElement receives IsEnabled and
                // handles its own subtree, so this loop does not descend into it. Other controls
                // have their children pushed.
                while (stack.Count != 0)
                {
                    Control cur_ctrl = (Control)stack.Pop();
                    if (cur_ctrl is IUIElement)
                    {
                        ((IUIElement)cur_ctrl).IsEnabled = value;
                    }
                    else
                    {
                        foreach (Control ctrl in cur_ctrl.Controls)
                        {
                            stack.Push(ctrl);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hook for subclasses; the base does nothing.
        /// </summary>
        public virtual void SetEnabled(bool isEnabled)
        {
        }

        public UIElement()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs on load, so handlers are attached only once the child controls exist.
            AttachHandlers(this);
        }

        private void ctrl_ControlAdded(object sender, ControlEventArgs e)
        {
            AttachHandlers(e.Control);
        }

        private void ctrl_ControlRemoved(object sender, ControlEventArgs e)
        {
            DetachHandlers(e.Control);
        }

        private void ctrl_EditValueChanged(object sender, EventArgs e)
        {
            // Raised with this control as sender, not the edited child, and with null args.
            if (_Modified != null)
                _Modified(this, null);
        }
    }

}
