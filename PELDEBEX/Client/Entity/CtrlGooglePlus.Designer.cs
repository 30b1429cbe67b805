namespace PELDEBEX.Client.Entity
{
    partial class CtrlGooglePlus
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_lblSeparator = new DevExpress.XtraEditors.LabelControl();
            this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.m_txtAccount = new DevExpress.XtraEditors.TextEdit();
            this.m_lblAccount = new DevExpress.XtraEditors.LabelControl();
            this.m_picLogo = new DevExpress.XtraEditors.PictureEdit();
            this.m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtAccount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picLogo.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 2;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Controls.Add(this.m_lblSeparator, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblTitle, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_txtAccount, 1, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblAccount, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_picLogo, 1, 3);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 4;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 9F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(500, 105);
            this.m_tableLayoutPanel.TabIndex = 0;
            // 
            // m_lblSeparator
            // 
            this.m_tableLayoutPanel.SetColumnSpan(this.m_lblSeparator, 2);
            this.m_lblSeparator.Location = new System.Drawing.Point(3, 23);
            this.m_lblSeparator.Name = "m_lblSeparator";
            this.m_lblSeparator.Size = new System.Drawing.Size(494, 1);
            this.m_lblSeparator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.m_lblSeparator.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.m_lblSeparator.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.m_lblSeparator.TabIndex = 1;
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblTitle.Location = new System.Drawing.Point(3, 3);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(48, 13);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Google+";
            // 
            // m_txtAccount
            // 
            this.m_txtAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_txtAccount.Location = new System.Drawing.Point(103, 32);
            this.m_txtAccount.Name = "m_txtAccount";
            this.m_txtAccount.Size = new System.Drawing.Size(394, 20);
            this.m_txtAccount.TabIndex = 2;
            // 
            // m_lblAccount
            // 
            this.m_lblAccount.Location = new System.Drawing.Point(3, 35);
            this.m_lblAccount.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_lblAccount.Name = "m_lblAccount";
            this.m_lblAccount.Size = new System.Drawing.Size(70, 13);
            this.m_lblAccount.TabIndex = 3;
            this.m_lblAccount.Text = "Account URL:";
            // 
            // m_picLogo
            // 
            this.m_picLogo.EditValue = global::PELDEBEX.Client.Entity.Properties.Resources.google;
            this.m_picLogo.Location = new System.Drawing.Point(376, 62);
            this.m_picLogo.Name = "m_picLogo";
            this.m_picLogo.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_picLogo.Properties.ShowMenu = false;
            this.m_picLogo.Size = new System.Drawing.Size(121, 40);
            this.m_picLogo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_picLogo.TabIndex = 4;
            // 
            // CtrlGooglePlus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlGooglePlus";
            this.Size = new System.Drawing.Size(500, 105);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtAccount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picLogo.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private DevExpress.XtraEditors.LabelControl m_lblTitle;
        private DevExpress.XtraEditors.LabelControl m_lblSeparator;
        private DevExpress.XtraEditors.TextEdit m_txtAccount;
        private DevExpress.XtraEditors.LabelControl m_lblAccount;
        private DevExpress.XtraEditors.PictureEdit m_picLogo;


    }
}
