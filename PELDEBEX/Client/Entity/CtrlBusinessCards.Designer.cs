namespace PELDEBEX.Client.Entity
{
    partial class CtrlBusinessCards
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
            this.m_cmdNew = new DevExpress.XtraEditors.SimpleButton();
            this.m_lblSeparator = new DevExpress.XtraEditors.LabelControl();
            this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.m_tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 1;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Controls.Add(this.m_cmdNew, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblSeparator, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblTitle, 0, 0);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 3;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 9F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(754, 63);
            this.m_tableLayoutPanel.TabIndex = 0;
            // 
            // m_cmdNew
            // 
            this.m_cmdNew.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cmdNew.Appearance.Options.UseBackColor = true;
            this.m_cmdNew.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.m_cmdNew.Image = global::PELDEBEX.Client.Entity.Properties.Resources.add;
            this.m_cmdNew.Location = new System.Drawing.Point(3, 35);
            this.m_cmdNew.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_cmdNew.Name = "m_cmdNew";
            this.m_cmdNew.Size = new System.Drawing.Size(67, 20);
            this.m_cmdNew.TabIndex = 2;
            this.m_cmdNew.Text = "New";
            // 
            // m_lblSeparator
            // 
            this.m_lblSeparator.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.m_lblSeparator.Location = new System.Drawing.Point(3, 23);
            this.m_lblSeparator.Name = "m_lblSeparator";
            this.m_lblSeparator.Size = new System.Drawing.Size(748, 1);
            this.m_lblSeparator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.m_lblSeparator.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.m_lblSeparator.TabIndex = 1;
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblTitle.Location = new System.Drawing.Point(3, 3);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(84, 13);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Business Cards";
            // 
            // CtrlBusinessCards
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlBusinessCards";
            this.Size = new System.Drawing.Size(754, 63);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private DevExpress.XtraEditors.LabelControl m_lblTitle;
        private DevExpress.XtraEditors.SimpleButton m_cmdNew;
        private DevExpress.XtraEditors.LabelControl m_lblSeparator;
    }
}
