/*
 * Modal dialog that lists a given set of EntityRelationType values and lets the user pick one.
 * Each value is wrapped in RelationTypeHelper so the list shows localized text. The OK button sets
 * DialogResult.OK before closing, and the caller then reads RelationType. Button, label and title
 * text follow LanguageService and are refreshed on its language-change event until the form is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using PELDEBEX.ServerCluster.Common;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Language;
using DevExpress.Utils;
using System.Drawing;

namespace PELDEBEX.Library.FormLibrary
{
    public class frmChooseRelationType : XtraForm
    {
        private IList<EntityRelationType> m_types = null;


        public frmChooseRelationType(IList<EntityRelationType> types)
        {           
            

            // Stored before InitializeComponent and InitControls run, because InitControls fills
            // the list from it.
            m_types = types;

            InitializeComponent();

            InitControls();

            InitEvents();
        }

        private void InitControls()
        {
            // Default result, so closing with the Cancel button or the window's close box reports
            // Cancel; only the OK handler overrides it.
            this.DialogResult = DialogResult.Cancel;

            // Items keep the order of the given list.
            foreach (EntityRelationType type in m_types) m_lstTypes.Items.Add(new RelationTypeHelper(type));

            changeUILanguage();
        }

        private void InitEvents()
        {
            this.m_cmdOK.Click += new EventHandler(m_cmdOK_Click);
            this.m_cmdCancel.Click += new EventHandler(m_cmdCancel_Click);

            // The event is static on LanguageService, so it keeps this form reachable until
            // Dispose removes the handler.
            LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);
        }

        void m_cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        void m_cmdOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;

            this.Close();
        }

        /// <summary>
        /// Wrapper whose ToString supplies the list's display text, while Type keeps the enum value
        /// for RelationType.
        /// </summary>
        public class RelationTypeHelper
        {
            public EntityRelationType Type { get; private set; }

            public RelationTypeHelper(EntityRelationType type)
            {
                this.Type = type;
            }

            public override string ToString()
            {
                switch (this.Type)
                {
                    case EntityRelationType.Admin:
                        return LanguageService.GetString("Form.Library.FormLibrary.frmChooseRelationType.EntityRelationType.Admin");
                    case EntityRelationType.Bussiness:
                        return LanguageService.GetString("Form.Library.FormLibrary.frmChooseRelationType.EntityRelationType.Bussiness");
                    case EntityRelationType.Link:
                        return LanguageService.GetString("Form.Library.FormLibrary.frmChooseRelationType.EntityRelationType.Link");
                    case EntityRelationType.Member:
                        return LanguageService.GetString("Form.Library.FormLibrary.frmChooseRelationType.EntityRelationType.Member");
                    // A value without its own resource key shows its enum name.
                    default:
                        return Type.ToString();
                }
            }
        }

        public EntityRelationType RelationType
        {
            get
            {
                // Casts the selected list item back to the wrapper added in InitControls.
                return ((RelationTypeHelper)this.m_lstTypes.SelectedItem).Type;
            }
        }

        void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            // The event may arrive off the UI thread; BeginInvoke queues the refresh on the form's
            // thread without making the raiser wait.
            if (this.InvokeRequired) this.BeginInvoke(new changeUILanguageDlg(this.changeUILanguage));
            else this.changeUILanguage();
        }
        private delegate void changeUILanguageDlg();
        private void changeUILanguage()
        {
            // When the service is disabled, the designer captions stay.
            if (!LanguageService.Enabled) return;

            this.m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");
            this.m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");

            this.Text = LanguageService.GetString("Form.Library.FormLibrary.frmChooseRelationType.Title");

            this.m_lblTitle.Text = LanguageService.GetString("Form.Library.FormLibrary.frmChooseRelationType.Text");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same target and method compares equal, so this removes
                // the handler added in InitEvents.
                LanguageService.OnLanguageChanged -= new LanguageChangedDlg(LanguageService_OnLanguageChanged);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lstTypes = new DevExpress.XtraEditors.ListBoxControl();
            this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_lstTypes)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lstTypes
            // 
            this.m_lstTypes.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.m_lstTypes.Appearance.Options.UseFont = true;
            this.m_lstTypes.Location = new System.Drawing.Point(12, 31);
            this.m_lstTypes.Name = "m_lstTypes";
            this.m_lstTypes.Size = new System.Drawing.Size(225, 95);
            this.m_lstTypes.TabIndex = 1;
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.m_lblTitle.Appearance.Options.UseFont = true;
            this.m_lblTitle.Location = new System.Drawing.Point(12, 12);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(214, 16);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Please choose an entity relation type:";
            // 
            // m_cmdOK
            // 
            this.m_cmdOK.Location = new System.Drawing.Point(36, 132);
            this.m_cmdOK.Name = "m_cmdOK";
            this.m_cmdOK.Size = new System.Drawing.Size(81, 28);
            this.m_cmdOK.TabIndex = 2;
            this.m_cmdOK.Text = "&OK";
            // 
            // m_cmdCancel
            // 
            this.m_cmdCancel.Location = new System.Drawing.Point(132, 132);
            this.m_cmdCancel.Name = "m_cmdCancel";
            this.m_cmdCancel.Size = new System.Drawing.Size(81, 28);
            this.m_cmdCancel.TabIndex = 3;
            this.m_cmdCancel.Text = "&Cancel";
            // 
            // frmChooseRelationType
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(248, 170);
            this.Controls.Add(this.m_cmdCancel);
            this.Controls.Add(this.m_cmdOK);
            this.Controls.Add(this.m_lblTitle);
            this.Controls.Add(this.m_lstTypes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmChooseRelationType";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose Relation Type";
            ((System.ComponentModel.ISupportInitialize)(this.m_lstTypes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private DevExpress.XtraEditors.ListBoxControl m_lstTypes;
        private DevExpress.XtraEditors.LabelControl m_lblTitle;
        private DevExpress.XtraEditors.SimpleButton m_cmdOK;
        private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
