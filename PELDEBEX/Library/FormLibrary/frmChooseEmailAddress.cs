/*
 * Dialog that lists EmailAddress objects and lets the user pick one or more. It either returns the
 * picked addresses through EmailAddresses with an OK result, or copies them to the clipboard as
 * one semicolon-separated string. The caller fills the list through the EmailAddresses setter,
 * which preselects default addresses. Each selection change then enables or disables OK and Copy
 * together. Captions come from LanguageService at construction and again on every
 * OnLanguageChanged event, a subscription that Dispose removes.
 */
using System;
using System.Text;
using System.Drawing;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Library.FormLibrary
{
	public class frmChooseEmailAddress : XtraForm
	{
        private delegate void changeUILanguageDlg();

		private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
		private DevExpress.XtraEditors.SimpleButton m_cmdCopy;
		private DevExpress.XtraEditors.SimpleButton m_cmdOK;
		private System.Windows.Forms.ColumnHeader m_colEmailAddress;
		private System.Windows.Forms.ListView m_lvwEmailAddresses;
		private DevExpress.XtraEditors.PanelControl m_pnlMain;
        private System.ComponentModel.Container components = null;


		#region Constructor, Destructor
		public frmChooseEmailAddress()
		{
			InitializeComponent();

            // initControls runs before the language subscription exists, so it calls
            // changeUILanguage itself to set the first captions.
            initControls();
            initEvents();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // A new delegate instance unsubscribes the handler because delegates compare equal
                // by target and method; left subscribed, the LanguageService event would keep a
                // reference to this form.
                LanguageService.OnLanguageChanged -= new LanguageChangedDlg(LanguageService_OnLanguageChanged);

                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		#endregion

        #region Public Properties

        /// <summary>
        /// The getter returns the picked EmailAddress objects; the setter replaces the whole list.
        /// </summary>
        public IList<EmailAddress> EmailAddresses {
            get {
                List<EmailAddress> emails = new List<EmailAddress>();
                // Each result comes from the item's Tag, which the setter fills, in SelectedItems
                // order; with nothing selected the list is empty, not null.
                for (int index = 0; index < this.m_lvwEmailAddresses.SelectedItems.Count; index++)
                    emails.Add((EmailAddress)this.m_lvwEmailAddresses.SelectedItems[index].Tag);
                return emails;
            }
            set {
                // Old items and the old selection are dropped first, so repeated assignments never
                // stack entries.
                m_lvwEmailAddresses.Items.Clear();
                m_lvwEmailAddresses.SelectedItems.Clear();
                
                ListViewItem item;
                foreach (EmailAddress email in value) {
                    item = new ListViewItem(email.Address);
                    item.Tag = email;
                    this.m_lvwEmailAddresses.Items.Add(item);

                    // Every address flagged IsDefault is shown bold and selected, so several
                    // defaults can start out selected together.
                    if (email.IsDefault) {
                        item.Font = new Font(this.m_lvwEmailAddresses.Font, FontStyle.Bold);
                        item.Selected = true;
                    }
                }
            }
        }

        #endregion

        #region Init Methods
        private void initControls() {
			// The result starts as Cancel, so any close other than the OK button reports Cancel.
			DialogResult = DialogResult.Cancel;
			this.m_cmdOK.Enabled = false;
			this.m_cmdCopy.Enabled = false;
            changeUILanguage();
        }

        private void initEvents() {
			this.m_lvwEmailAddresses.SelectedIndexChanged += new System.EventHandler(this.m_lvwEmailAddresses_SelectedIndexChanged);
			this.m_lvwEmailAddresses.DoubleClick += new System.EventHandler(this.m_lvwEmailAddresses_DoubleClick);
            this.m_cmdOK.Click += new System.EventHandler(this.m_cmdOK_Click);
            this.m_cmdCopy.Click += new System.EventHandler(this.m_cmdCopy_Click);
			this.m_cmdCancel.Click += new System.EventHandler(this.m_cmdCancel_Click);

            LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);
        }
        #endregion


        #region Controls Event Handlers
		private void m_lvwEmailAddresses_SelectedIndexChanged(object sender, System.EventArgs e) {
            // OK and Copy share one rule: enabled exactly when at least one address is selected.
            this.m_cmdOK.Enabled = this.m_cmdCopy.Enabled = !(this.m_lvwEmailAddresses.SelectedItems.Count == 0);
		}

        private void m_cmdOK_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		private void m_cmdCopy_Click(object sender, System.EventArgs e) {
			StringBuilder emailAddresses = new StringBuilder();
            foreach (EmailAddress emailAddress in EmailAddresses) {
                emailAddresses.Append(emailAddress.Address);
                emailAddresses.Append(";");
            }

			// With nothing selected the clipboard is left untouched, and Length - 1 can never go
			// negative.
			if (emailAddresses.Length == 0)
				return;

			// The trailing separator is cut off, for example "a@x;b@y;" (length 8) becomes
			// "a@x;b@y".
			Clipboard.SetText(emailAddresses.ToString(0, emailAddresses.Length - 1));
		}

		private void m_cmdCancel_Click(object sender, System.EventArgs e) {
			Close();
		}

		private void m_lvwEmailAddresses_DoubleClick(object sender, System.EventArgs e) {
            // A double-click accepts only when OK is enabled, that is, when something is selected.
            if (this.m_cmdOK.Enabled)
			    m_cmdOK_Click(sender, e);
		}
        #endregion

        #region Multilanguage Methods

        private void LanguageService_OnLanguageChanged(object sender, string newLanguage) {
            // The event can arrive on another thread, so the relabel is posted to the form's UI
            // thread.
            if (this.InvokeRequired)
                this.BeginInvoke(new changeUILanguageDlg(changeUILanguage));
            else
                changeUILanguage();
        }

        private void changeUILanguage() {
            // With the service disabled, the designer's English captions stay in place.
            if (!LanguageService.Enabled)
                return;

            this.m_colEmailAddress.Text = LanguageService.GetString("Common.Column.Email");

            this.m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
            this.m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");
            this.m_cmdCopy.Text = LanguageService.GetString("Common.Button.Copy");

            this.Text = LanguageService.GetString("Form.Library.FormLibrary.frmChooseEmailAddress.Title");
        }
        #endregion


        #region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.m_pnlMain = new DevExpress.XtraEditors.PanelControl();
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
			this.m_lvwEmailAddresses = new System.Windows.Forms.ListView();
			this.m_colEmailAddress = new System.Windows.Forms.ColumnHeader();
			this.m_cmdCopy = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.m_pnlMain)).BeginInit();
			this.m_pnlMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_pnlMain
			// 
			this.m_pnlMain.Controls.Add(this.m_cmdCancel);
			this.m_pnlMain.Controls.Add(this.m_cmdCopy);
			this.m_pnlMain.Controls.Add(this.m_cmdOK);
			this.m_pnlMain.Controls.Add(this.m_lvwEmailAddresses);
			this.m_pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_pnlMain.Location = new System.Drawing.Point(0, 0);
			this.m_pnlMain.Name = "m_pnlMain";
			this.m_pnlMain.Size = new System.Drawing.Size(314, 160);
			this.m_pnlMain.TabIndex = 0;
			// 
			// m_cmdCancel
			// 
			this.m_cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cmdCancel.Location = new System.Drawing.Point(188, 126);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.Size = new System.Drawing.Size(75, 24);
			this.m_cmdCancel.TabIndex = 2;
			this.m_cmdCancel.Text = "&Cancel";
			// 
			// m_cmdOK
			// 
			this.m_cmdOK.Location = new System.Drawing.Point(26, 126);
			this.m_cmdOK.Name = "m_cmdOK";
			this.m_cmdOK.Size = new System.Drawing.Size(75, 24);
			this.m_cmdOK.TabIndex = 1;
			this.m_cmdOK.Text = "&OK";
			// 
			// m_lvwEmailAddresses
			// 
			this.m_lvwEmailAddresses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								  this.m_colEmailAddress});
			this.m_lvwEmailAddresses.Font = new System.Drawing.Font("Arial", 13F);
			this.m_lvwEmailAddresses.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.m_lvwEmailAddresses.Location = new System.Drawing.Point(8, 8);
			this.m_lvwEmailAddresses.Name = "m_lvwEmailAddresses";
			this.m_lvwEmailAddresses.Size = new System.Drawing.Size(296, 112);
			this.m_lvwEmailAddresses.TabIndex = 0;
			this.m_lvwEmailAddresses.UseCompatibleStateImageBehavior = false;
			this.m_lvwEmailAddresses.View = System.Windows.Forms.View.Details;
			// 
			// m_colEmailAddress
			// 
			this.m_colEmailAddress.Text = "Email address";
			this.m_colEmailAddress.Width = 272;
			// 
			// m_cmdCopy
			// 
			this.m_cmdCopy.Location = new System.Drawing.Point(107, 126);
			this.m_cmdCopy.Name = "m_cmdCopy";
			this.m_cmdCopy.Size = new System.Drawing.Size(75, 24);
			this.m_cmdCopy.TabIndex = 1;
			this.m_cmdCopy.Text = "&Copy";
			// 
			// frmChooseEmailAddress
			// 
			this.AcceptButton = this.m_cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.m_cmdCancel;
			this.ClientSize = new System.Drawing.Size(314, 160);
			this.Controls.Add(this.m_pnlMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "frmChooseEmailAddress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Choose an Email Address";
			((System.ComponentModel.ISupportInitialize)(this.m_pnlMain)).EndInit();
			this.m_pnlMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

	}
}
