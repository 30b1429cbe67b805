using System.Windows.Forms;

namespace PELDEBEX.Library.Outlook
{
	partial class frmRDOCheckedFolderPicker
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.m_picker = new PELDEBEX.Library.Outlook.ctrlRDOCheckedFolderPicker();
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
			this.SuspendLayout();

			this.m_picker.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_picker.BackColor = System.Drawing.Color.Transparent;
			this.m_picker.Location = new System.Drawing.Point(0, 0);
			this.m_picker.Name = "m_picker";
			this.m_picker.Size = new System.Drawing.Size(302, 453);
			this.m_picker.TabIndex = 0;

			this.m_cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cmdCancel.Location = new System.Drawing.Point(215, 466);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.m_cmdCancel.TabIndex = 1;
			this.m_cmdCancel.Text = "&Cancel";

			this.m_cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_cmdOK.Location = new System.Drawing.Point(134, 466);
			this.m_cmdOK.Name = "m_cmdOK";
			this.m_cmdOK.Size = new System.Drawing.Size(75, 23);
			this.m_cmdOK.TabIndex = 2;
			this.m_cmdOK.Text = "&OK";

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(302, 501);
			this.Controls.Add(this.m_cmdOK);
			this.Controls.Add(this.m_cmdCancel);
			this.Controls.Add(this.m_picker);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "frmRDOCheckedFolderPicker";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Choose Folder";
			this.TopMost = true;

			this.ResumeLayout(false);
		}
		#endregion

		private PELDEBEX.Library.Outlook.ctrlRDOCheckedFolderPicker m_picker;
		private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
		private DevExpress.XtraEditors.SimpleButton m_cmdOK;
	}
}
