namespace PELDEBEX.Client.Note.Viewer
{
    partial class ctrlNoteViewer
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code
        /// <summary> 
        /// Designer에서 지원하는 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_lblCreationDate = new DevExpress.XtraEditors.LabelControl();
            this.m_txtCreationDate = new DevExpress.XtraEditors.LabelControl();
            this.m_pnlViewer = new DevExpress.XtraEditors.PanelControl();
            this.m_pnlFooter = new DevExpress.XtraEditors.PanelControl();

            this.m_ctrlHtmlEditor = new PELDEBEX.Library.Editor.SimpleEditor();

            ((System.ComponentModel.ISupportInitialize)(this.m_pnlViewer)).BeginInit();
            this.m_pnlViewer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlFooter)).BeginInit();
            this.m_pnlFooter.SuspendLayout();


            this.SuspendLayout();
            // 
            // m_lblCreationDate
            // 
            this.m_lblCreationDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblCreationDate.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblCreationDate.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_lblCreationDate.Appearance.Options.UseFont = true;
            this.m_lblCreationDate.Appearance.Options.UseForeColor = true;
            this.m_lblCreationDate.Location = new System.Drawing.Point(250, 9);
            this.m_lblCreationDate.Name = "m_lblCreationDate";
            this.m_lblCreationDate.Size = new System.Drawing.Size(48, 13);
            this.m_lblCreationDate.TabIndex = 3;
            this.m_lblCreationDate.Text = "Created:";
            // 
            // m_txtCreationDate
            // 
            this.m_txtCreationDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtCreationDate.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_txtCreationDate.Appearance.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_txtCreationDate.Appearance.Options.UseFont = true;
            this.m_txtCreationDate.Appearance.Options.UseForeColor = true;
            this.m_txtCreationDate.Location = new System.Drawing.Point(310, 9);
            this.m_txtCreationDate.Name = "m_txtCreationDate";
            this.m_txtCreationDate.Size = new System.Drawing.Size(108, 13);
            this.m_txtCreationDate.TabIndex = 4;
            this.m_txtCreationDate.Text = "3 Hours 16 Minutes";
            // 
            // m_pnlViewer
            // 
            this.m_pnlViewer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlViewer.Controls.Add(this.m_ctrlHtmlEditor);
            this.m_pnlViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlViewer.Location = new System.Drawing.Point(0, 0);
            this.m_pnlViewer.Name = "m_pnlViewer";
            this.m_pnlViewer.Size = new System.Drawing.Size(454, 203);
            this.m_pnlViewer.TabIndex = 0;
            // 
            // m_pnlFooter
            // 
            this.m_pnlFooter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlFooter.Controls.Add(this.m_lblCreationDate);
            this.m_pnlFooter.Controls.Add(this.m_txtCreationDate);
            this.m_pnlFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_pnlFooter.Location = new System.Drawing.Point(0, 203);
            this.m_pnlFooter.Name = "m_pnlFooter";
            this.m_pnlFooter.Size = new System.Drawing.Size(454, 25);
            this.m_pnlFooter.TabIndex = 2;

            // m_ctrlHtmlEditor
            // 
            this.m_ctrlHtmlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ctrlHtmlEditor.Html = "<html><head></head><body></body></html>";
            this.m_ctrlHtmlEditor.Location = new System.Drawing.Point(0, 0);
            this.m_ctrlHtmlEditor.Name = "m_ctrlHtmlEditor";
            this.m_ctrlHtmlEditor.ReadOnly = true;
            this.m_ctrlHtmlEditor.Size = new System.Drawing.Size(454, 203);
            this.m_ctrlHtmlEditor.TabIndex = 0;
            // 
            // ctrlNoteViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_pnlViewer);
            this.Controls.Add(this.m_pnlFooter);
            this.Name = "ctrlNoteViewer";
            this.Size = new System.Drawing.Size(454, 228);
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlViewer)).EndInit();
            this.m_pnlViewer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlFooter)).EndInit();
            this.m_pnlFooter.ResumeLayout(false);
            this.m_pnlFooter.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private DevExpress.XtraEditors.LabelControl m_lblCreationDate;
        private DevExpress.XtraEditors.PanelControl m_pnlFooter;
        private DevExpress.XtraEditors.PanelControl m_pnlViewer;
        private DevExpress.XtraEditors.LabelControl m_txtCreationDate;
        private PELDEBEX.Library.Editor.SimpleEditor m_ctrlHtmlEditor;
    }
}
