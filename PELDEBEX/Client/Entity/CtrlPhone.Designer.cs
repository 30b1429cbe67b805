namespace PELDEBEX.Client.Entity
{
    partial class CtrlPhone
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_cmdDelete = new DevExpress.XtraEditors.SimpleButton();
            this.m_txtContent = new DevExpress.XtraEditors.TextEdit();
            this.m_cboType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_cmdEdit = new DevExpress.XtraEditors.SimpleButton();
            this.m_picValidated = new System.Windows.Forms.PictureBox();
            this.m_dxErrorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider(this.components);
            this.m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtContent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picValidated)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dxErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 6;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 74F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.m_tableLayoutPanel.Controls.Add(this.m_cmdDelete, 4, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_txtContent, 1, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_cboType, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_cmdEdit, 3, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_picValidated, 2, 0);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(4);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 1;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(606, 28);
            this.m_tableLayoutPanel.TabIndex = 2;
            // 
            // m_cmdDelete
            // 
            this.m_cmdDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cmdDelete.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cmdDelete.Appearance.Options.UseBackColor = true;
            this.m_cmdDelete.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.m_cmdDelete.Image = global::PELDEBEX.Client.Entity.Properties.Resources.subtract;
            this.m_cmdDelete.Location = new System.Drawing.Point(436, 3);
            this.m_cmdDelete.Name = "m_cmdDelete";
            this.m_cmdDelete.Size = new System.Drawing.Size(67, 20);
            this.m_cmdDelete.TabIndex = 2;
            this.m_cmdDelete.Text = "Delete";
            // 
            // m_txtContent
            // 
            this.m_txtContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_txtContent.Location = new System.Drawing.Point(143, 3);
            this.m_txtContent.Name = "m_txtContent";
            this.m_txtContent.Size = new System.Drawing.Size(238, 20);
            this.m_txtContent.TabIndex = 1;
            // 
            // m_cboType
            // 
            this.m_cboType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cboType.EditValue = "Home:";
            this.m_cboType.Location = new System.Drawing.Point(2, 4);
            this.m_cboType.Margin = new System.Windows.Forms.Padding(2, 4, 3, 3);
            this.m_cboType.Name = "m_cboType";
            this.m_cboType.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cboType.Properties.Appearance.Options.UseBackColor = true;
            this.m_cboType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_cboType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_cboType.Size = new System.Drawing.Size(135, 18);
            this.m_cboType.TabIndex = 0;
            // 
            // m_cmdEdit
            // 
            this.m_cmdEdit.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cmdEdit.Appearance.Options.UseBackColor = true;
            this.m_cmdEdit.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.m_cmdEdit.Image = global::PELDEBEX.Client.Entity.Properties.Resources.edit;
            this.m_cmdEdit.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.m_cmdEdit.Location = new System.Drawing.Point(409, 3);
            this.m_cmdEdit.Name = "m_cmdEdit";
            this.m_cmdEdit.Size = new System.Drawing.Size(20, 20);
            this.m_cmdEdit.TabIndex = 3;
            this.m_cmdEdit.Text = "...";
            // 
            // m_picValidated
            // 
            this.m_picValidated.Image = global::PELDEBEX.Client.Entity.Properties.Resources.checkmark;
            this.m_picValidated.Location = new System.Drawing.Point(387, 6);
            this.m_picValidated.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.m_picValidated.Name = "m_picValidated";
            this.m_picValidated.Size = new System.Drawing.Size(16, 16);
            this.m_picValidated.TabIndex = 4;
            this.m_picValidated.TabStop = false;
            // 
            // m_dxErrorProvider
            // 
            this.m_dxErrorProvider.ContainerControl = this;
            // 
            // CtrlPhone
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlPhone";
            this.Size = new System.Drawing.Size(606, 28);
            this.m_tableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_txtContent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picValidated)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dxErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private DevExpress.XtraEditors.SimpleButton m_cmdDelete;
        private DevExpress.XtraEditors.TextEdit m_txtContent;
        private DevExpress.XtraEditors.ComboBoxEdit m_cboType;
        private DevExpress.XtraEditors.SimpleButton m_cmdEdit;
        private System.Windows.Forms.PictureBox m_picValidated;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider m_dxErrorProvider;
    }
}
