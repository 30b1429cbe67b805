/*
 * Shows an error in a small dialog with an icon, a title line, a read-only scrollable details box
 * and an OK button that closes it. Callers set the write-only Title and Details and show the form
 * through ShowError, either modally over an owner or modelessly without one.
 */
using System;
using System.Windows.Forms;

namespace PELDEBEX.Client.Framework 
{
	public class frmError : DevExpress.XtraEditors.XtraForm
	{
        private DevExpress.XtraEditors.MemoEdit m_txtDetails;
        private DevExpress.XtraEditors.SimpleButton m_cmdOK;
        private DevExpress.XtraEditors.LabelControl m_lblTitle;
        private System.Windows.Forms.PictureBox m_picIcon;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public frmError()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// OK closes the form; AcceptButton also maps Enter to it.
			m_cmdOK.Click += new EventHandler(m_cmdOK_Click);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.m_txtDetails = new DevExpress.XtraEditors.MemoEdit();
			this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
			this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
			this.m_picIcon = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.m_txtDetails.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_picIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// m_txtDetails
			// 
			this.m_txtDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_txtDetails.Location = new System.Drawing.Point(12, 56);
			this.m_txtDetails.Name = "m_txtDetails";
			this.m_txtDetails.Properties.Appearance.BackColor = System.Drawing.Color.White;
			this.m_txtDetails.Properties.Appearance.Options.UseBackColor = true;
			this.m_txtDetails.Properties.ReadOnly = true;
			this.m_txtDetails.Properties.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.m_txtDetails.Properties.WordWrap = false;
			this.m_txtDetails.Size = new System.Drawing.Size(388, 96);
			this.m_txtDetails.TabIndex = 1;
			// 
			// m_cmdOK
			// 
			this.m_cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_cmdOK.Location = new System.Drawing.Point(167, 164);
			this.m_cmdOK.Name = "m_cmdOK";
			this.m_cmdOK.Size = new System.Drawing.Size(81, 24);
			this.m_cmdOK.TabIndex = 2;
			this.m_cmdOK.Text = "&OK";
			// 
			// m_lblTitle
			// 
			this.m_lblTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.m_lblTitle.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
			this.m_lblTitle.Location = new System.Drawing.Point(56, 12);
			this.m_lblTitle.Name = "m_lblTitle";
			this.m_lblTitle.Size = new System.Drawing.Size(344, 32);
			this.m_lblTitle.TabIndex = 0;
			this.m_lblTitle.Text = "An error occurred, please check the log file for more details!";
			// 
			// m_picIcon
			// 
			this.m_picIcon.ErrorImage = null;
			this.m_picIcon.Image = global::PELDEBEX.Client.Framework.Properties.Resources.error;
			this.m_picIcon.InitialImage = null;
			this.m_picIcon.Location = new System.Drawing.Point(12, 12);
			this.m_picIcon.Name = "m_picIcon";
			this.m_picIcon.Size = new System.Drawing.Size(32, 32);
			this.m_picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_picIcon.TabIndex = 3;
			this.m_picIcon.TabStop = false;
			// 
			// frmError
			// 
			this.AcceptButton = this.m_cmdOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(412, 200);
			this.Controls.Add(this.m_picIcon);
			this.Controls.Add(this.m_lblTitle);
			this.Controls.Add(this.m_cmdOK);
			this.Controls.Add(this.m_txtDetails);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmError";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Unknown Error";
			((System.ComponentModel.ISupportInitialize)(this.m_txtDetails.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_picIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		public string Title
		{
			set { this.m_lblTitle.Text = value; }
		}

		public string Details
		{
			set { this.m_txtDetails.Text = value; }
		}

		#region Handler

		private void m_cmdOK_Click(object sender, EventArgs e)
		{
			Close();
		}


		#endregion
       
        public static System.Windows.Forms.DialogResult ShowError(IWin32Window owner, string title, string details)
        {
            // The using disposes the form once ShowDialog returns, because Windows Forms does not
            // dispose a modal form when it closes.
            using (frmError frmErr = new frmError())
            {
                frmErr.Title = title;
                frmErr.Details = details;

                return frmErr.ShowDialog(owner);
            }
        }

        public static void ShowError(string title, string details)
        {
            frmError frmErr = new frmError();
            frmErr.Title = title;
            frmErr.Details = details;

            // Returns at once without an owner; Windows Forms disposes a modeless form when it is
            // closed.
            frmErr.Show();

        }
	}
}
