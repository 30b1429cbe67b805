/*
 * Edits one photo record. Clicking the icon button picks an image file, which is scaled to the
 * picture box and shown; clicking the shown picture deletes it after a confirmation. The button
 * and the picture box both fill the control, so whichever was last brought to front is the one
 * seen and clicked. The Data setter loads a PhotoLong and displays its bytes, and the getter
 * writes the current image back as JPEG. Both click handlers read m_data, so Data must be assigned
 * before the user interacts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Property;

using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.Image;

namespace PELDEBEX.Client.Entity
{
    public class CtrlPhoto : UIElement<PhotoLong>
    {
        #region Members

        private System.Windows.Forms.PictureBox m_picPhoto;
        private DevExpress.XtraEditors.SimpleButton m_cmdLoad;
        private System.Windows.Forms.OpenFileDialog m_openFileDialog;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// PictureChangeType records the pending change. It is Insert when the setter builds the
        /// record from null, Update after an image is loaded for a record whose Photo.Id is not
        /// Guid.Empty, and Delete after the image of a non-Insert record is removed.
        /// </summary>
        private PhotoLong m_data;

        #endregion

        #region Constructor & Destructor

        public CtrlPhoto()
        {
            InitializeComponent();
            InitControls();
            InitEvents();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.m_cmdLoad = new DevExpress.XtraEditors.SimpleButton();
            this.m_picPhoto = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_picPhoto)).BeginInit();
            this.SuspendLayout();
            // 
            // m_openFileDialog
            // 
            this.m_openFileDialog.Filter = "Pictures (*.bmp;*.emf;*.ico;*.icon;*.jpg;*.jpeg;*.gif;*.png;*.tif;*.tiff;*.wmf)|*.bmp;*.emf;*.ico;*.icon;*.jpg;*.jpeg;*.gif;*.png;*.tif;*.tiff;*.wmf";
            this.m_openFileDialog.Title = "Choose an Image";
            // 
            // m_cmdLoad
            // 
            this.m_cmdLoad.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_cmdLoad.Image = global::PELDEBEX.Client.Entity.Properties.Resources.photo;
            this.m_cmdLoad.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.m_cmdLoad.Location = new System.Drawing.Point(0, 0);
            this.m_cmdLoad.Margin = new System.Windows.Forms.Padding(0);
            this.m_cmdLoad.Name = "m_cmdLoad";
            this.m_cmdLoad.Size = new System.Drawing.Size(129, 174);
            this.m_cmdLoad.TabIndex = 15;
            // 
            // m_picPhoto
            // 
            this.m_picPhoto.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_picPhoto.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_picPhoto.Location = new System.Drawing.Point(0, 0);
            this.m_picPhoto.Margin = new System.Windows.Forms.Padding(0);
            this.m_picPhoto.Name = "m_picPhoto";
            this.m_picPhoto.Size = new System.Drawing.Size(129, 174);
            this.m_picPhoto.TabIndex = 14;
            this.m_picPhoto.TabStop = false;
            // 
            // CtrlPhoto
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_cmdLoad);
            this.Controls.Add(this.m_picPhoto);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlPhoto";
            this.Size = new System.Drawing.Size(129, 174);
            ((System.ComponentModel.ISupportInitialize)(this.m_picPhoto)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Member Functions

        private void InitControls()
        {
            this.SuspendLayout();
            this.ResumeLayout();
        }

        private void InitEvents()
        {
            m_cmdLoad.Click += m_cmdLoad_Click;
            m_picPhoto.Click += m_picPhoto_Click;
        }

        void m_picPhoto_Click(object sender, EventArgs e)
        {
            if (m_picPhoto.Image != null)
            {
                if (PELDEBEXMessageBox.Show(this, "Delete picture?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    m_picPhoto.Image.Dispose();
                    m_picPhoto.Image = null;

                    // Bring Load Button To Front
                    m_cmdLoad.BringToFront();

                    // An Insert record keeps its type, which makes the Data getter return null
                    // once its image is gone.
                    if (m_data.PictureChangeType != ChangeType.Insert)
                        m_data.PictureChangeType = ChangeType.Delete;
                }
            }
            
        }
        
        void m_cmdLoad_Click(object sender, EventArgs e)
        {
            if (m_openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                string imageFilePath = m_openFileDialog.FileName;
                Image image = Image.FromFile(imageFilePath);

                // The image is scaled to the box's current size (129x174 as designed). When
                // Photo.Id is Guid.Empty the change type is left as it is, so a record set from
                // null stays Insert.
                image = ImageUtils.ResizeImage(image, m_picPhoto.Width, m_picPhoto.Height);

                m_picPhoto.Image = image;
                m_picPhoto.BringToFront();

                if (m_data.Photo.Id != Guid.Empty)
                    m_data.PictureChangeType = ChangeType.Update;
            }
        }

        #endregion

        #region IGrid Members

        public override PhotoLong Data
        {
            get
            {
                // Trace: Data is set to null, which creates an Insert record; the user loads and
                // then deletes an image. With no image and Insert, the getter returns null; any
                // other record is returned with its PictureStream untouched.
                if(m_picPhoto.Image == null)
                {
                    if (m_data.PictureChangeType == ChangeType.Insert)
                        return null;
                    return m_data;
                }
                MemoryStream stream = new MemoryStream();
                // The displayed, already resized image is re-encoded as JPEG on every read, so
                // PictureStream holds what the user sees rather than the original file bytes.
                m_picPhoto.Image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                stream.Seek(0, SeekOrigin.Begin);
                byte[] data = stream.ToArray();
                m_data.PictureStream = data;

                return m_data;
            }
            set
            {
                if(value == null)
                {
                    value = new PhotoLong() { Photo = new Photo(), PictureChangeType = ChangeType.Insert };
                }
                m_data = value;

                if (value.PictureStream == null)
                {
                    m_picPhoto.Image = null;
                    m_cmdLoad.BringToFront();
                    return;
                }

                MemoryStream ms = new MemoryStream(value.PictureStream);
                m_picPhoto.Image = ImageUtils.ResizeImage(Image.FromStream(ms), m_picPhoto.Width, m_picPhoto.Height);

                m_picPhoto.BringToFront();
            }
        }

        /// <summary>
        /// Only hides the load button; the picture stays clickable, so deletion is still offered.
        /// </summary>
        public override void SetEnabled(bool isEnabled)
        {
            m_cmdLoad.Visible = isEnabled;
        }

        #endregion
    }
}
