/*
 * Shows a dialog where the user chooses whether to add a new company, a new contact and an email
 * address, and enters the names for each. The constructor builds the controls, wires the handlers,
 * fills the texts and then assigns three flags. Every flag change, checkbox change and name or
 * company edit goes through setButtons, which enables fields and the OK button from the current
 * state. OK refuses an address that CommonDB already resolves to an entity. The public properties
 * return trimmed values, with blank text as null. Language and entity-name events relabel the
 * controls until Dispose unsubscribes them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PELDEBEX.ServerCluster.Common;

using PELDEBEX.Library.FormLibrary;

using PELDEBEX.Library.ClientLibrary;

using Frame=PELDEBEX.Client.Framework;
using PELDEBEX.Client.Email.ItemPanel;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Global;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Client.Framework;
using DevExpress.XtraWaitForm;
using PELDEBEX.Client.Email.EmailValue;

namespace PELDEBEX.Client.Email.LogPanel
{
	/// <summary>
	/// Modal form whose DialogResult becomes OK only when OK passes the address lookup; every other
	/// way of closing leaves Cancel.
	/// </summary>
	public class frmUnknown : DevExpress.XtraEditors.XtraForm
	{
		private DevExpress.XtraEditors.SimpleButton m_cmdOK;
		private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
		private DevExpress.XtraEditors.TextEdit m_txtFirstName;
		private DevExpress.XtraEditors.TextEdit m_txtLastName;
		private DevExpress.XtraEditors.TextEdit m_txtEmailAddress;
        private DevExpress.XtraEditors.LabelControl m_lblInfo;
		private DevExpress.XtraEditors.PanelControl m_pnlMain;
		private DevExpress.XtraEditors.GroupControl m_grpInfo;
		private DevExpress.XtraEditors.LabelControl m_lblEmailAddress;
		private DevExpress.XtraEditors.LabelControl m_lblLastName;
        private DevExpress.XtraEditors.LabelControl m_lblFirstName;
		private DevExpress.XtraEditors.CheckEdit m_chkInsertNewContact;
		private DevExpress.XtraEditors.CheckEdit m_chkInsertNewCompany;
		private DevExpress.XtraEditors.CheckEdit m_chkInsertEmailAddress;
        private DevExpress.XtraEditors.LabelControl m_lblCompanyName;
		private DevExpress.XtraEditors.TextEdit m_txtCompanyName;
		private DevExpress.XtraEditors.LabelControl m_lblEmailSubject;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Read-only takes precedence over required when setButtons runs; all three flags start
		/// false until the constructor assigns them through their properties.
		/// </summary>
		private bool m_ifCompanyReadOnly = false;
		private bool m_ifCompanyRequired = false;
		private bool m_ifContactRequired = false;
		/// <summary>
		/// Raised for the span of setButtons, so the CheckedChanged and EditValueChanged events
		/// raised by its own writes return at once.
		/// </summary>
		private bool m_ifSetButton = false;

		public frmUnknown(string emailAddress, string emailSubject, string firstName, string lastName, string companyName, bool ifCompanyRequired, bool ifCompanyReadOnly, bool ifContactRequired)
		{
			// The order matters: the text setters fire EditValueChanged, which recomputes with the
			// default flags, then each flag setter below recomputes again, so the final state is
			// set by IfContactRequired.
			InitializeComponent();
            // To support theme changed
            PELDEBEX.Client.Config.LookAndFeel.instanceOf().SetLookAndFeel(this);

			// initControls
			initControls();

			// initEvents
			initEvents();

			// set email information
			this.EmailAddress = emailAddress;
			// A null or empty subject is accepted and shows a placeholder instead.
			this.EmailSubject = emailSubject;
			this.FirstName = firstName;
			this.LastName = lastName;
			this.CompanyName = companyName;

			// set buttons
			this.IfCompanyRequired = ifCompanyRequired;
			this.IfCompanyReadOnly = ifCompanyReadOnly;
			this.IfContactRequired = ifContactRequired;
		}

		/// <summary>
		/// Runs before initEvents, so clearing the texts and checking the boxes here triggers no
		/// setButtons call; OK stays disabled until the first recompute from the property setters.
		/// </summary>
		private void initControls()
		{
            // A close by the title bar or Escape returns Cancel unless OK succeeded.
            this.DialogResult = DialogResult.Cancel;

			m_txtCompanyName.Text = "";
			m_txtFirstName.Text = "";
			m_txtLastName.Text = "";
			m_txtEmailAddress.Text = "";

			this.m_cmdOK.Enabled = false;

			// All three boxes start checked; setButtons unchecks the company box only when the
			// company is read-only.
			this.m_chkInsertNewCompany.Checked = true;
			this.m_chkInsertNewContact.Checked = true;
			this.m_chkInsertEmailAddress.Checked = true;
			// change UI language
			changeUILanguage();
            
		}

		private void initEvents()
		{
            this.Activated += new EventHandler(frmUnknown_Activated);
			this.m_cmdOK.Click += new EventHandler(m_cmdOK_Click);
			this.m_cmdCancel.Click += new EventHandler(m_cmdCancel_Click);

			// The first name, last name and company boxes share one handler; the email text box
			// gets no EditValueChanged handler here, so typing in it recomputes nothing by itself.
			this.m_txtFirstName.EditValueChanged += new EventHandler(name_EditValueChanged);
			this.m_txtLastName.EditValueChanged += new EventHandler(name_EditValueChanged);
			this.m_txtCompanyName.EditValueChanged += new EventHandler(name_EditValueChanged);

			this.m_chkInsertNewCompany.CheckedChanged += new EventHandler(m_chkInsertNewCompany_CheckedChanged);
			this.m_chkInsertNewContact.CheckedChanged += new EventHandler(m_chkInsertNewContact_CheckedChanged);
			this.m_chkInsertEmailAddress.CheckedChanged += new EventHandler(m_chkInsertEmailAddress_CheckedChanged);

            // Registered by key on the shared default module; Dispose removes the same key and
            // handler.
            ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.EntityNameChanged", onEntityNameChanged);

            LanguageService.OnLanguageChanged += new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
		}

        /// <summary>
        /// Relabels the info and company captions with the current entity names whenever those
        /// names change.
        /// </summary>
        EventArgs onEntityNameChanged(string key, object sender, EventArgs e)
        {
            // The localized texts are used as format strings with the current contact and company
            // entity names as the first argument; the boolean arguments are passed as they stand.
            this.m_lblInfo.Text = string.Format(LanguageService.GetString("Form.frmUnknow.m_lblInfo"), PELDEBEX.Library.ClientLibrary.Entity.GetCurrentEntityName(EntityType.Contact, true, false));
            this.m_lblCompanyName.Text = string.Format(LanguageService.GetString("Form.frmUnknow.m_lblCompanyName"), PELDEBEX.Library.ClientLibrary.Entity.GetCurrentEntityName(EntityType.Company, true, true));

            // No result is produced for the caller of the event.
            return null;
        }

		private void setButtons()
		{
			// Setting Checked below raises CheckedChanged, and the handlers return early while
			// this flag is set, so this method never re-enters itself.
			this.m_ifSetButton = true;
			// Layout is held while many Enabled and Checked values change, then resumed with a
			// forced layout in the finally block.
			this.SuspendLayout();

			try
			{
				// Read-only wins over required: with both flags set, the company box is forced off
				// and locked.
				if(this.m_ifCompanyReadOnly)
				{
					this.m_chkInsertNewCompany.Enabled = false;
					this.m_chkInsertNewCompany.Checked = false;
				}
				else if(this.m_ifCompanyRequired)
				{
					this.m_chkInsertNewCompany.Enabled = false;
					this.m_chkInsertNewCompany.Checked = true;
				}
				else
				{
					this.m_chkInsertNewCompany.Enabled = true;
				}

				// Fields follow their boxes, so a locked company box leaves its text disabled too.
				this.m_txtCompanyName.Enabled = this.m_chkInsertNewCompany.Checked ? true : false;

				// A required contact locks its box checked and also clears any read-only state and
				// back color on both name boxes so they can be typed into.
				if(this.m_ifContactRequired)
				{
					this.m_chkInsertNewContact.Enabled = false;
					this.m_chkInsertNewContact.Checked = true;
                    
					this.m_txtFirstName.Properties.ReadOnly = false;
					this.m_txtFirstName.BackColor = Color.Empty;
					this.m_txtLastName.Properties.ReadOnly = false;
					this.m_txtLastName.BackColor = Color.Empty;
				}
				else
				{
					this.m_chkInsertNewContact.Enabled = true;
				}

				// Both name boxes follow the contact box, so unchecking it disables them whatever
				// they contain.
				this.m_txtFirstName.Enabled = this.m_chkInsertNewContact.Checked ? true : false;
				this.m_txtLastName.Enabled = this.m_chkInsertNewContact.Checked ? true : false;
				// The last test in the chain below lets OK be enabled with neither company nor
				// contact checked only when the company is read-only. For example, with read-only
				// set, contact unchecked and email checked with text, OK is enabled.
				this.m_txtEmailAddress.Enabled = this.m_chkInsertEmailAddress.Checked ? true : false;

				// OK stays disabled while any checked section lacks its text. For a contact, a
				// first or a last name alone is enough, e.g. "Smith" with no first name passes.
				if(this.m_chkInsertNewCompany.Checked && this.m_txtCompanyName.Text.Trim().Length == 0)
					this.m_cmdOK.Enabled = false;
				else if(this.m_chkInsertNewContact.Checked && this.m_txtFirstName.Text.Trim().Length == 0 && this.m_txtLastName.Text.Trim().Length == 0)
					this.m_cmdOK.Enabled = false;
				else if(this.m_chkInsertEmailAddress.Checked && this.m_txtEmailAddress.Text.Trim().Length == 0)
					this.m_cmdOK.Enabled = false;
				else if(!this.m_chkInsertNewCompany.Checked && !this.m_chkInsertNewContact.Checked && !this.m_ifCompanyReadOnly)
					this.m_cmdOK.Enabled = false;
				else
					this.m_cmdOK.Enabled = true;
			}
			finally
			{
				// Cleared in finally so an exception cannot leave the handlers muted for good.
				this.m_ifSetButton = false;
				this.ResumeLayout(true);
			}
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both subscriptions are on shared objects that outlive the form; removing them
                // lets a disposed form stop receiving events.
                ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Default.EventKeys.EntityNameChanged", onEntityNameChanged);
                
                LanguageService.OnLanguageChanged -= new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUnknown));
            this.m_lblCompanyName = new DevExpress.XtraEditors.LabelControl();
            this.m_txtCompanyName = new DevExpress.XtraEditors.TextEdit();
            this.m_lblInfo = new DevExpress.XtraEditors.LabelControl();
            this.m_grpInfo = new DevExpress.XtraEditors.GroupControl();
            this.m_chkInsertEmailAddress = new DevExpress.XtraEditors.CheckEdit();
            this.m_txtEmailAddress = new DevExpress.XtraEditors.TextEdit();
            this.m_lblEmailAddress = new DevExpress.XtraEditors.LabelControl();
            this.m_txtLastName = new DevExpress.XtraEditors.TextEdit();
            this.m_lblLastName = new DevExpress.XtraEditors.LabelControl();
            this.m_txtFirstName = new DevExpress.XtraEditors.TextEdit();
            this.m_lblFirstName = new DevExpress.XtraEditors.LabelControl();
            this.m_chkInsertNewCompany = new DevExpress.XtraEditors.CheckEdit();
            this.m_chkInsertNewContact = new DevExpress.XtraEditors.CheckEdit();
            this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.m_pnlMain = new DevExpress.XtraEditors.PanelControl();
            this.m_lblEmailSubject = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_grpInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chkInsertEmailAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtEmailAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtLastName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtFirstName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chkInsertNewCompany.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chkInsertNewContact.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlMain)).BeginInit();
            this.m_pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lblCompanyName
            // 
            this.m_lblCompanyName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.m_lblCompanyName.Location = new System.Drawing.Point(27, 127);
            this.m_lblCompanyName.Name = "m_lblCompanyName";
            this.m_lblCompanyName.Size = new System.Drawing.Size(116, 13);
            this.m_lblCompanyName.TabIndex = 0;
            this.m_lblCompanyName.Text = "Company name:";
            // 
            // m_txtCompanyName
            // 
            this.m_txtCompanyName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_txtCompanyName.EditValue = "";
            this.m_txtCompanyName.Location = new System.Drawing.Point(149, 124);
            this.m_txtCompanyName.Name = "m_txtCompanyName";
            this.m_txtCompanyName.Size = new System.Drawing.Size(194, 20);
            this.m_txtCompanyName.TabIndex = 1;
            // 
            // m_lblInfo
            // 
            this.m_lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_lblInfo.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.m_lblInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.SmartAutoSize;
            this.m_lblInfo.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftText;
            this.m_lblInfo.Location = new System.Drawing.Point(14, 12);
            this.m_lblInfo.Name = "m_lblInfo";
            this.m_lblInfo.Size = new System.Drawing.Size(359, 13);
            this.m_lblInfo.TabIndex = 0;
            this.m_lblInfo.Text = "Populate contact or company from email";
            // 
            // m_grpInfo
            // 
            this.m_grpInfo.Location = new System.Drawing.Point(14, 73);
            this.m_grpInfo.Name = "m_grpInfo";
            this.m_grpInfo.Size = new System.Drawing.Size(357, 234);
            this.m_grpInfo.TabIndex = 1;
            this.m_grpInfo.Text = "Please select actions below:";
            // 
            // m_chkInsertEmailAddress
            // 
            this.m_chkInsertEmailAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_chkInsertEmailAddress.Location = new System.Drawing.Point(25, 243);
            this.m_chkInsertEmailAddress.Name = "m_chkInsertEmailAddress";
            this.m_chkInsertEmailAddress.Properties.Caption = "Insert a new email address";
            this.m_chkInsertEmailAddress.Size = new System.Drawing.Size(318, 19);
            this.m_chkInsertEmailAddress.TabIndex = 9;
            // 
            // m_txtEmailAddress
            // 
            this.m_txtEmailAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_txtEmailAddress.EditValue = "";
            this.m_txtEmailAddress.Location = new System.Drawing.Point(149, 268);
            this.m_txtEmailAddress.Name = "m_txtEmailAddress";
            this.m_txtEmailAddress.Size = new System.Drawing.Size(194, 20);
            this.m_txtEmailAddress.TabIndex = 6;
            // 
            // m_lblEmailAddress
            // 
            this.m_lblEmailAddress.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.m_lblEmailAddress.Location = new System.Drawing.Point(27, 271);
            this.m_lblEmailAddress.Name = "m_lblEmailAddress";
            this.m_lblEmailAddress.Size = new System.Drawing.Size(116, 13);
            this.m_lblEmailAddress.TabIndex = 5;
            this.m_lblEmailAddress.Text = "Email address:";
            // 
            // m_txtLastName
            // 
            this.m_txtLastName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_txtLastName.EditValue = "";
            this.m_txtLastName.Location = new System.Drawing.Point(149, 207);
            this.m_txtLastName.Name = "m_txtLastName";
            this.m_txtLastName.Size = new System.Drawing.Size(194, 20);
            this.m_txtLastName.TabIndex = 4;
            // 
            // m_lblLastName
            // 
            this.m_lblLastName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.m_lblLastName.Location = new System.Drawing.Point(27, 210);
            this.m_lblLastName.Name = "m_lblLastName";
            this.m_lblLastName.Size = new System.Drawing.Size(116, 13);
            this.m_lblLastName.TabIndex = 3;
            this.m_lblLastName.Text = "Last name:";
            // 
            // m_txtFirstName
            // 
            this.m_txtFirstName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_txtFirstName.EditValue = "";
            this.m_txtFirstName.Location = new System.Drawing.Point(149, 181);
            this.m_txtFirstName.Name = "m_txtFirstName";
            this.m_txtFirstName.Size = new System.Drawing.Size(194, 20);
            this.m_txtFirstName.TabIndex = 2;
            // 
            // m_lblFirstName
            // 
            this.m_lblFirstName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.m_lblFirstName.Location = new System.Drawing.Point(27, 184);
            this.m_lblFirstName.Name = "m_lblFirstName";
            this.m_lblFirstName.Size = new System.Drawing.Size(116, 13);
            this.m_lblFirstName.TabIndex = 1;
            this.m_lblFirstName.Text = "First name:";
            // 
            // m_chkInsertNewCompany
            // 
            this.m_chkInsertNewCompany.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_chkInsertNewCompany.Location = new System.Drawing.Point(25, 99);
            this.m_chkInsertNewCompany.Name = "m_chkInsertNewCompany";
            this.m_chkInsertNewCompany.Properties.Caption = "Insert a new company";
            this.m_chkInsertNewCompany.Size = new System.Drawing.Size(318, 19);
            this.m_chkInsertNewCompany.TabIndex = 8;
            // 
            // m_chkInsertNewContact
            // 
            this.m_chkInsertNewContact.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_chkInsertNewContact.Location = new System.Drawing.Point(25, 159);
            this.m_chkInsertNewContact.Name = "m_chkInsertNewContact";
            this.m_chkInsertNewContact.Properties.Caption = "Insert a new contact";
            this.m_chkInsertNewContact.Size = new System.Drawing.Size(318, 19);
            this.m_chkInsertNewContact.TabIndex = 7;
            // 
            // m_cmdOK
            // 
            this.m_cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_cmdOK.Location = new System.Drawing.Point(218, 322);
            this.m_cmdOK.Name = "m_cmdOK";
            this.m_cmdOK.Size = new System.Drawing.Size(75, 26);
            this.m_cmdOK.TabIndex = 2;
            this.m_cmdOK.Text = "&OK";
            // 
            // m_cmdCancel
            // 
            this.m_cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cmdCancel.Location = new System.Drawing.Point(298, 322);
            this.m_cmdCancel.Name = "m_cmdCancel";
            this.m_cmdCancel.Size = new System.Drawing.Size(75, 26);
            this.m_cmdCancel.TabIndex = 3;
            this.m_cmdCancel.Text = "&Cancel";
            // 
            // m_pnlMain
            // 
            this.m_pnlMain.Controls.Add(this.m_chkInsertEmailAddress);
            this.m_pnlMain.Controls.Add(this.m_txtEmailAddress);
            this.m_pnlMain.Controls.Add(this.m_lblEmailSubject);
            this.m_pnlMain.Controls.Add(this.m_lblEmailAddress);
            this.m_pnlMain.Controls.Add(this.m_txtLastName);
            this.m_pnlMain.Controls.Add(this.m_cmdOK);
            this.m_pnlMain.Controls.Add(this.m_lblLastName);
            this.m_pnlMain.Controls.Add(this.m_cmdCancel);
            this.m_pnlMain.Controls.Add(this.m_txtFirstName);
            this.m_pnlMain.Controls.Add(this.m_lblFirstName);
            this.m_pnlMain.Controls.Add(this.m_txtCompanyName);
            this.m_pnlMain.Controls.Add(this.m_lblInfo);
            this.m_pnlMain.Controls.Add(this.m_lblCompanyName);
            this.m_pnlMain.Controls.Add(this.m_chkInsertNewCompany);
            this.m_pnlMain.Controls.Add(this.m_chkInsertNewContact);
            this.m_pnlMain.Controls.Add(this.m_grpInfo);
            this.m_pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlMain.Location = new System.Drawing.Point(0, 0);
            this.m_pnlMain.Name = "m_pnlMain";
            this.m_pnlMain.Size = new System.Drawing.Size(387, 360);
            this.m_pnlMain.TabIndex = 7;
            // 
            // m_lblEmailSubject
            // 
            this.m_lblEmailSubject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_lblEmailSubject.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("m_lblEmailSubject.Appearance.Image")));
            this.m_lblEmailSubject.Appearance.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.m_lblEmailSubject.Appearance.Options.UseImage = true;
            this.m_lblEmailSubject.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.SmartAutoSize;
            this.m_lblEmailSubject.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftText;
            this.m_lblEmailSubject.Location = new System.Drawing.Point(12, 38);
            this.m_lblEmailSubject.Name = "m_lblEmailSubject";
            this.m_lblEmailSubject.Size = new System.Drawing.Size(359, 20);
            this.m_lblEmailSubject.TabIndex = 8;
            this.m_lblEmailSubject.Text = "\"Email subject\"";
            // 
            // frmUnknown
            // 
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(387, 360);
            this.Controls.Add(this.m_pnlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUnknown";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Populate from Email";
            ((System.ComponentModel.ISupportInitialize)(this.m_txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_grpInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chkInsertEmailAddress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtEmailAddress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtLastName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtFirstName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chkInsertNewCompany.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_chkInsertNewContact.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlMain)).EndInit();
            this.m_pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region Event Function

		private void frmUnknown_Activated(object sender, EventArgs e)
		{
            // Runs on every activation, so focus returns to the first editable field each time the
            // form is brought forward; with the company read-only that is the first name.
            if (this.IfCompanyReadOnly)
            {
                m_txtFirstName.Focus();
                m_txtFirstName.SelectionStart = 0;
            }
            else
            {
                m_txtCompanyName.Focus();
                m_txtCompanyName.SelectionStart = 0;
            }
		}

		/// <summary>
		/// The company text is not rewritten here; CompanyName trims it when read.
		/// </summary>
		private void m_cmdOK_Click(object sender, EventArgs e)
		{
			// Trimmed text is written back so the properties and the lookup see the same value.
			m_txtFirstName.Text = m_txtFirstName.Text.Trim();
			m_txtLastName.Text = m_txtLastName.Text.Trim();
			m_txtEmailAddress.Text = m_txtEmailAddress.Text.Trim();

			// validate email address
			if(m_txtEmailAddress.Text.Length != 0)
			{
				// The lookup uses the lowercase form, matching what EmailAddress returns.
				EntityBase entity = CommonDB.GetEntityFromEmailAddress(Global.Global.LoginUserId, m_txtEmailAddress.Text.ToLower());
				// A non-null result means the lookup found an entity for this address for the
				// logged-in user, so the address is not accepted.
				if(entity != null)
				{
					PELDEBEXMessageBox.Show(this, LanguageService.GetString("Message.Email.5"), LanguageService.GetString("Common.Message.2"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					// The dialog stays open so the user can change the address or cancel.
					return;
				}
			}
			// Setting DialogResult before Close makes ShowDialog return OK to the caller.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void m_cmdCancel_Click(object sender, EventArgs e)
		{
			// Matches the result the designer gives the Cancel button, so both paths report
			// Cancel.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void name_EditValueChanged(object sender, EventArgs e)
		{
			// Ignores edits made while setButtons is already running.
			if(this.m_ifSetButton)
				return;

            this.setButtons();
		}

		/// <summary>
		/// Each checkbox handler only recomputes the UI, and only when not already inside
		/// setButtons.
		/// </summary>
		private void m_chkInsertNewCompany_CheckedChanged(object sender, EventArgs e)
		{
			if(this.m_ifSetButton)
				return;

			this.setButtons();
		}

		private void m_chkInsertNewContact_CheckedChanged(object sender, EventArgs e)
		{
			if(this.m_ifSetButton)
				return;

			this.setButtons();
		}

		private void m_chkInsertEmailAddress_CheckedChanged(object sender, EventArgs e)
		{
			if(this.m_ifSetButton)
				return;

			this.setButtons();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Write-only: the subject is display text and is never read back.
		/// </summary>
		public string EmailSubject
		{
			set
			{
				// A null or empty subject shows a placeholder; any other subject is shown in
				// quotes.
				if(value == null || value.Length == 0)
                    m_lblEmailSubject.Text = "<no subject>";
				else
                    m_lblEmailSubject.Text = string.Format("\"{0}\"", value);
			}
		}
        
		/// <summary>
		/// Each flag setter recomputes at once, so assigning flags one by one passes through
		/// intermediate UI states before the last assignment.
		/// </summary>
		public bool IfCompanyReadOnly
		{
			get { return this.m_ifCompanyReadOnly; }

			set 
			{
				this.m_ifCompanyReadOnly = value;
				this.setButtons();
			}
		}

		public bool IfCompanyRequired
		{
			get { return this.m_ifCompanyRequired; }

			set 
			{
				this.m_ifCompanyRequired = value;
				this.setButtons();
			}
		}

		/// <summary>
		/// Valid only when the box is checked and the trimmed company name is not blank.
		/// </summary>
		public bool IfCompanyValid
		{
			get { return this.m_chkInsertNewCompany.Checked && this.CompanyName != null; }
		}

		public bool IfContactRequired
		{
			get { return this.m_ifContactRequired; }

			set 
			{
				this.m_ifContactRequired = value;
				this.setButtons();
			}
		}

		/// <summary>
		/// Uses the trimmed properties. For example, a first name of spaces and a last name of
		/// "Smith" gives true while the box is checked.
		/// </summary>
		public bool IfContactValid
		{
			// Either name is enough; both blank makes the contact invalid.
			get { return this.m_chkInsertNewContact.Checked && (this.FirstName != null || this.LastName != null); }
		}

		public string CompanyName
		{
			// Whitespace-only text reads as null, so callers test for null rather than for empty
			// strings.
			get { return this.m_txtCompanyName.Text.Trim().Length == 0 ? null : m_txtCompanyName.Text.Trim(); }
			// Stores the value as given; trimming happens only in the getter.
			set { this.m_txtCompanyName.Text = value; }
		}

		public string FirstName
		{
			get { return this.m_txtFirstName.Text.Trim().Length == 0 ? null : m_txtFirstName.Text.Trim(); }
			set { this.m_txtFirstName.Text = value; }
		}

		public string LastName
		{
			get { return this.m_txtLastName.Text.Trim().Length == 0 ? null : m_txtLastName.Text.Trim(); }
			set { this.m_txtLastName.Text = value; }
		}

		public bool IfEmailAddressValid
		{
			// Valid only when the box is checked and the trimmed address is not blank.
			get { return this.m_chkInsertEmailAddress.Checked && this.EmailAddress != null; }
		}

		public string EmailAddress
		{
			// Trimmed and lowercased on read, e.g. text " AbC " reads as "abc", the same form the
			// OK lookup uses.
			get { return this.m_txtEmailAddress.Text.Trim().Length == 0 ? null : m_txtEmailAddress.Text.Trim().ToLower(); }
			set { this.m_txtEmailAddress.Text = value; }
		}
		#endregion

		#region UI Language
		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// The language event may arrive on another thread, so the update is marshalled to the
			// UI thread.
			if (this.InvokeRequired)
				this.BeginInvoke(new changeUILanguageDlg(changeUILanguage));
			else
				changeUILanguage();
		}

		/// <summary>
		/// Called from initControls and on each language change. Each call overwrites the info and
		/// company captions, including any text set by onEntityNameChanged.
		/// </summary>
		private void changeUILanguage()
		{
			// With the language service off, the designer texts stay as they are.
			if (!LanguageService.Enabled)
				return;
			this.Text = LanguageService.GetString("Form.Email.frmUnknown.Title");
			this.m_lblInfo.Text = LanguageService.GetString("Form.Email.frmUnknow.m_lblInfo");
			this.m_grpInfo.Text = LanguageService.GetString("Form.Email.frmUnknown.m_grpInfo");
			this.m_lblCompanyName.Text = LanguageService.GetString("Form.Email.frmUnknown.m_lblCompanyName");
			this.m_lblEmailAddress.Text = LanguageService.GetString("Form.Email.frmUnknown.m_lblEmailAddress");
			this.m_lblFirstName.Text = LanguageService.GetString("Form.Email.frmUnknown.m_lblFirstName");
			this.m_lblLastName.Text = LanguageService.GetString("Form.Email.frmUnknown.m_lblLasttName");
			this.m_chkInsertEmailAddress.Text = LanguageService.GetString("Form.Email.frmUnknown.m_chkInsertEmailAddress");
			this.m_chkInsertNewContact.Text = LanguageService.GetString("Form.Email.frmUnknown.m_chkInsertNewContact");
			this.m_chkInsertNewCompany.Text = LanguageService.GetString("Form.Email.frmUnknown.m_chkInsertNewCompany");
			this.m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");
			this.m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
		}
		/// <summary>
		/// Parameterless delegate that lets BeginInvoke queue changeUILanguage on the form's
		/// thread.
		/// </summary>
		private delegate void changeUILanguageDlg();

		#endregion
	}
}
