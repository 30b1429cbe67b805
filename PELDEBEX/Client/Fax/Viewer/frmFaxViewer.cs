/*
 * Hosts one fax viewer control, which it gets from the module registry, and routes framework
 * actions to it. The constructor must create the control before it registers handlers, because
 * registration subscribes to the control's modified event. Load and reset forward their action
 * keys to the control and then copy its FaxSubject into the window title. Unload forwards its
 * action without touching the title. Modified events from the control are raised again from this
 * form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PELDEBEX.Library.ImageViewer;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using System.Drawing.Printing;

namespace PELDEBEX.Client.Fax.Viewer
{	
	/// <summary>
	/// Form hosting the fax viewer control.
	/// </summary>
	[Module("Fax.Viewer.Modules.frmFaxViewer", AllowMultipleInstances = true)]
	public class frmFaxViewer : PELDEBEX.Client.Framework.BaseForm
	{
        private ctrlFaxViewer m_ctrlFaxViewer;
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmFaxViewer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			initControls();
			initEvents();
			RegisterHandlers();
		}

        private void initControls()
        {
            IModule module;

            module = ModuleInfoCollection.InstanceOf()["Fax.Viewer.Modules.ctrlFaxViewer"].CreateModule(this);

            module.ShowUI(false, this);

            // Throws InvalidCastException if the registered module is not a ctrlFaxViewer.
            m_ctrlFaxViewer = (ctrlFaxViewer)module;
            
            m_ctrlFaxViewer.setVisible(true, true);
        }

        private void initEvents()
        {
        }

        public override void RegisterHandlers()
        {
            AddSupportedAction("Fax.Viewer.SupportedKeys.LoadFaxFrm", onLoad);
            AddSupportedAction("Fax.Viewer.SupportedKeys.ResetFaxFrm", onReset);
            AddSupportedAction("Fax.Viewer.SupportedKeys.UnloadFaxFrm", onUnload);

            m_ctrlFaxViewer.AddSupportedEvent("Fax.Viewer.EventKeys.TiffViewerModified", onModified);
        }

        private EventArgs onLoad(string key, object sender, EventArgs e)
        {
            // The incoming event args pass through unchanged, with the form as sender. The title
            // is read after the action returns, so it reflects the state after the load.
            m_ctrlFaxViewer.PerformAction("Fax.Viewer.SupportedKeys.LoadFaxCtrl", this, e);
            this.Text = m_ctrlFaxViewer.FaxSubject;
            // Each handler returns null, so callers of these actions get no result args.
            return null;
        }

        private EventArgs onReset(string key, object sender, EventArgs e)
        {
            // Reset sends null args, unlike load.
            m_ctrlFaxViewer.PerformAction("Fax.Viewer.SupportedKeys.ResetFaxCtrl", this, null);
            this.Text = m_ctrlFaxViewer.FaxSubject;
            return null;
        }

        private EventArgs onUnload(string key, object sender, EventArgs e)
        {
            m_ctrlFaxViewer.PerformAction("Fax.Viewer.SupportedKeys.UnloadFaxCtrl", this, null);
            return null;
        }

        private EventArgs onModified(string key, object sender, EventArgs e)
        {
            // The control's own event key and args are reused, with only the sender changed to the
            // form. Listeners on the form can then treat the event as if the form raised it.
            RaiseSupportedEvent(key, this, e);
            return null;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();

			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmFaxViewer));
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(592, 600);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(600, 300);
            this.Name = "frmFaxViewer";
            this.Text = "frmFaxViewer";
        }
        #endregion
    }
}
