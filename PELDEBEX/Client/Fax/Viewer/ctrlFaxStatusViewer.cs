/*
 * Shows a fax's status as text beside a fixed bold "Status:" caption. The value label starts empty
 * and is filled only when a caller passes fax event arguments to load. load passes the fax status
 * through Format.getDescription, then through LanguageService.GetString, and shows the result.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Fax;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.Fax.Viewer
{
    /// <summary>
    /// Control showing the status of a fax.
    /// </summary>
    public class ctrlFaxStatusViewer : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Value label: it has AutoSize and an initial width of 0, so it shows nothing until load
        /// sets its text.
        /// </summary>
        private System.Windows.Forms.Label m_txtStatus;
        private System.Windows.Forms.Label m_lblStatus;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ctrlFaxStatusViewer()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the base class handles the child
            // labels added to Controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region public methods
        public void load(NewFaxEventArgs args)
        {
            // A null args or a null args.Fax throws NullReferenceException here, because nothing
            // checks for them.
            m_txtStatus.Text = LanguageService.GetString(Format.getDescription(args.Fax.Status));
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_txtStatus = new System.Windows.Forms.Label();
            this.m_lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.m_txtStatus.AutoSize = true;
            this.m_txtStatus.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_txtStatus.Location = new System.Drawing.Point(86, 36);
            this.m_txtStatus.Name = "m_txtStatus";
            this.m_txtStatus.Size = new System.Drawing.Size(0, 16);
            this.m_txtStatus.TabIndex = 20;
            this.m_lblStatus.AutoSize = true;
            this.m_lblStatus.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.m_lblStatus.Location = new System.Drawing.Point(32, 36);
            this.m_lblStatus.Name = "m_lblStatus";
            this.m_lblStatus.Size = new System.Drawing.Size(43, 16);
            this.m_lblStatus.TabIndex = 19;
            this.m_lblStatus.Text = "Status:";

            this.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.Controls.Add(this.m_txtStatus);
            this.Controls.Add(this.m_lblStatus);
            this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "ctrlFaxStatusViewer";
            this.Size = new System.Drawing.Size(504, 228);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
