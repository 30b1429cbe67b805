/*
 * Shows one business card picture inside a frame image, with a Load button under the picture and a
 * Delete button beside it. The Data setter takes a BusinessCardLong and shows its PictureStream
 * bytes, or the Load button when there are none. Loading a file resizes it to the picture box and
 * marks an already stored card's picture as updated. The Data getter writes whatever is shown back
 * into PictureStream as JPEG bytes. Data must be set before Load is clicked, because the click
 * handler reads m_data.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Entity
{
    public class CtrlBusinessCard : UIElement<BusinessCardLong>
    {
        /// <summary>
        /// The object last given to the Data setter, and the one returned and changed by the
        /// getter.
        /// </summary>
        private BusinessCardLong m_data;

        private TableLayoutPanel m_tableLayoutPanel;
        private DevExpress.XtraEditors.SimpleButton m_cmdDelete;
        private DevExpress.XtraEditors.PanelControl m_pnlCard;
        private PictureBox m_picFrame;
        public PictureBox m_picCard;
        private DevExpress.XtraEditors.SimpleButton m_cmdLoad;
        private OpenFileDialog m_openFileDialog;

        private System.ComponentModel.IContainer components = null;
        public CtrlBusinessCard()
        {
            InitializeComponent();
            InitControls();
            InitEvents();
        }

        #region .. UI ..
        private void InitControls()
        {
            SuspendLayout();
            ResumeLayout();
        }

        #endregion

        #region .. Code ..


        private void InitEvents()
        {
            m_cmdDelete.Click += new EventHandler(m_cmdDelete_Click);
            m_cmdLoad.Click += new EventHandler(m_cmdLoad_Click);
        }

        private void m_cmdLoad_Click(object sender, EventArgs e)
        {
            if (m_openFileDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                string filename = m_openFileDialog.FileName;
                System.Drawing.Image img = System.Drawing.Image.FromFile(filename);
                // Resizes to the picture box size (401x249 from the designer), so the stored
                // picture takes that size.
                img = PELDEBEX.Library.Image.ImageUtils.ResizeImage(img, m_picCard.Width, m_picCard.Height);
                m_picCard.Image = img;
                // m_picCard and m_cmdLoad share the same location and size, so z-order alone
                // decides which one is visible.
                m_picCard.BringToFront();
                // A card with an empty Id has no stored record yet, so its change type is left as
                // it was.
                if (m_data.BusinessCard.Id != Guid.Empty) m_data.PictureChangeType = ChangeType.Updated;
            }     
        }

        public event EventHandler DeleteClicked;
        private void m_cmdDelete_Click(object sender, EventArgs e)
        {
            // Only raises the event; removing the card is up to the subscriber.
            if (DeleteClicked != null) DeleteClicked(this, null);
        }

        public override BusinessCardLong Data
        {
            get
            {
                // With no picture shown, PictureStream is left as the setter received it.
                if (m_picCard.Image == null) return m_data;
                MemoryStream ms = new MemoryStream();
                // Each read re-encodes the shown image as JPEG, so the bytes never match the
                // loaded file exactly.
                m_picCard.Image.Save(ms, ImageFormat.Jpeg);
                ms.Seek(0, SeekOrigin.Begin);
                byte[] data = ms.ToArray();
                m_data.PictureStream = data;
                return m_data;
            }
            set
            {
                m_data = value;
                if (value.PictureStream == null)
                {
                    m_picCard.Image = null;
                    m_cmdLoad.BringToFront();
                }
                else
                {
                    MemoryStream ms = new MemoryStream(value.PictureStream);
                    m_picCard.Image = PELDEBEX.Library.Image.ImageUtils.ResizeImage(System.Drawing.Image.FromStream(ms), m_picCard.Width, m_picCard.Height);
                    m_picCard.BringToFront();
                }
            }
        }
        #endregion


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlBusinessCard));
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_cmdDelete = new DevExpress.XtraEditors.SimpleButton();
            this.m_pnlCard = new DevExpress.XtraEditors.PanelControl();
            this.m_cmdLoad = new DevExpress.XtraEditors.SimpleButton();
            this.m_picCard = new System.Windows.Forms.PictureBox();
            this.m_picFrame = new System.Windows.Forms.PictureBox();
            this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlCard)).BeginInit();
            this.m_pnlCard.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_picCard)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picFrame)).BeginInit();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 3;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 74F));
            this.m_tableLayoutPanel.Controls.Add(this.m_cmdDelete, 2, 0);
            this.m_tableLayoutPanel.Controls.Add(this.m_pnlCard, 1, 0);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 2;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 280F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(638, 300);
            this.m_tableLayoutPanel.TabIndex = 3;
            // 
            // m_cmdDelete
            // 
            this.m_cmdDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cmdDelete.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cmdDelete.Appearance.Options.UseBackColor = true;
            this.m_cmdDelete.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.m_cmdDelete.Image = global::PELDEBEX.Client.Entity.Properties.Resources.subtract;
            this.m_cmdDelete.Location = new System.Drawing.Point(568, 3);
            this.m_cmdDelete.Name = "m_cmdDelete";
            this.m_cmdDelete.Size = new System.Drawing.Size(67, 20);
            this.m_cmdDelete.TabIndex = 2;
            this.m_cmdDelete.Text = "Delete";
            // 
            // m_pnlCard
            // 
            this.m_pnlCard.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.m_pnlCard.Controls.Add(this.m_cmdLoad);
            this.m_pnlCard.Controls.Add(this.m_picCard);
            this.m_pnlCard.Controls.Add(this.m_picFrame);
            this.m_pnlCard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pnlCard.Location = new System.Drawing.Point(100, 0);
            this.m_pnlCard.Margin = new System.Windows.Forms.Padding(0);
            this.m_pnlCard.Name = "m_pnlCard";
            this.m_pnlCard.Size = new System.Drawing.Size(464, 280);
            this.m_pnlCard.TabIndex = 3;
            // 
            // m_cmdLoad
            // 
            this.m_cmdLoad.Image = global::PELDEBEX.Client.Entity.Properties.Resources.business_card;
            this.m_cmdLoad.ImageLocation = DevExpress.XtraEditors.ImageLocation.TopCenter;
            this.m_cmdLoad.Location = new System.Drawing.Point(15, 15);
            this.m_cmdLoad.Margin = new System.Windows.Forms.Padding(0);
            this.m_cmdLoad.Name = "m_cmdLoad";
            this.m_cmdLoad.Size = new System.Drawing.Size(401, 249);
            this.m_cmdLoad.TabIndex = 19;
            this.m_cmdLoad.Text = "Load Picture";
            // 
            // m_picCard
            // 
            this.m_picCard.BackColor = System.Drawing.Color.White;
            this.m_picCard.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_picCard.Location = new System.Drawing.Point(15, 15);
            this.m_picCard.Margin = new System.Windows.Forms.Padding(0);
            this.m_picCard.Name = "m_picCard";
            this.m_picCard.Size = new System.Drawing.Size(401, 249);
            this.m_picCard.TabIndex = 18;
            this.m_picCard.TabStop = false;
            // 
            // m_picFrame
            // 
            this.m_picFrame.Image = ((System.Drawing.Image)(resources.GetObject("m_picFrame.Image")));
            this.m_picFrame.Location = new System.Drawing.Point(0, 0);
            this.m_picFrame.Margin = new System.Windows.Forms.Padding(0);
            this.m_picFrame.Name = "m_picFrame";
            this.m_picFrame.Size = new System.Drawing.Size(432, 280);
            this.m_picFrame.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.m_picFrame.TabIndex = 17;
            this.m_picFrame.TabStop = false;
            // 
            // m_openFileDialog
            // 
            this.m_openFileDialog.Filter = "Pictures (*.bmp;*.emf;*.ico;*.icon;*.jpg;*.jpeg;*.gif;*.png;*.tif;*.tiff;*.wmf)|*." +
                "bmp;*.emf;*.ico;*.icon;*.jpg;*.jpeg;*.gif;*.png;*.tif;*.tiff;*.wmf";
            this.m_openFileDialog.Title = "Choose an Image";
            // 
            // CtrlBusinessCard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlBusinessCard";
            this.Size = new System.Drawing.Size(638, 300);
            this.m_tableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_pnlCard)).EndInit();
            this.m_pnlCard.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_picCard)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_picFrame)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        public override void SetEnabled(bool isEnabled)
        {
            // Disabling hides both buttons but leaves the current picture visible.
            m_cmdLoad.Visible = m_cmdDelete.Visible = isEnabled;
        }
    }
}
