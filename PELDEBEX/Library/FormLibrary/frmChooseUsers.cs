/*
 * A dialog that lists users as checkable items and returns the Guids of the checked ones. Each
 * item keeps its whole (name, id) tuple as its value, and the selection methods cast it back. A
 * caller builds the form with the user list and may preset checks with SetSelectedUsers. After OK
 * it reads GetSelectedUsers. Labels follow language-change events until the form is disposed.
 */
namespace PELDEBEX.Library.FormLibrary
{
	using System;
	using System.Linq;
	using System.Drawing;
	using System.Collections.Generic;
	using System.Windows.Forms;

	using DevExpress.XtraEditors.Controls;

	using PELDEBEX.Client.Global;
	using PELDEBEX.Client.Language;

	public class frmChooseUsers : DevExpress.XtraEditors.XtraForm
	{
		private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
		private DevExpress.XtraEditors.SimpleButton m_cmdOK;
		private DevExpress.XtraEditors.LabelControl m_lblTitle;
		private DevExpress.XtraEditors.CheckedListBoxControl lstUsers;

		private System.ComponentModel.IContainer components = null;

		// Cann't use as Singleton! Multiple instances with different parameters possible!
		public frmChooseUsers()
		{
			InitializeComponent();

			LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);

			this.ChangeUILanguage();
		}

		public frmChooseUsers(IEnumerable<Tuple<string, Guid>> users):this()
		{
			// The logged-in user is skipped, so that id can never be offered, checked or returned.
			foreach (var user in users)
				if (user.Item2 != PELDEBEX.Client.Global.Global.LoginUserId)
					this.lstUsers.Items.Add(user, user.Item1, CheckState.Unchecked, true);
		}

		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// Language changes may be raised on another thread, so the relabel is posted to the UI
			// thread.
			if (this.InvokeRequired)
				this.BeginInvoke(new Action(this.ChangeUILanguage));
			else
				this.ChangeUILanguage();
		}

		private void ChangeUILanguage()
		{
			// When the service is disabled, the designer texts stay as they are.
			if (!LanguageService.Enabled)
				return ;

			m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");
			this.m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");

			this.Text = LanguageService.GetString("Form.Library.FormLibrary.frmChooseUsers.Title");
			this.m_lblTitle.Text = LanguageService.GetString("Form.Library.FormLibrary.frmChooseUsers.Text");
		}

		private void m_cmdCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void m_cmdOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		public IList<Guid> GetSelectedUsers()
		{
			// Only checked items count; each value is cast back to the tuple stored by the
			// constructor, and its id is taken.
			var res = lstUsers.CheckedItems.Cast<CheckedListBoxItem>().Select(e => ((Tuple<string, Guid>)e.Value).Item2);

			return res.ToList();
		}

		public void SetSelectedUsers(IEnumerable<Guid> userIds)
		{
			// Clearing first makes each call replace earlier checks instead of adding to them. Ids
			// with no matching item, such as the logged-in user, are ignored.
			this.lstUsers.UnCheckAll();
			this.lstUsers.UnSelectAll();

			foreach (var userId in userIds)
				foreach (CheckedListBoxItem item in this.lstUsers.Items)
					if (userId == ((Tuple<string, Guid>)item.Value).Item2)
						item.CheckState = CheckState.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removing the handler stops later language changes from reaching a disposed form.
				LanguageService.OnLanguageChanged -= new LanguageChangedDlg(LanguageService_OnLanguageChanged);
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
			this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
			this.lstUsers = new DevExpress.XtraEditors.CheckedListBoxControl();
			((System.ComponentModel.ISupportInitialize)(this.lstUsers)).BeginInit();
			this.SuspendLayout();
			// 
			// m_cmdCancel
			// 
			this.m_cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cmdCancel.Location = new System.Drawing.Point(201, 270);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.Size = new System.Drawing.Size(81, 28);
			this.m_cmdCancel.TabIndex = 5;
			this.m_cmdCancel.Text = "&Cancel";
			this.m_cmdCancel.Click += new System.EventHandler(this.m_cmdCancel_Click);
			// 
			// m_cmdOK
			// 
			this.m_cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cmdOK.Location = new System.Drawing.Point(105, 270);
			this.m_cmdOK.Name = "m_cmdOK";
			this.m_cmdOK.Size = new System.Drawing.Size(81, 28);
			this.m_cmdOK.TabIndex = 4;
			this.m_cmdOK.Text = "&OK";
			this.m_cmdOK.Click += new System.EventHandler(this.m_cmdOK_Click);
			// 
			// m_lblTitle
			// 
			this.m_lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
			this.m_lblTitle.Location = new System.Drawing.Point(12, 12);
			this.m_lblTitle.Name = "m_lblTitle";
			this.m_lblTitle.Size = new System.Drawing.Size(263, 16);
			this.m_lblTitle.TabIndex = 6;
			this.m_lblTitle.Text = "Check users from the list below to participate.";
			// 
			// lstUsers
			// 
			this.lstUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.lstUsers.Location = new System.Drawing.Point(12, 34);
			this.lstUsers.Name = "lstUsers";
			this.lstUsers.Size = new System.Drawing.Size(270, 230);
			this.lstUsers.TabIndex = 7;
			// 
			// frmChooseUsers
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(294, 310);
			this.Controls.Add(this.lstUsers);
			this.Controls.Add(this.m_lblTitle);
			this.Controls.Add(this.m_cmdCancel);
			this.Controls.Add(this.m_cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "frmChooseUsers";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "frmChooseUsers";
			((System.ComponentModel.ISupportInitialize)(this.lstUsers)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
