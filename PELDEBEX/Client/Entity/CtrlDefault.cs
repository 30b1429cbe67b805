/*
 * Shows either a "Set As Default" button or a bold "* Default" label in one 93x20 slot, depending
 * on IsDefault. Pressing the button only raises SetAsDefaultClick. The control never changes
 * IsDefault itself, so a subscriber has to set it to true to swap in the label.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.XtraEditors;

namespace PELDEBEX.Client.Entity
{
    public class CtrlDefault : XtraUserControl
    {
        #region Members

        private bool m_isDefault;

        private DevExpress.XtraEditors.SimpleButton m_cmdSetAsDefault;
        private DevExpress.XtraEditors.LabelControl m_lblDefault;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructor & Destructor

        public CtrlDefault()
		{
			InitializeComponent();

            // Both children sit at (0,0) with the same size. This assignment is what hides the
            // label and leaves only the button showing at startup.
            IsDefault = false;

            m_cmdSetAsDefault.Click +=new EventHandler(m_cmdSetAsDefault_Click);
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
            this.m_cmdSetAsDefault = new DevExpress.XtraEditors.SimpleButton();
            this.m_lblDefault = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            // 
            // m_cmdSetAsDefault
            // 
            this.m_cmdSetAsDefault.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cmdSetAsDefault.Appearance.Options.UseBackColor = true;
            this.m_cmdSetAsDefault.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.m_cmdSetAsDefault.Location = new System.Drawing.Point(0, 0);
            this.m_cmdSetAsDefault.Margin = new System.Windows.Forms.Padding(0);
            this.m_cmdSetAsDefault.Name = "m_cmdSetAsDefault";
            this.m_cmdSetAsDefault.Size = new System.Drawing.Size(93, 20);
            this.m_cmdSetAsDefault.TabIndex = 0;
            this.m_cmdSetAsDefault.Text = "Set As Default";
            // 
            // m_lblDefault
            // 
            this.m_lblDefault.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblDefault.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.m_lblDefault.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.m_lblDefault.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.m_lblDefault.Location = new System.Drawing.Point(0, 0);
            this.m_lblDefault.Margin = new System.Windows.Forms.Padding(0);
            this.m_lblDefault.Name = "m_lblDefault";
            this.m_lblDefault.Size = new System.Drawing.Size(93, 20);
            this.m_lblDefault.TabIndex = 1;
            this.m_lblDefault.Text = "* Default";
            // 
            // CtrlDefault
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_lblDefault);
            this.Controls.Add(this.m_cmdSetAsDefault);
            this.Name = "CtrlDefault";
            this.Size = new System.Drawing.Size(93, 20);
            this.ResumeLayout(false);
        }

        #endregion

        #region Control Event Handlers
        //Create a custom event
        public event EventHandler SetAsDefaultClick;
        private void m_cmdSetAsDefault_Click(object sender, EventArgs e)
        {
            // Raised with this control as sender and null event args, so handlers must not read e.
            // With no subscriber, the click does nothing.
            if (SetAsDefaultClick != null)
                SetAsDefaultClick(this, null);
        }

        #endregion

        #region IGrid Members

        public bool IsDefault
        {
            get
            {
                return m_isDefault; 
            }
            set
            {
                m_isDefault = value;

                // Keep the UI updated
                this.SuspendLayout();
                try
                {
                    // After any assignment, exactly one of the two overlapping children is
                    // visible. The layout suspend and the finally-guarded resume batch both
                    // visibility changes into a single layout pass.
                    if (value)
                    {
                        m_cmdSetAsDefault.Visible = false;
                        m_lblDefault.Visible = true;
                    }
                    else
                    {
                        m_cmdSetAsDefault.Visible = true;
                        m_lblDefault.Visible = false;
                    }
                }
                finally
                {
                    this.ResumeLayout();
                }

            }
        }

        #endregion
    }
}
