/*
 * A small dialog that asks for one name. OK stays enabled only while the trimmed text is
 * non-empty, and the name is accepted only if Format.IsValidFileName approves it. The constructor
 * builds the controls, sets the default result to Cancel, sets the button state and applies
 * translations. Only then does it attach the click, text-change and language handlers. Callers may
 * preset the text through InputName and read the trimmed value back after the dialog returns OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.WindowsAPI;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Library.FormLibrary
{
	/// <summary>
	/// Summary description for frmFilename.
	/// </summary>
	public class frmFilename : DevExpress.XtraEditors.XtraForm
	{
		private System.Windows.Forms.Label m_lblInfo;
		private DevExpress.XtraEditors.TextEdit m_txtName;
		private DevExpress.XtraEditors.SimpleButton m_cmdOK;
		private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
		private System.ComponentModel.Container components = null;

		public frmFilename()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			initControls();
			initEvents();
		}


		private void initControls()
		{
			SuspendLayout();

			// With Cancel as the default, any close other than a successful OK reports Cancel.
			DialogResult = DialogResult.Cancel;
			setButtons();

			changeUILanguage();
			ResumeLayout(false);
		}

		private void initEvents()
		{
			this.m_cmdOK.Click += new System.EventHandler(this.m_cmdOK_Click);
			this.m_cmdCancel.Click += new System.EventHandler(this.m_cmdCancel_Click);
			this.m_txtName.TextChanged += new System.EventHandler(this.m_txtName_TextChanged);

			LanguageService.OnLanguageChanged += new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
		}

		private void setButtons()
		{
			// Example: "   " trims to length 0, so OK is disabled, while " a" enables it.
			this.m_cmdOK.Enabled = (this.m_txtName.Text != null) && (this.m_txtName.Text.Trim().Length > 0);
		}

		public string InputName
		{
			// Returns the text trimmed, so "  report " yields "report", and that trimmed value is
			// what m_cmdOK_Click validates.
			get { return (this.m_txtName.Text == null) ? null : this.m_txtName.Text.Trim() ; }
			// The button state is refreshed right after the text is assigned.
			set { this.m_txtName.Text = value ; setButtons() ; }
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Removing the handler stops later language changes from reaching a disposed form.
				LanguageService.OnLanguageChanged -= new PELDEBEX.Client.Language.LanguageChangedDlg(LanguageService_OnLanguageChanged);
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.m_txtName = new DevExpress.XtraEditors.TextEdit();
			this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_lblInfo = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.m_txtName.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// m_txtName
			// 
			this.m_txtName.EditValue = "";
			this.m_txtName.Location = new System.Drawing.Point(16, 56);
			this.m_txtName.Name = "m_txtName";
			this.m_txtName.Size = new System.Drawing.Size(200, 20);
			this.m_txtName.TabIndex = 1;
			// 
			// m_cmdOK
			// 
			this.m_cmdOK.Location = new System.Drawing.Point(38, 96);
			this.m_cmdOK.Name = "m_cmdOK";
			this.m_cmdOK.Size = new System.Drawing.Size(75, 24);
			this.m_cmdOK.TabIndex = 2;
			this.m_cmdOK.Text = "&OK";
			// 
			// m_cmdCancel
			// 
			this.m_cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cmdCancel.Location = new System.Drawing.Point(116, 96);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.Size = new System.Drawing.Size(75, 24);
			this.m_cmdCancel.TabIndex = 3;
			this.m_cmdCancel.Text = "&Cancel";
			// 
			// m_lblInfo
			// 
			this.m_lblInfo.Location = new System.Drawing.Point(16, 16);
			this.m_lblInfo.Name = "m_lblInfo";
			this.m_lblInfo.Size = new System.Drawing.Size(208, 24);
			this.m_lblInfo.TabIndex = 0;
			this.m_lblInfo.Text = "Please enter a valid name in the following textbox and click \'OK\'.";
			// 
			// frmFilename
			// 
			this.AcceptButton = this.m_cmdOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_cmdCancel;
			this.ClientSize = new System.Drawing.Size(232, 134);
			this.ControlBox = false;
			this.Controls.Add(this.m_lblInfo);
			this.Controls.Add(this.m_cmdCancel);
			this.Controls.Add(this.m_cmdOK);
			this.Controls.Add(this.m_txtName);
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.Name = "frmFilename";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Enter a name";
			((System.ComponentModel.ISupportInitialize)(this.m_txtName.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		private void m_cmdOK_Click(object sender, EventArgs e)
		{
			// An invalid name shows a warning and returns early, so the dialog stays open with its
			// result still Cancel.
			if (!Format.IsValidFileName(this.InputName))
			{
				PELDEBEXMessageBox.Show(this, LanguageService.GetString("Form.Library.FormLibrary.frmFilename.Message.1"), LanguageService.GetString("Form.Library.FormLibrary.frmFilename.Message.2"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return ;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void m_cmdCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void m_txtName_TextChanged(object sender, System.EventArgs e)
		{
			setButtons();
		}


		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// Language changes may be raised on another thread, so the relabel is posted to the UI
			// thread.
			if (InvokeRequired)
				BeginInvoke(new changeUILanguageDlg(changeUILanguage));
			else
				changeUILanguage();
		}

		private delegate void changeUILanguageDlg();

		private void changeUILanguage()
		{
			if (!LanguageService.Enabled)
				return;

			this.m_lblInfo.Text = LanguageService.GetString("Form.Library.FormLibrary.frmFileName.m_lblInfo");
			this.m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
			this.m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");
			this.Text = LanguageService.GetString("Form.Library.FormLibrary.frmFileName.Title");
		}
	}
}
