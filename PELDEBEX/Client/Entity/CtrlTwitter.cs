/*
 * Holds one account URL text box as a string-valued UI element, with the designer part supplying
 * layout and logo. Reading and writing Data both trim, so a null value becomes "".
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
    public partial class CtrlTwitter : UIElement<string> {

        #region Constructor 

        public CtrlTwitter() {
            InitializeComponent();
        }
        #endregion

        #region Property
        public override string Data {

            get {
                return string.IsNullOrEmpty(m_txtAccount.Text) ? "" : m_txtAccount.Text.Trim();
            }
            set {
                // Setting "  abc  " stores "abc", and setting null stores "".
                m_txtAccount.Text = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }
        #endregion

        #region Public Method
        public override void SetEnabled(bool isEnabled) {
            // Only editing is blocked; the text box still shows its current value.
            m_txtAccount.Properties.ReadOnly = !isEnabled;
        }
        #endregion

    }
}
