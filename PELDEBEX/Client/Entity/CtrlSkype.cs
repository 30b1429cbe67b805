/*
 * Lets the user pick or type a Skype account in a combo box and exposes the trimmed text as the
 * control's string Data. InitializeComponent lays out a two-column, four-row grid holding a title,
 * a one-pixel separator line, an account label, the combo box and a logo. On Load, if Skype is
 * enabled in the collaboration config, the control requests the friend list from the Skype client
 * module and fills the combo box with its handles.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Skype.EventArgs;
using PELDEBEX.ServerCluster.IM;

namespace PELDEBEX.Client.Entity
{
    public class CtrlSkype : UIElement<string>
    {
        private IContainer components;
        private TableLayoutPanel m_tableLayoutPanel;
        private DevExpress.XtraEditors.LabelControl m_lblTitle;
        private DevExpress.XtraEditors.LabelControl m_lblSeparator;
        private DevExpress.XtraEditors.LabelControl m_lblAccount;
        private DevExpress.XtraEditors.PictureEdit m_picLogo;
        private DevExpress.XtraEditors.ComboBoxEdit m_cboAccount;

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_lblSeparator = new DevExpress.XtraEditors.LabelControl();
            this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.m_lblAccount = new DevExpress.XtraEditors.LabelControl();
            this.m_picLogo = new DevExpress.XtraEditors.PictureEdit();
            this.m_cboAccount = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_picLogo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboAccount.Properties)).BeginInit();
            this.SuspendLayout();
            //
            // m_tableLayoutPanel
            //
            this.m_tableLayoutPanel.ColumnCount = 2;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100.0F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.m_tableLayoutPanel.Controls.Add(this.m_lblSeparator, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblTitle, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblAccount, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_picLogo, 1, 3);
            this.m_tableLayoutPanel.Controls.Add(this.m_cboAccount, 1, 2);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 4;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20.0F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 9.0F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30.0F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50.0F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(500, 110);
            this.m_tableLayoutPanel.TabIndex = 0;
            //
            // m_lblSeparator
            //
            this.m_lblSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblSeparator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.m_lblSeparator.BorderStyle = BorderStyles.Simple;
            this.m_tableLayoutPanel.SetColumnSpan(this.m_lblSeparator, 2);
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
            this.m_lblTitle.Size = new System.Drawing.Size(35, 13);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Skype";
            //
            // m_lblAccount
            //
            this.m_lblAccount.Location = new System.Drawing.Point(3, 35);
            this.m_lblAccount.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_lblAccount.Name = "m_lblAccount";
            this.m_lblAccount.Size = new System.Drawing.Size(70, 13);
            this.m_lblAccount.TabIndex = 3;
            this.m_lblAccount.Text = "Skype Account:";
            //
            // m_picLogo
            //
            this.m_picLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_picLogo.EditValue = Properties.Resources.skype;
            this.m_picLogo.Location = new System.Drawing.Point(401, 62);
            this.m_picLogo.Name = "m_picLogo";
            this.m_picLogo.Properties.BorderStyle = BorderStyles.NoBorder;
            this.m_picLogo.Properties.ShowMenu = false;
            this.m_picLogo.Size = new System.Drawing.Size(96, 45);
            this.m_picLogo.TabIndex = 4;
            //
            // m_cboAccount
            //
            this.m_cboAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cboAccount.Location = new System.Drawing.Point(103, 32);
            this.m_cboAccount.Name = "m_cboAccount";
            this.m_cboAccount.Properties.Buttons.AddRange(new EditorButton[] {
            new EditorButton(ButtonPredefines.Combo)});
            this.m_cboAccount.Size = new System.Drawing.Size(394, 20);
            this.m_cboAccount.TabIndex = 5;
            //
            // CtrlSkype
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlSkype";
            this.Size = new System.Drawing.Size(500, 110);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_picLogo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboAccount.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        public CtrlSkype()
        {
            components = null;
            InitializeComponent();
            Load += new EventHandler(CtrlSkype_Load);
        }

        #region Properties
        public override string Data
        {
            // A null or empty edit value yields "", so callers never see null; for example, "
            // alice " returns "alice".
            get { return string.IsNullOrEmpty((string)m_cboAccount.EditValue) ? "" : ((string)m_cboAccount.EditValue).Trim(); }
            set { m_cboAccount.EditValue = string.IsNullOrEmpty(value) ? "" : value.Trim(); }
        }
        #endregion

        private void CtrlSkype_Load(object sender, EventArgs e)
        {
            // When Skype is disabled, the control returns early and the drop-down list stays
            // empty.
            if (!Config.Collaboration.instanceOf().getEnable(IMAccountType.Skype)) return;
            FriendListArgs friendListArgs =
                (FriendListArgs)
                Actions.PerformAction("Skype.Modules.SkypeClient", "Skype.SupportedKeys.GetFriendList",
                                      this, null);
            foreach (string accountUserName in friendListArgs.Handles)
                m_cboAccount.Properties.Items.Add(accountUserName);
        }

        public override void SetEnabled(bool isEnabled)
        {
            // Making the box read-only keeps its value visible while blocking edits.
            m_cboAccount.Properties.ReadOnly = !isEnabled;
        }
    }
}
