/*
 * Hosts the Skype ActiveX control on a form, so other code can reach it through the lazily created
 * singleton Instance and its SkypeInstance property. InitializeComponent creates the control,
 * restores its OcxState from the form's resources between BeginInit and EndInit, and adds it to
 * Controls.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PELDEBEX.Client.Skype
{
    public class frmSkypeContainer : Form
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

        public frmSkypeContainer()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSkypeContainer));
            this.skype = new AxSKYPE4COMLib.AxSkype();
            ((System.ComponentModel.ISupportInitialize)(this.skype)).BeginInit();
            this.SuspendLayout();
            // 
            // skype
            // 
            this.skype.Enabled = true;
            this.skype.Location = new System.Drawing.Point(50, 37);
            this.skype.Name = StringCodec.DecodeBase64("bQBfAHMAawB5AHAAZQBJAG4AcwB0AGEAbgBjAGUA");
            this.skype.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject(StringCodec.DecodeBase64("bQBfAHMAawB5AHAAZQBJAG4AcwB0AGEAbgBjAGUALgBPAGMAeABTAHQAYQB0AGUA"))));
            this.skype.Size = new System.Drawing.Size(192, 192);
            this.skype.TabIndex = 1;
            // 
            // frmSkypeContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.skype);
            this.Name = StringCodec.DecodeBase64("ZgByAG0AUwBrAHkAcABlAEMAbwBuAHQAYQBpAG4AZQByAA==");
            this.Text = StringCodec.DecodeBase64("ZgByAG0AUwBrAHkAcABlAEMAbwBuAHQAYQBpAG4AZQByAA==");
            ((System.ComponentModel.ISupportInitialize)(this.skype)).EndInit();
            this.ResumeLayout(false);
        }

        #region 

        private AxSKYPE4COMLib.AxSkype skype;
        private static readonly object _syncObj = new object();
        private static frmSkypeContainer _instance;

        public static frmSkypeContainer Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncObj)
                    {
                        // Checked again inside the lock so two threads racing past the outer check
                        // create only one form.
                        if (_instance == null)
                            _instance = new frmSkypeContainer();
                    }
                }
                return _instance;
            }
        }

        public AxSKYPE4COMLib.AxSkype SkypeInstance
        {
            get { return skype; }
        }

        #endregion


    }
}
