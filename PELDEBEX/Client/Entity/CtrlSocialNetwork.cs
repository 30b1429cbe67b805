/*
 * Gathers five social network strings, each edited by its own child control, into one
 * SocialNetworkData value. InitializeComponent builds a scrollable area holding a one-column,
 * nine-row table, and InitControls then creates the five child editors and places them in the even
 * rows. The Data property maps each string field to and from the matching child's Data, and
 * FocusInput puts focus on the Facebook editor.
 */
using System.ComponentModel;

using DevExpress.XtraEditors;

using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Entity
{
    public class CtrlSocialNetwork : UIElement<SocialNetworkData>
    {
        #region Members

        private DevExpress.XtraEditors.XtraScrollableControl m_xtraScrollableControl;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanelMain;
        private CtrlLinkedIn m_ctrlLinkedIn;
        private CtrlFacebook m_ctrlFacebook;
        private CtrlTwitter m_ctrlTwitter;
        private CtrlSkype m_ctrlSkype;
        private CtrlGooglePlus m_ctrlGooglePlus;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructor & Destructor

        public CtrlSocialNetwork()
        {
            InitializeComponent();
            InitControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void FocusInput()
        {
            m_ctrlFacebook.Focus();
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_xtraScrollableControl = new DevExpress.XtraEditors.XtraScrollableControl();
            this.m_tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.m_xtraScrollableControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_xtraScrollableControl
            // 
            this.m_xtraScrollableControl.Controls.Add(this.m_tableLayoutPanelMain);
            this.m_xtraScrollableControl.AutoScrollMargin = new System.Drawing.Size(0, 24);
            this.m_xtraScrollableControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_xtraScrollableControl.Location = new System.Drawing.Point(0, 0);
            this.m_xtraScrollableControl.Name = "m_xtraScrollableControl";
            this.m_xtraScrollableControl.Size = new System.Drawing.Size(763, 610);
            this.m_xtraScrollableControl.TabIndex = 6;
            // 
            // m_tableLayoutPanelMain
            // 
            this.m_tableLayoutPanelMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tableLayoutPanelMain.AutoScrollMargin = new System.Drawing.Size(0, 24);
            this.m_tableLayoutPanelMain.ColumnCount = 1;
            this.m_tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanelMain.Location = new System.Drawing.Point(24, 24);
            this.m_tableLayoutPanelMain.Margin = new System.Windows.Forms.Padding(0);
            this.m_tableLayoutPanelMain.Name = "m_tableLayoutPanelMain";
            this.m_tableLayoutPanelMain.RowCount = 9;
            this.m_tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 94F));
            this.m_tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.m_tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 94F));
            this.m_tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.m_tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.m_tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.m_tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 98F));
            this.m_tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.m_tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 105F));
            this.m_tableLayoutPanelMain.Size = new System.Drawing.Size(715, 565);
            this.m_tableLayoutPanelMain.TabIndex = 2;
            // 
            // CtrlSocialNetwork
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_xtraScrollableControl);
            this.Name = "CtrlSocialNetwork";
            this.Size = new System.Drawing.Size(763, 610);
            this.m_xtraScrollableControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// Children go in rows 0, 2, 4, 6 and 8 (Facebook, Twitter, Skype, LinkedIn, Google Plus),
        /// and the odd 16px rows are spacers. The row heights 94+16+94+16+110+16+98+16+105 add up
        /// to 565, the table's designed height.
        /// </summary>
        private void InitControls()
        {
            m_ctrlFacebook = new CtrlFacebook();
            m_ctrlFacebook.Dock = System.Windows.Forms.DockStyle.Fill;
            m_tableLayoutPanelMain.Controls.Add(m_ctrlFacebook, 0, 0);

            m_ctrlTwitter = new CtrlTwitter();
            m_ctrlTwitter.Dock = System.Windows.Forms.DockStyle.Fill;
            m_tableLayoutPanelMain.Controls.Add(m_ctrlTwitter, 0, 2);

            m_ctrlSkype = new CtrlSkype();
            m_ctrlSkype.Dock = System.Windows.Forms.DockStyle.Fill;
            m_tableLayoutPanelMain.Controls.Add(m_ctrlSkype, 0, 4);

            m_ctrlLinkedIn = new CtrlLinkedIn();
            m_ctrlLinkedIn.Dock = System.Windows.Forms.DockStyle.Fill;
            m_tableLayoutPanelMain.Controls.Add(m_ctrlLinkedIn, 0, 6);

            m_ctrlGooglePlus = new CtrlGooglePlus();
            m_ctrlGooglePlus.Dock = System.Windows.Forms.DockStyle.Fill;
            m_tableLayoutPanelMain.Controls.Add(m_ctrlGooglePlus, 0, 8);
        }

        #endregion

        #region Overrides

        public override SocialNetworkData Data
        {
            // Builds a new SocialNetworkData on each read, so changing the returned object does
            // not update the editors; it has to be assigned back through the setter.
            get
            {
                return new SocialNetworkData()
                {
                    Facebook = m_ctrlFacebook.Data,
                    Twitter = m_ctrlTwitter.Data,
                    Skype = m_ctrlSkype.Data,
                    LinkedIn = m_ctrlLinkedIn.Data,
                    GooglePlus = m_ctrlGooglePlus.Data
                };
            }
            set
            {
                // value is dereferenced for every field, so assigning null throws
                // NullReferenceException rather than clearing the editors.
                m_ctrlFacebook.Data = value.Facebook;
                m_ctrlTwitter.Data = value.Twitter;
                m_ctrlSkype.Data = value.Skype;
                m_ctrlLinkedIn.Data = value.LinkedIn;
                m_ctrlGooglePlus.Data = value.GooglePlus;
            }
        }

        #endregion
    }

    /// <summary>
    /// Plain holder of one string per network, passed whole to and from CtrlSocialNetwork.Data.
    /// </summary>
    public class SocialNetworkData
    {
        public string Facebook;
        public string Twitter;
        public string Skype;
        public string LinkedIn;
        public string GooglePlus;
    }
}
