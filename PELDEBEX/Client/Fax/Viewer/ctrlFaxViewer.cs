/*
 * Hosts a fax preview: a header panel with sender, recipient, date and page count above an image
 * viewer, with a status view laid over it when the fax file cannot be read. The framework drives
 * the control through the action keys registered in RegisterHandlers. onLoad fills the header and
 * loads the file through loadFax, then records the fax, its cleanup flag and a UTC timestamp.
 * m_lastFax is the shared state: loadFax reads it to decide whether to unload the previous image,
 * and unloadFax uses it to unload the viewer and, when cleanup was requested, to delete the fax
 * file. Image edits in the viewer are raised again as a framework event, and label text follows
 * language changes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

using log4net;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Viewer.EventArgs;
using PELDEBEX.Library.ImageViewer;
using PELDEBEX.Client.Framework.Fax;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.FormLibrary;

namespace PELDEBEX.Client.Fax.Viewer
{
	/// <summary>
	/// Summary description for ctrlFaxViewer.
	/// </summary>
	[Module("Fax.Viewer.Modules.ctrlFaxViewer", AllowMultipleInstances = true)]
	public sealed class ctrlFaxViewer : BaseUserControl
	{
		private DevExpress.XtraEditors.PanelControl m_pnlFields;
		private DevExpress.XtraEditors.PanelControl m_pnlImageViewer;
		private DevExpress.XtraEditors.PanelControl m_pnlStatus;

		private DevExpress.XtraEditors.LabelControl m_lblFrom;
		private DevExpress.XtraEditors.LabelControl m_lblTo;
		private DevExpress.XtraEditors.TextEdit		m_txtSender;
		private DevExpress.XtraEditors.TextEdit		m_txtRecipient;
		private DevExpress.XtraEditors.LabelControl m_lblTotalPages;
		private DevExpress.XtraEditors.TextEdit		m_txtTotalPages;
		private DevExpress.XtraEditors.TextEdit		m_txtDate;
		private DevExpress.XtraEditors.LabelControl m_lblDate;

		/// <summary>
		/// Created in initControls, not in InitializeComponent, so the designer code does not
		/// create or place it.
		/// </summary>
		private ctrlImageViewer				m_ctrlImageViewer;
		/// <summary>
		/// The fax currently shown. It is null before the first load and after unloadFax or
		/// onUnload, and both loadFax and unloadFax branch on it.
		/// </summary>
		private NewFaxEventArgs				m_lastFax;
		/// <summary>
		/// Copied from the load arguments. When true, unloadFax deletes the binary file of the fax
		/// it releases.
		/// </summary>
		private bool						m_ifCleanAfterDispose;
		/// <summary>
		/// Set by loadFax and read by FaxSubject. unloadFax does not clear it, so the last subject
		/// remains after an unload.
		/// </summary>
		private String						m_subject;
		private ctrlFaxStatusViewer			m_ctrlFaxStatusViewer;
        private DateTime               m_lastTimestamp;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ctrlFaxViewer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// initControls must run before initEvents, because it creates m_ctrlImageViewer, whose
			// ImageModified event initEvents subscribes to. In the other order that subscription
			// would dereference null.
			initControls();
			initEvents();
            RegisterHandlers();
		}

		private void initControls()
		{
			// These clear the designer sample values so nothing shows before the first load.
			m_txtSender.Text		= "";
			m_txtRecipient.Text		= "";
			m_txtDate.Text			= "";
			m_txtTotalPages.Text	= "";

			// image viewer
			m_ctrlImageViewer = new ctrlImageViewer();
			m_ctrlFaxStatusViewer = new ctrlFaxStatusViewer();

			m_ctrlImageViewer.CreateControl();
			m_pnlImageViewer.Controls.Add(m_ctrlImageViewer);
			m_ctrlImageViewer.Dock = System.Windows.Forms.DockStyle.Fill;

			m_ctrlFaxStatusViewer.CreateControl();
			m_pnlStatus.Controls.Add(m_ctrlFaxStatusViewer);
			m_ctrlFaxStatusViewer.Dock = System.Windows.Forms.DockStyle.Fill;

			m_pnlImageViewer.Visible = true;
			// The status panel starts hidden and is shown only when a loaded fax has no readable
			// file.
			m_pnlStatus.Visible = false;
			// Called once the labels exist, so the current language applies at construction as
			// well as on later change events.
			changeUILanguage();
		}

		private void initEvents()
		{
			m_ctrlImageViewer.ImageModified += new PELDEBEX.Library.ImageViewer.ctrlImageViewer.ImageModifiedDelegate(m_ctrlImageViewer_ImageModified);
			LanguageService.OnLanguageChanged += new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
		}

		#region PELDEBEX.Client.Framework.BaseUserControl
		public override void RegisterHandlers()
		{
			base.RegisterHandlers();
			// Each key maps to a handler that returns EventArgs. All of them return null except
			// the GetLastTimestamp handler.
			base.AddSupportedAction("Fax.Viewer.SupportedKeys.LoadFaxCtrl",new PELDEBEX.Client.Framework.ActionModuleHandler(onLoad));
			base.AddSupportedAction("Fax.Viewer.SupportedKeys.Loading",new PELDEBEX.Client.Framework.ActionModuleHandler(onLoading));
			base.AddSupportedAction("Fax.Viewer.SupportedKeys.ResetFaxCtrl",new PELDEBEX.Client.Framework.ActionModuleHandler(onReset));
			base.AddSupportedAction("Fax.Viewer.SupportedKeys.UnloadFaxCtrl",new PELDEBEX.Client.Framework.ActionModuleHandler(onUnload));
			base.AddSupportedAction("Fax.Viewer.SupportedKeys.SetVisibleFaxCtrl",new PELDEBEX.Client.Framework.ActionModuleHandler(onSetVisibleFaxCtrl));
            base.AddSupportedAction("Fax.Viewer.SupportedKeys.GetLastTimestamp", new ActionModuleHandler(onGetLastTimestamp));
        }

        private EventArgs onGetLastTimestamp(string key, object sender, EventArgs e)
        {
            // Reports the time of the last successful onLoad; onLoading, onReset and onUnload do
            // not change it.
            return new GetLastTimestampEventArgs(m_lastTimestamp);
        }

		/// <summary>
		/// Sets the image panel visible and hides the status panel before loading, so a previous
		/// missing-file status does not linger over a new fax.
		/// </summary>
		private EventArgs onLoad(string key, object sender, EventArgs e)
		{
			// The cast sits before the try, so arguments of another type throw out of this handler
			// instead of reaching the message box.
			LoadFaxEventArgs largs = (LoadFaxEventArgs)e;
			try
			{
				m_pnlImageViewer.Visible = true;
				m_pnlStatus.Visible = false;
				// the viewer of the fax being previewed shows in front of the panel's other viewers
				BringToFront();
				// loadFax must run before m_lastFax is replaced, because it reads m_lastFax to
				// decide whether the previous image must be unloaded. If it throws, the flag,
				// m_lastFax and the timestamp all keep their previous values.
				loadFax(largs.Fax);
				m_ifCleanAfterDispose = largs.IfCleanAfterDispose;
				m_lastFax = largs.Fax;
                // This is stored in UTC. Before any successful load it stays DateTime.MinValue.
                m_lastTimestamp = DateTime.UtcNow;
			}
			catch(Exception ex)
			{
				m_logger.Error("Failed to load fax preview!", ex);
				// A load failure is logged and shown to the user rather than passed back. The
				// handler returns null in both cases.
				PELDEBEXMessageBox.Show(LanguageService.GetString("Message.Fax.32"), LanguageService.GetString("Message.Fax.33"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			return null;
		}

		private EventArgs onLoading(string key, object sender, EventArgs e)
		{
			// As in onLoad, a wrong argument type throws here, outside the try.
			LoadingFaxlEventArgs largs = (LoadingFaxlEventArgs)e;
			try
			{
				BringToFront();
				// Both sizes are cast to int before being passed, with the total first and the
				// current amount second.
				m_ctrlImageViewer.loading((int)largs.TotalSize, (int)largs.CurrentSize);
			}
			catch(Exception ex)
			{
				m_logger.Error("Failed to load fax progress!", ex);
				string strErr = LanguageService.GetString("Common.Dialog.12");
				PELDEBEXMessageBox.Show(ex.Message, strErr);
			}
			return null;
		}

		private EventArgs onReset(string key, object sender, EventArgs e)
		{
			// This clears the header fields, but the viewer is unloaded and the file deleted only
			// while m_lastFax is set.
			unloadFax();
			return null;
		}

		private EventArgs onUnload(string key, object sender, EventArgs e)
		{
			// The field and file cleanup runs only when a fax is held, but the viewer is unloaded
			// on every call.
			if(m_lastFax!=null)unloadFax();
			m_lastFax=null;
			m_ctrlImageViewer.unload();
			return null;
		}

		private EventArgs onSetVisibleFaxCtrl(string key, object sender, EventArgs e)
		{
			SetVisibleArgs sargs = (SetVisibleArgs)e;
			setVisible(sargs.IfHeaderVisible, sargs.IfFooterVisible);
			return null;
		}

		#endregion

		#region function of control
		/// <summary>
		/// The header is hidden or shown as one panel, while the footer belongs to the image viewer
		/// and is toggled there.
		/// </summary>
		internal void setVisible(bool ifHeaderVisible, bool ifFooterVisible)
		{
			m_pnlFields.Visible=ifHeaderVisible;
			m_ctrlImageViewer.setFooterVisible(ifFooterVisible);
		}

		private void loadFax(NewFaxEventArgs args)
		{
			// header filed
			m_txtSender.Text		= String.IsNullOrEmpty(args.Fax.From) ? "<unknown sender>" : args.Fax.From;
			m_txtRecipient.Text		= String.IsNullOrEmpty(args.Fax.To) ? "<unknown recipient>" : args.Fax.To;

			m_subject				= String.IsNullOrEmpty(args.Fax.Subject) ? "<unknown subject>" : args.Fax.Subject;

			// FaxDate is converted to local time for display only, so the header shows the
			// receiving machine's clock.
			DateTime faxDate = args.Fax.FaxDate.ToLocalTime();
			m_txtDate.Text          = string.Format("{0} {1}", faxDate.ToShortDateString() , faxDate.ToShortTimeString());
			// Counts of zero or less show "<unknown pages>": 3 shows "3", while 0 and -1 both show
			// the placeholder.
			m_txtTotalPages.Text	= args.Fax.Pages <= 0 ? "<unknown pages>" : args.Fax.Pages.ToString();
			// body field
			bool ifLoaded = Disk.IsValidFile(args.BinaryFilePath);
			if(ifLoaded)m_ctrlImageViewer.load(args.BinaryFilePath);
			else
			{
				// ifLoaded is reused here to mean that a previous fax is held. Its image is
				// unloaded so it does not remain visible behind the new fax's status.
				ifLoaded=m_lastFax!=null;
				if(ifLoaded)m_ctrlImageViewer.unload();
				viewFaxStatus(args);
			}
		}

		private void unloadFax()
		{
			// header field
			m_txtSender.Text		= "";
			m_txtRecipient.Text		= "";
			m_txtDate.Text			= "";
			m_txtTotalPages.Text	= "";
			// Hidden here so a missing-file status does not outlast the fax that caused it.
			m_pnlStatus.Visible		= false;
			// body field
			if(m_lastFax!=null)
			{
				m_ctrlImageViewer.unload();
				if(m_ifCleanAfterDispose)
				{
					if(m_lastFax!=null && File.Exists(m_lastFax.BinaryFilePath))
					{
						// A failed delete is logged and swallowed, so the unload still completes
						// and m_lastFax is cleared.
						try{File.Delete(m_lastFax.BinaryFilePath);}
						catch(Exception e){m_logger.Error(e);}
					}
				}
				m_lastFax=null;
			}
		}

		private void viewFaxStatus(NewFaxEventArgs args)
		{
			// In the designer layout the status panel is a child of the image panel, so showing it
			// overlays the viewer without hiding the panel.
			m_pnlStatus.Visible=true;
			m_ctrlFaxStatusViewer.load(args);
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{

			if( disposing )
			{
				// A fax still held at disposal is unloaded, which also deletes its file when
				// cleanup was requested.
				if(m_lastFax!=null)unloadFax();
                // LanguageService raises its event statically. Without this unsubscribe, the
                // disposed control would still be referenced and relabelled.
                PELDEBEX.Client.Language.LanguageService.OnLanguageChanged -= new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
				if(components != null)components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_pnlFields = new DevExpress.XtraEditors.PanelControl();
            this.m_txtDate = new DevExpress.XtraEditors.TextEdit();
            this.m_lblDate = new DevExpress.XtraEditors.LabelControl();
            this.m_txtTotalPages = new DevExpress.XtraEditors.TextEdit();
            this.m_lblTotalPages = new DevExpress.XtraEditors.LabelControl();
            this.m_txtRecipient = new DevExpress.XtraEditors.TextEdit();
            this.m_txtSender = new DevExpress.XtraEditors.TextEdit();
            this.m_lblTo = new DevExpress.XtraEditors.LabelControl();
            this.m_lblFrom = new DevExpress.XtraEditors.LabelControl();
            this.m_pnlStatus = new DevExpress.XtraEditors.PanelControl();
            this.m_pnlImageViewer = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlFields)).BeginInit();
            this.m_pnlFields.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtTotalPages.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtRecipient.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtSender.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlImageViewer)).BeginInit();
            this.m_pnlImageViewer.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_pnlFields
            // 
            this.m_pnlFields.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlFields.Controls.Add(this.m_txtDate);
            this.m_pnlFields.Controls.Add(this.m_lblDate);
            this.m_pnlFields.Controls.Add(this.m_txtTotalPages);
            this.m_pnlFields.Controls.Add(this.m_lblTotalPages);
            this.m_pnlFields.Controls.Add(this.m_txtRecipient);
            this.m_pnlFields.Controls.Add(this.m_txtSender);
            this.m_pnlFields.Controls.Add(this.m_lblTo);
            this.m_pnlFields.Controls.Add(this.m_lblFrom);
            this.m_pnlFields.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_pnlFields.Location = new System.Drawing.Point(0, 0);
            this.m_pnlFields.Name = "m_pnlFields";
            this.m_pnlFields.Size = new System.Drawing.Size(516, 43);
            this.m_pnlFields.TabIndex = 1;
            // 
            // m_txtDate
            // 
            this.m_txtDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtDate.EditValue = "Thu 2/12/2009 10:39 AM";
            this.m_txtDate.Location = new System.Drawing.Point(378, 4);
            this.m_txtDate.Name = "m_txtDate";
            this.m_txtDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_txtDate.Properties.ReadOnly = true;
            this.m_txtDate.Size = new System.Drawing.Size(134, 18);
            this.m_txtDate.TabIndex = 14;
            // 
            // m_lblDate
            // 
            this.m_lblDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblDate.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblDate.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblDate.Appearance.Options.UseFont = true;
            this.m_lblDate.Appearance.Options.UseForeColor = true;
            this.m_lblDate.Location = new System.Drawing.Point(334, 6);
            this.m_lblDate.Name = "m_lblDate";
            this.m_lblDate.Size = new System.Drawing.Size(30, 13);
            this.m_lblDate.TabIndex = 13;
            this.m_lblDate.Text = "Date:";
            // 
            // m_txtTotalPages
            // 
            this.m_txtTotalPages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtTotalPages.EditValue = "6";
            this.m_txtTotalPages.Location = new System.Drawing.Point(864, 22);
            this.m_txtTotalPages.Name = "m_txtTotalPages";
            this.m_txtTotalPages.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_txtTotalPages.Properties.ReadOnly = true;
            this.m_txtTotalPages.Size = new System.Drawing.Size(42, 18);
            this.m_txtTotalPages.TabIndex = 4;
            // 
            // m_lblTotalPages
            // 
            this.m_lblTotalPages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblTotalPages.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblTotalPages.Appearance.Options.UseFont = true;
            this.m_lblTotalPages.Location = new System.Drawing.Point(804, 24);
            this.m_lblTotalPages.Name = "m_lblTotalPages";
            this.m_lblTotalPages.Size = new System.Drawing.Size(37, 13);
            this.m_lblTotalPages.TabIndex = 12;
            this.m_lblTotalPages.Text = "Pages:";
            // 
            // m_txtRecipient
            // 
            this.m_txtRecipient.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtRecipient.EditValue = "<Recipient>";
            this.m_txtRecipient.Location = new System.Drawing.Point(42, 21);
            this.m_txtRecipient.Name = "m_txtRecipient";
            this.m_txtRecipient.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_txtRecipient.Properties.ReadOnly = true;
            this.m_txtRecipient.Size = new System.Drawing.Size(470, 18);
            this.m_txtRecipient.TabIndex = 1;
            // 
            // m_txtSender
            // 
            this.m_txtSender.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtSender.EditValue = "<Sender>";
            this.m_txtSender.Location = new System.Drawing.Point(42, 4);
            this.m_txtSender.Name = "m_txtSender";
            this.m_txtSender.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_txtSender.Properties.ReadOnly = true;
            this.m_txtSender.Size = new System.Drawing.Size(286, 18);
            this.m_txtSender.TabIndex = 0;
            // 
            // m_lblTo
            // 
            this.m_lblTo.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblTo.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblTo.Appearance.Options.UseFont = true;
            this.m_lblTo.Appearance.Options.UseForeColor = true;
            this.m_lblTo.Location = new System.Drawing.Point(4, 23);
            this.m_lblTo.Name = "m_lblTo";
            this.m_lblTo.Size = new System.Drawing.Size(17, 13);
            this.m_lblTo.TabIndex = 1;
            this.m_lblTo.Text = "To:";
            // 
            // m_lblFrom
            // 
            this.m_lblFrom.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblFrom.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblFrom.Appearance.Options.UseFont = true;
            this.m_lblFrom.Appearance.Options.UseForeColor = true;
            this.m_lblFrom.Location = new System.Drawing.Point(4, 6);
            this.m_lblFrom.Name = "m_lblFrom";
            this.m_lblFrom.Size = new System.Drawing.Size(32, 13);
            this.m_lblFrom.TabIndex = 0;
            this.m_lblFrom.Text = "From:";
            // 
            // m_pnlStatus
            // 
            this.m_pnlStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_pnlStatus.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlStatus.Location = new System.Drawing.Point(10, 76);
            this.m_pnlStatus.Name = "m_pnlStatus";
            this.m_pnlStatus.Size = new System.Drawing.Size(496, 144);
            this.m_pnlStatus.TabIndex = 1;
            // 
            // m_pnlImageViewer
            // 
            this.m_pnlImageViewer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlImageViewer.Controls.Add(this.m_pnlStatus);
            this.m_pnlImageViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlImageViewer.Location = new System.Drawing.Point(0, 43);
            this.m_pnlImageViewer.Name = "m_pnlImageViewer";
            this.m_pnlImageViewer.Size = new System.Drawing.Size(516, 401);
            this.m_pnlImageViewer.TabIndex = 0;
            // 
            // ctrlFaxViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pnlImageViewer);
            this.Controls.Add(this.m_pnlFields);
            this.Name = "ctrlFaxViewer";
            this.Size = new System.Drawing.Size(516, 444);
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlFields)).EndInit();
            this.m_pnlFields.ResumeLayout(false);
            this.m_pnlFields.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtTotalPages.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtRecipient.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtSender.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlImageViewer)).EndInit();
            this.m_pnlImageViewer.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        #endregion

        #region Events
        /// <summary>
        /// Pairs the viewer's change notification with the current fax, so handlers of the
        /// framework event know which fax the modified path belongs to.
        /// </summary>
        private void m_ctrlImageViewer_ImageModified(object sender, string path)
		{
			// m_lastFax may be null here if the viewer reports a change after an unload.
			RaiseSupportedEvent("Fax.Viewer.EventKeys.TiffViewerModified",this,new TiffViewerModifiedEventArgs(m_lastFax,path));
		}
		#endregion
		#region Log4NET
		/// <summary>
		/// One static logger, named after this class, is shared by all instances of the control.
		/// </summary>
		private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		#endregion
		#region Multi-language
		internal string FaxSubject
		{
			// Before any load this gives "Unknown Fax". After a load, the subject placeholder
			// means it gives, for example, "Fax: <unknown subject>".
			get{return String.IsNullOrEmpty(m_subject)?"Unknown Fax":"Fax: "+m_subject;}
		}

		/// <summary>
		/// Has the same signature as changeUILanguage so that the call can be queued with
		/// BeginInvoke.
		/// </summary>
		private delegate void changeUILanguageDlg();
		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{   
			// The language event may be raised off the UI thread, so the labels are updated
			// through BeginInvoke.
			if (InvokeRequired)
				BeginInvoke(new changeUILanguageDlg(changeUILanguage));
			else
				changeUILanguage();
		}

		private void changeUILanguage()
		{
			// When the language service is disabled, the labels keep their designer text ("From:",
			// "To:", "Date:", "Pages:").
			if (!LanguageService.Enabled)
				return;
			else
			{
				// Each label takes its text from a language key. The date label uses the "Sent"
				// key rather than a date key.
				m_lblTotalPages.Text	= LanguageService.GetString("Common.Label.Pages");
				m_lblDate.Text			= LanguageService.GetString("Common.Label.Sent");
				m_lblTo.Text			= LanguageService.GetString("Common.Label.To");
				m_lblFrom.Text			= LanguageService.GetString("Common.Label.From");
			}
		}
		#endregion
	}
}
