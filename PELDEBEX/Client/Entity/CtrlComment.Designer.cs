namespace PELDEBEX.Client.Entity
{
    partial class CtrlComment
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.m_txtContent = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtContent.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Location = new System.Drawing.Point(24, 24);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(110, 13);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Additional Information:";
            // 
            // m_txtContent
            // 
            this.m_txtContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_txtContent.Location = new System.Drawing.Point(24, 43);
            this.m_txtContent.Name = "m_txtContent";
            this.m_txtContent.Size = new System.Drawing.Size(710, 366);
            this.m_txtContent.TabIndex = 1;
            // 
            // CtrlComment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_txtContent);
            this.Controls.Add(this.m_lblTitle);
            this.Name = "CtrlComment";
            this.Size = new System.Drawing.Size(758, 497);
            ((System.ComponentModel.ISupportInitialize)(this.m_txtContent.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl m_lblTitle;
        private DevExpress.XtraEditors.MemoEdit m_txtContent;
    }
}
