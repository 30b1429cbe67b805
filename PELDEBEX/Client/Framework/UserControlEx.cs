/*
 * A DevExpress user control that records the thread and synchronization context it was created on.
 * Actions uses them to run handlers owned by this control on that thread.
 */
using System.Threading;
using DevExpress.XtraEditors;


namespace PELDEBEX.Client.Framework
{
    public class UserControlEx : XtraUserControl, ISyncContext {
        private System.ComponentModel.IContainer components = null;

        public UserControlEx()
        {
            InitializeComponent();
            ThreadId = Thread.CurrentThread.ManagedThreadId;
            SyncContext = SynchronizationContext.Current;
        }
        public int ThreadId {
            get;
            private set;
        }
        public SynchronizationContext SyncContext {
            get;
            private set;
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal, not on the finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

    }
}
