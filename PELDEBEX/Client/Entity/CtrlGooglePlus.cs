/*
 * Edits one account URL in a text box. Both reading and writing trim the text, and null or empty
 * input becomes an empty string.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PELDEBEX.Client.Entity
{
    public partial class CtrlGooglePlus : UIElement<string>
    {
        public CtrlGooglePlus():base()
        {
            InitializeComponent();
        }

        #region Implement Abstract Methods

        public override string Data
        {
            get
            {
                return (string.IsNullOrEmpty(m_txtAccount.Text)) ? "" : m_txtAccount.Text.Trim();
            }
            set
            {
                m_txtAccount.Text = (string.IsNullOrEmpty(value)) ? "" : value.Trim();
            }
        }

        public override void SetEnabled(bool isEnabled)
        {
            // The box is made read-only rather than disabled, so the text still shows.
            m_txtAccount.Properties.ReadOnly = !isEnabled;
        }

        #endregion
    }
}
