namespace PELDEBEX.Client.Entity
{
    partial class CtrlAddress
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_cboType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_cboState = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_lblState = new DevExpress.XtraEditors.LabelControl();
            this.m_lblStreet1 = new DevExpress.XtraEditors.LabelControl();
            this.m_txtStreet1 = new DevExpress.XtraEditors.TextEdit();
            this.m_txtStreet2 = new DevExpress.XtraEditors.TextEdit();
            this.m_lblZipCode = new DevExpress.XtraEditors.LabelControl();
            this.m_txtZipCode = new DevExpress.XtraEditors.TextEdit();
            this.m_lblStreet2 = new DevExpress.XtraEditors.LabelControl();
            this.m_lblCity = new DevExpress.XtraEditors.LabelControl();
            this.m_txtCity = new DevExpress.XtraEditors.TextEdit();
            this.m_lblCountry = new DevExpress.XtraEditors.LabelControl();
            this.m_cboCountry = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_lblSeparator = new DevExpress.XtraEditors.LabelControl();
            this.m_tableLayoutPanelFirstRow = new System.Windows.Forms.TableLayoutPanel();
            this.m_cmdDelete = new DevExpress.XtraEditors.SimpleButton();
            this.m_txtContent = new DevExpress.XtraEditors.MemoEdit();
            this.m_picValidated = new System.Windows.Forms.PictureBox();
            this.m_dxErrorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider(this.components);
            this.m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboState.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtStreet1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtStreet2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtZipCode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtCity.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboCountry.Properties)).BeginInit();
            this.m_tableLayoutPanelFirstRow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtContent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picValidated)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dxErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 5;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.m_tableLayoutPanel.Controls.Add(this.m_cboType, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_cboState, 4, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblState, 3, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblStreet1, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_txtStreet1, 1, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_txtStreet2, 1, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblZipCode, 3, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_txtZipCode, 4, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblStreet2, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblCity, 0, 3);
            this.m_tableLayoutPanel.Controls.Add(this.m_txtCity, 1, 3);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblCountry, 3, 3);
            this.m_tableLayoutPanel.Controls.Add(this.m_cboCountry, 4, 3);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblSeparator, 0, 4);
            this.m_tableLayoutPanel.Controls.Add(this.m_tableLayoutPanelFirstRow, 1, 0);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 5;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 9F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(727, 121);
            this.m_tableLayoutPanel.TabIndex = 2;
            // 
            // m_cboType
            // 
            this.m_cboType.Location = new System.Drawing.Point(2, 4);
            this.m_cboType.Margin = new System.Windows.Forms.Padding(2, 4, 3, 3);
            this.m_cboType.Name = "m_cboType";
            this.m_cboType.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cboType.Properties.Appearance.Options.UseBackColor = true;
            this.m_cboType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_cboType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_cboType.Size = new System.Drawing.Size(94, 18);
            this.m_cboType.TabIndex = 0;
            // 
            // m_cboState
            // 
            this.m_cboState.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cboState.Location = new System.Drawing.Point(482, 31);
            this.m_cboState.Name = "m_cboState";
            this.m_cboState.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_cboState.Size = new System.Drawing.Size(242, 20);
            this.m_cboState.TabIndex = 8;
            // 
            // m_lblState
            // 
            this.m_lblState.Location = new System.Drawing.Point(382, 34);
            this.m_lblState.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_lblState.Name = "m_lblState";
            this.m_lblState.Size = new System.Drawing.Size(75, 13);
            this.m_lblState.TabIndex = 7;
            this.m_lblState.Text = "State/Province:";
            // 
            // m_lblStreet1
            // 
            this.m_lblStreet1.Location = new System.Drawing.Point(3, 34);
            this.m_lblStreet1.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_lblStreet1.Name = "m_lblStreet1";
            this.m_lblStreet1.Size = new System.Drawing.Size(43, 13);
            this.m_lblStreet1.TabIndex = 1;
            this.m_lblStreet1.Text = "Street 1:";
            // 
            // m_txtStreet1
            // 
            this.m_txtStreet1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_txtStreet1.EditValue = "";
            this.m_txtStreet1.Location = new System.Drawing.Point(103, 31);
            this.m_txtStreet1.Name = "m_txtStreet1";
            this.m_txtStreet1.Size = new System.Drawing.Size(241, 20);
            this.m_txtStreet1.TabIndex = 2;
            // 
            // m_txtStreet2
            // 
            this.m_txtStreet2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_txtStreet2.Location = new System.Drawing.Point(103, 59);
            this.m_txtStreet2.Name = "m_txtStreet2";
            this.m_txtStreet2.Size = new System.Drawing.Size(241, 20);
            this.m_txtStreet2.TabIndex = 4;
            // 
            // m_lblZipCode
            // 
            this.m_lblZipCode.Location = new System.Drawing.Point(382, 62);
            this.m_lblZipCode.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_lblZipCode.Name = "m_lblZipCode";
            this.m_lblZipCode.Size = new System.Drawing.Size(81, 13);
            this.m_lblZipCode.TabIndex = 9;
            this.m_lblZipCode.Text = "ZIP/Postal Code:";
            // 
            // m_txtZipCode
            // 
            this.m_txtZipCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_txtZipCode.Location = new System.Drawing.Point(482, 59);
            this.m_txtZipCode.Name = "m_txtZipCode";
            this.m_txtZipCode.Size = new System.Drawing.Size(242, 20);
            this.m_txtZipCode.TabIndex = 10;
            // 
            // m_lblStreet2
            // 
            this.m_lblStreet2.Location = new System.Drawing.Point(3, 59);
            this.m_lblStreet2.Name = "m_lblStreet2";
            this.m_lblStreet2.Size = new System.Drawing.Size(43, 13);
            this.m_lblStreet2.TabIndex = 3;
            this.m_lblStreet2.Text = "Street 2:";
            // 
            // m_lblCity
            // 
            this.m_lblCity.Location = new System.Drawing.Point(3, 90);
            this.m_lblCity.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_lblCity.Name = "m_lblCity";
            this.m_lblCity.Size = new System.Drawing.Size(23, 13);
            this.m_lblCity.TabIndex = 5;
            this.m_lblCity.Text = "City:";
            // 
            // m_txtCity
            // 
            this.m_txtCity.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_txtCity.Location = new System.Drawing.Point(103, 87);
            this.m_txtCity.Name = "m_txtCity";
            this.m_txtCity.Size = new System.Drawing.Size(241, 20);
            this.m_txtCity.TabIndex = 6;
            // 
            // m_lblCountry
            // 
            this.m_lblCountry.Location = new System.Drawing.Point(382, 90);
            this.m_lblCountry.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_lblCountry.Name = "m_lblCountry";
            this.m_lblCountry.Size = new System.Drawing.Size(43, 13);
            this.m_lblCountry.TabIndex = 11;
            this.m_lblCountry.Text = "Country:";
            // 
            // m_cboCountry
            // 
            this.m_cboCountry.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cboCountry.Location = new System.Drawing.Point(482, 87);
            this.m_cboCountry.Name = "m_cboCountry";
            this.m_cboCountry.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_cboCountry.Size = new System.Drawing.Size(242, 20);
            this.m_cboCountry.TabIndex = 12;
            // 
            // m_lblSeparator
            // 
            this.m_lblSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblSeparator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.m_lblSeparator.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.m_tableLayoutPanel.SetColumnSpan(this.m_lblSeparator, 5);
            this.m_lblSeparator.Location = new System.Drawing.Point(3, 115);
            this.m_lblSeparator.Name = "m_lblSeparator";
            this.m_lblSeparator.Size = new System.Drawing.Size(721, 1);
            this.m_lblSeparator.TabIndex = 26;
            // 
            // m_tableLayoutPanelFirstRow
            // 
            this.m_tableLayoutPanelFirstRow.ColumnCount = 5;
            this.m_tableLayoutPanel.SetColumnSpan(this.m_tableLayoutPanelFirstRow, 4);
            this.m_tableLayoutPanelFirstRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanelFirstRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.m_tableLayoutPanelFirstRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            this.m_tableLayoutPanelFirstRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 74F));
            this.m_tableLayoutPanelFirstRow.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.m_tableLayoutPanelFirstRow.Controls.Add(this.m_cmdDelete, 3, 0);
            this.m_tableLayoutPanelFirstRow.Controls.Add(this.m_txtContent, 0, 0);
            this.m_tableLayoutPanelFirstRow.Controls.Add(this.m_picValidated, 2, 0);
            this.m_tableLayoutPanelFirstRow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanelFirstRow.Location = new System.Drawing.Point(100, 0);
            this.m_tableLayoutPanelFirstRow.Margin = new System.Windows.Forms.Padding(0);
            this.m_tableLayoutPanelFirstRow.Name = "m_tableLayoutPanelFirstRow";
            this.m_tableLayoutPanelFirstRow.RowCount = 1;
            this.m_tableLayoutPanelFirstRow.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanelFirstRow.Size = new System.Drawing.Size(627, 28);
            this.m_tableLayoutPanelFirstRow.TabIndex = 32;
            // 
            // m_cmdDelete
            // 
            this.m_cmdDelete.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cmdDelete.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cmdDelete.Appearance.Options.UseBackColor = true;
            this.m_cmdDelete.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.m_cmdDelete.Image = global::PELDEBEX.Client.Entity.Properties.Resources.subtract;
            this.m_cmdDelete.Location = new System.Drawing.Point(456, 3);
            this.m_cmdDelete.Name = "m_cmdDelete";
            this.m_cmdDelete.Size = new System.Drawing.Size(68, 20);
            this.m_cmdDelete.TabIndex = 1;
            this.m_cmdDelete.Text = "Delete";
            // 
            // m_txtContent
            // 
            this.m_txtContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_txtContent.Location = new System.Drawing.Point(3, 3);
            this.m_txtContent.Name = "m_txtContent";
            this.m_txtContent.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.m_txtContent.Size = new System.Drawing.Size(417, 22);
            this.m_txtContent.TabIndex = 2;
            // 
            // m_picValidated
            // 
            this.m_picValidated.Image = global::PELDEBEX.Client.Entity.Properties.Resources.checkmark;
            this.m_picValidated.Location = new System.Drawing.Point(434, 6);
            this.m_picValidated.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.m_picValidated.Name = "m_picValidated";
            this.m_picValidated.Size = new System.Drawing.Size(16, 16);
            this.m_picValidated.TabIndex = 3;
            this.m_picValidated.TabStop = false;
            // 
            // m_dxErrorProvider
            // 
            this.m_dxErrorProvider.ContainerControl = this;
            // 
            // CtrlAddress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Name = "CtrlAddress";
            this.Size = new System.Drawing.Size(727, 121);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboState.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtStreet1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtStreet2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtZipCode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_txtCity.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboCountry.Properties)).EndInit();
            this.m_tableLayoutPanelFirstRow.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_txtContent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picValidated)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_dxErrorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private DevExpress.XtraEditors.ComboBoxEdit m_cboState;
        private DevExpress.XtraEditors.LabelControl m_lblState;
        private DevExpress.XtraEditors.LabelControl m_lblStreet1;
        private DevExpress.XtraEditors.TextEdit m_txtStreet1;
        private DevExpress.XtraEditors.TextEdit m_txtStreet2;
        private DevExpress.XtraEditors.LabelControl m_lblZipCode;
        private DevExpress.XtraEditors.TextEdit m_txtZipCode;
        private DevExpress.XtraEditors.LabelControl m_lblStreet2;
        private DevExpress.XtraEditors.LabelControl m_lblCity;
        private DevExpress.XtraEditors.TextEdit m_txtCity;
        private DevExpress.XtraEditors.LabelControl m_lblCountry;
        private DevExpress.XtraEditors.ComboBoxEdit m_cboCountry;
        private DevExpress.XtraEditors.LabelControl m_lblSeparator;
        private DevExpress.XtraEditors.SimpleButton m_cmdDelete;
        private DevExpress.XtraEditors.ComboBoxEdit m_cboType;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelFirstRow;
        private DevExpress.XtraEditors.MemoEdit m_txtContent;
        private System.Windows.Forms.PictureBox m_picValidated;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider m_dxErrorProvider;
    }
}
