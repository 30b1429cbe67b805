/*
 * A small modal dialog that asks for one email address. The caller sets EmailAddress, shows the
 * form and, on DialogResult.OK, reads the property back trimmed and lower-cased. The constructor
 * builds the designer controls first, then sets defaults and texts, then wires events. OK refuses
 * an empty box with a warning, while Cancel, Escape or closing the window leave the result at
 * Cancel. Captions follow the language service, and the subscription is removed in Dispose.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Resources;
using System.Data;
using System.Windows.Forms;

using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Library.FormLibrary
{
	/// <summary>
	/// Summary description for frmEmailAddress.
	/// </summary>
	public class frmEmailAddress : DevExpress.XtraEditors.XtraForm
	{
		private System.Windows.Forms.Label m_lblEmailAddress;
		private DevExpress.XtraEditors.TextEdit m_txtEmailAddress;
		private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
		private DevExpress.XtraEditors.SimpleButton m_cmdOK;

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public frmEmailAddress()
		{
			InitializeComponent();
			initControls();
			initEvents();
		}
		private void initControls()
		{
			m_txtEmailAddress.Text = "";
			// Set up front so that any close other than a successful OK reports Cancel to the
			// caller.
			DialogResult = DialogResult.Cancel;
			
			// The window icon is built from the Email image in the shared control image list.
			Icon = System.Drawing.Icon.FromHandle(new Bitmap(ControlIconList.ImageList.Images[ControlIconList.Email]).GetHicon());

			changeUILanguage();

		}
		private void initEvents()
		{
			this.Activated += new System.EventHandler(frmEmailAddress_Activated);
			m_cmdOK.Click += new System.EventHandler(m_cmdOK_Click);
			m_cmdCancel.Click += new System.EventHandler(m_cmdCancel_Click);
			// The form subscribes to a service-wide event, so it must unsubscribe in Dispose, or
			// the service would go on holding and calling a disposed form.
			LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				LanguageService.OnLanguageChanged -= new LanguageChangedDlg(LanguageService_OnLanguageChanged);

				if (components != null) 
				{
					components.Dispose();
				}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmEmailAddress));
			this.m_txtEmailAddress = new DevExpress.XtraEditors.TextEdit();
			this.m_lblEmailAddress = new System.Windows.Forms.Label();
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.m_txtEmailAddress.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// m_txtEmailAddress
			// 
			this.m_txtEmailAddress.EditValue = "";
			this.m_txtEmailAddress.Location = new System.Drawing.Point(12, 28);
			this.m_txtEmailAddress.Name = "m_txtEmailAddress";
			this.m_txtEmailAddress.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_txtEmailAddress.Properties.Appearance.Options.UseFont = true;
			this.m_txtEmailAddress.Size = new System.Drawing.Size(204, 19);
			this.m_txtEmailAddress.TabIndex = 4;
			// 
			// m_lblEmailAddress
			// 
			this.m_lblEmailAddress.AutoSize = true;
			this.m_lblEmailAddress.Location = new System.Drawing.Point(12, 12);
			this.m_lblEmailAddress.Name = "m_lblEmailAddress";
			this.m_lblEmailAddress.Size = new System.Drawing.Size(119, 16);
			this.m_lblEmailAddress.TabIndex = 0;
			this.m_lblEmailAddress.Text = "Enter an email address:";
			// 
			// m_cmdCancel
			// 
			this.m_cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cmdCancel.Location = new System.Drawing.Point(112, 56);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.TabIndex = 5;
			this.m_cmdCancel.Text = "&Cancel";
			// 
			// m_cmdOK
			// 
			this.m_cmdOK.Location = new System.Drawing.Point(32, 56);
			this.m_cmdOK.Name = "m_cmdOK";
			this.m_cmdOK.TabIndex = 6;
			this.m_cmdOK.Text = "&OK";
			// 
			// frmEmailAddress
			// 
			this.AcceptButton = this.m_cmdOK;
			this.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.Appearance.Options.UseFont = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_cmdCancel;
			this.ClientSize = new System.Drawing.Size(226, 88);
			this.Controls.Add(this.m_txtEmailAddress);
			this.Controls.Add(this.m_cmdOK);
			this.Controls.Add(this.m_cmdCancel);
			this.Controls.Add(this.m_lblEmailAddress);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEmailAddress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Email Address";
			((System.ComponentModel.ISupportInitialize)(this.m_txtEmailAddress.Properties)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void m_cmdOK_Click(object sender, System.EventArgs e)
		{
			// The check runs on the raw text, before the trimming that EmailAddress applies.
			if (m_txtEmailAddress.Text == "")
			{
				PELDEBEXMessageBox.Show(LanguageService.GetString("Message.frmEmailAddress.1"), 
					LanguageService.GetString("Message.frmEmailAddress.2"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				m_txtEmailAddress.Focus();
				return;
			}
			// OK has no DialogResult of its own in the designer, so the result is set only here,
			// after the check passes.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void m_cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void frmEmailAddress_Activated(object sender, System.EventArgs e)
		{
			m_txtEmailAddress.Focus();
			// Selects the current text so typing replaces it. The length comes from the trimmed,
			// lower-cased EmailAddress value.
			m_txtEmailAddress.SelectionLength = EmailAddress.Length;
		}

		public string EmailAddress
		{
			set
			{
				if (value == null || value == "")
					m_txtEmailAddress.Text = "";
				else
					m_txtEmailAddress.Text = value.Trim();
			}
			get { return m_txtEmailAddress.Text.Trim().ToLower(); }
		}

		#region Language Support
		private delegate void changeUILanguageDlg();

		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// The event may be raised off the UI thread, so the caption update is marshalled back
			// to it with BeginInvoke.
			if (InvokeRequired)
				BeginInvoke(new changeUILanguageDlg(changeUILanguage));
			else
				changeUILanguage();
		}
		private void changeUILanguage()
		{
			// While the language service is disabled, the designer texts stay in place.
			if (!LanguageService.Enabled) return;
			m_lblEmailAddress.Text = LanguageService.GetString("Form.Library.FormLibrary.frmEmailAddress.m_lblEmailAddress");
			m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
			m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");
			this.Text = LanguageService.GetString("Form.Library.FormLibrary.frmEmailAddress.Title");
		}

		#endregion
	}
}
