/*
 * Shows a single account URL field as a string-valued UI element, with the designer part building
 * the layout and logo. Data trims on both read and write, so callers get "" instead of null.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms;

using PELDEBEX.Client.Common;
using PELDEBEX.Client.Library;
using PELDEBEX.Client.MetaData;
using PELDEBEX.Client.Library.ResourceHelper;
using PELDEBEX.Client.Library.ResourceItem;
using PELDEBEX.Client.Library.ResourceLibrary;


namespace PELDEBEX.Client.Entity {
    public partial class CtrlLinkedIn : UIElement<string> {

        #region Constructor 

        public CtrlLinkedIn() {
            InitializeComponent();
        }
        #endregion

        #region Property
        public override string Data {

            get {
                // Whitespace-only text such as "   " passes the empty check, then trims to "".
                return string.IsNullOrEmpty(m_txtAccount.Text) ? "" : m_txtAccount.Text.Trim();
            }
            set {
                m_txtAccount.Text = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }
        #endregion

        #region Public Method
        public override void SetEnabled(bool isEnabled) {
            // Sets read-only instead of disabling the control, so stored text stays visible.
            m_txtAccount.Properties.ReadOnly = !isEnabled;
        }
        #endregion

    }
}
