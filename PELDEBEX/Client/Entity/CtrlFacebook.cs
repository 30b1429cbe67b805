/*
 * Edits one account string in a text box, laid out with a title, a separator and a logo image.
 * Data trims on both read and write and turns null or empty into "". SetEnabled makes the text box
 * read-only instead of hiding or disabling it.
 */
using System;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Entity.Properties;
using PELDEBEX.Client.Framework;

namespace PELDEBEX.Client.Entity
{
    public class CtrlFacebook : UIElement<String>
    {
        public CtrlFacebook()
        {
            InitializeComponent();
        }

        public override String Data
        {
            get
            {
                // Empty text is returned as "" without trimming. Whitespace-only text trims to "".
                return string.IsNullOrEmpty(m_txtAccount.Text) ? "" : m_txtAccount.Text.Trim();
            }
            set 
            { 
                m_txtAccount.Text = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public override void SetEnabled(bool isEnabled)
        {
            // Read-only keeps the value visible and selectable while blocking edits.
            m_txtAccount.Properties.ReadOnly = !isEnabled;
        }

 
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
            m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            m_lblSeparator = new DevExpress.XtraEditors.LabelControl();
            m_lblTitle = new DevExpress.XtraEditors.LabelControl();
            m_txtAccount = new DevExpress.XtraEditors.TextEdit();
            m_lblAccount = new DevExpress.XtraEditors.LabelControl();
            m_picLogo = new DevExpress.XtraEditors.PictureEdit();
            m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_txtAccount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(m_picLogo.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            m_tableLayoutPanel.ColumnCount = 2;
            m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            m_tableLayoutPanel.Controls.Add(this.m_lblSeparator, 0, 1);
            m_tableLayoutPanel.Controls.Add(this.m_lblTitle, 0, 0);
            m_tableLayoutPanel.Controls.Add(this.m_txtAccount, 1, 2);
            m_tableLayoutPanel.Controls.Add(this.m_lblAccount, 0, 2);
            m_tableLayoutPanel.Controls.Add(this.m_picLogo, 1, 3);
            m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            m_tableLayoutPanel.RowCount = 4;
            m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 9F));
            m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            m_tableLayoutPanel.Size = new System.Drawing.Size(500, 94);
            m_tableLayoutPanel.TabIndex = 0;
            // 
            // m_lblSeparator
            // 
            this.m_lblSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            |System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblSeparator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.m_lblSeparator.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            m_tableLayoutPanel.SetColumnSpan(this.m_lblSeparator, 2);
            this.m_lblSeparator.Location = new System.Drawing.Point(3, 23);
            this.m_lblSeparator.Name = "m_lblSeparator";
            this.m_lblSeparator.Size = new System.Drawing.Size(494, 1);
            this.m_lblSeparator.TabIndex = 1;
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblTitle.Location = new System.Drawing.Point(3, 3);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(54, 13);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Facebook";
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
            this.m_picLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_picLogo.EditValue = PELDEBEX.Client.Entity.Properties.Resources.facebook;
            this.m_picLogo.Location = new System.Drawing.Point(316, 62);
            this.m_picLogo.Name = "m_picLogo";
            this.m_picLogo.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_picLogo.Properties.ShowMenu = false;
            this.m_picLogo.Size = new System.Drawing.Size(181, 29);
            this.m_picLogo.TabIndex = 4;
            // 
            // CtrlFacebook
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlFacebook";
            this.Size = new System.Drawing.Size(500, 94);
            m_tableLayoutPanel.ResumeLayout(false);
            m_tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(m_txtAccount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(m_picLogo.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private LabelControl m_lblTitle;
        private LabelControl m_lblSeparator;
        private TextEdit m_txtAccount;
        private LabelControl m_lblAccount;
        private PictureEdit m_picLogo;        
    }
}
