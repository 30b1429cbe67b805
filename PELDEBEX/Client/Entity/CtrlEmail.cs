/*
 * Edits one labelled email address as a row made of a type combo, an address box, a checkmark
 * shown when the address fits the pattern, a delete button and a CtrlDefault toggle. The Data
 * setter loads an EmailAddress into these controls, and the getter writes the edited values back
 * into that stored value. Rows read their siblings through List in AutoType and the duplicate
 * check, so List must be assigned first. Delete and default clicks are only raised as events with
 * this row as sender.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Entity
{
    public partial class CtrlEmail : UIElement<EmailAddress>
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler DeleteClicked;
        public event EventHandler SetAsDefaultClick;

        private CtrlDefault m_ctrlDefault;
        /// <summary>
        /// Holds the value last given to the Data setter; the getter overwrites its Label, Address
        /// and IsDefault from the controls on every read.
        /// </summary>
        private EmailAddress m_data;
        private List<CtrlEmail> m_list;

        public CtrlEmail()
        {
            InitializeComponent();
            InitControls();
            InitEvents();
        }

        public List<CtrlEmail> List
        {
            get { return m_list; }
            set { m_list = value; }
        }

        /// <summary>
        /// Selects and returns the first combo label that no other row uses. With fewer than two
        /// rows, it returns the second item without changing the selection. For example, siblings
        /// labelled "Home:" and "Work:" give "Other:"; if every item is taken, the current
        /// selection is kept.
        /// </summary>
        public string AutoType()
        {
            if (List.Count < 2) return (string)m_cboType.Properties.Items[1];
            List<string> listLabel = new List<string>();
            foreach (CtrlEmail current in List)
            {
                if (current == this) continue;
                EmailAddress emailAddress = current.Data;
                if (!string.IsNullOrEmpty(emailAddress.Label) && !listLabel.Contains(emailAddress.Label))
                    listLabel.Add(emailAddress.Label);
            }
            foreach (string label in m_cboType.Properties.Items)
            {
                if (!listLabel.Contains(label))
                {
                    m_cboType.EditValue = label;
                    break;
                }
            }
            return (string)m_cboType.EditValue;
        }

        private void InitControls()
        {
            SuspendLayout();
            m_cboType.Properties.Items.Add("Home:");
            m_cboType.Properties.Items.Add("Work:");
            m_cboType.Properties.Items.Add("Other:");
            m_cboType.SelectedIndex = 1;

            m_picValidated.Visible = false;

            // Created here instead of in the designer and placed in the sixth column, which the
            // designer sizes but leaves empty; InitEvents subscribes to it, so this must run
            // first.
            m_ctrlDefault = new CtrlDefault();
            m_tableLayoutPanel.Controls.Add(m_ctrlDefault, 5, 0);
            ResumeLayout();
        }

        private void InitEvents()
        {
            m_txtContent.Leave += m_txtContent_Leave;
            m_txtContent.KeyDown += m_txtContent_KeyDown;
            m_cmdDelete.Click += m_cmdDelete_Click;
            m_ctrlDefault.SetAsDefaultClick += m_ctrlDefault_SetAsDefaultClick;
            m_txtContent.Validating += m_txtContent_Validating;
        }

        private void m_ctrlDefault_SetAsDefaultClick(object sender, EventArgs e)
        {
            // Only the toggle's state flips here; the bold styling follows IsDefault only when
            // Data is set again.
            m_ctrlDefault.IsDefault = !m_ctrlDefault.IsDefault;
            if (SetAsDefaultClick != null) SetAsDefaultClick(this, null);
        }

        private void m_txtContent_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(m_txtContent.Text)) return;

            foreach (CtrlEmail current in List)
            {
                if (current == this) continue;
                if (current.Data.Address.ToLower() == m_txtContent.Text.Trim().ToLower())
                {
                    e.Cancel = true;
                    m_dxErrorProvider.SetError(m_txtContent, "This email address already exists!",
                                            DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                    m_picValidated.Visible = false;
                    return;
                }
            }

            m_dxErrorProvider.ClearErrors();
        }

        private void m_cmdDelete_Click(object sender, EventArgs e)
        {
            if (DeleteClicked != null) DeleteClicked(this, null);
        }

        private void m_txtContent_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same normalise-and-mark step as leaving the box.
            if (e.KeyCode == Keys.Return)
                m_txtContent_Leave(this, null);
        }

        private void m_txtContent_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(m_txtContent.Text)) return;
            bool isValidated;
            m_txtContent.Text = ParseEmailAddress(m_txtContent.Text, out isValidated);
            m_picValidated.Visible = isValidated;
        }

        private string ParseEmailAddress(string str, out bool isValidated)
        {
            isValidated = false;
            try
            {
                // The pattern runs on the box's text, not on str, so the address must already be
                // in the box.
                Match m = Regex.Match(m_txtContent.Text, @"([a-zA-Z0-9._-]+)@(?:[a-zA-Z0-9-]+\.)+([a-zA-Z]{2,4})");
                if (m != null && m.Success && m.Value == m_txtContent.Text.Trim())
                {
                    isValidated = true;
                    return m.Result("$0");
                }
                return str;
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                return str;
            }
        }

        public override EmailAddress Data
        {
            get
            {
                // Reading Data mutates m_data so that the result reflects the controls; Label and
                // Address come back trimmed and never null.
                m_data.Label = string.IsNullOrEmpty((string)m_cboType.EditValue) ? "" : ((string)m_cboType.EditValue).Trim();
                m_data.Address = string.IsNullOrEmpty(m_txtContent.Text) ? "" : m_txtContent.Text.Trim();
                m_data.IsDefault = m_ctrlDefault.IsDefault;

                return m_data;
            }
            set
            {
                m_data = value;
                //Label
                if (string.IsNullOrEmpty(value.Label)) m_cboType.SelectedIndex = 1;
                else
                {
                    bool bExist = false;
                    foreach (string label in m_cboType.Properties.Items)
                    {
                        if (label == value.Label)
                        {
                            m_cboType.SelectedItem = label;
                            bExist = true;
                            break;
                        }
                    }
                    // A label missing from the items is appended and selected, so the combo can
                    // grow beyond its three built-in labels, and AutoType then offers the added
                    // label too.
                    if (!bExist) m_cboType.SelectedIndex = m_cboType.Properties.Items.Add(value.Label);
                }
                //EmailAddress
                if (string.IsNullOrEmpty(value.Address)) m_txtContent.Text = "";
                else m_txtContent.Text = value.Address;

                // The text was set just above, so the check sees the new address; only the
                // checkmark changes and the text is not rewritten.
                bool isValidated;
                ParseEmailAddress(value.Address, out isValidated);
                m_picValidated.Visible = isValidated;

                //IsDefaultAddress
                m_ctrlDefault.IsDefault = value.IsDefault;

                // Default addresses show bold in both editors; otherwise UseFont is switched off
                // so the editors fall back to their normal font.
                if (value.IsDefault)
                {
                    m_cboType.Properties.Appearance.Font = new System.Drawing.Font(m_cboType.Properties.Appearance.Font,
                                                                                System.Drawing.FontStyle.Bold);
                    m_cboType.Properties.Appearance.Options.UseFont = true;
                    m_txtContent.Properties.Appearance.Font = new System.Drawing.Font(m_txtContent.Properties.Appearance.Font,
                                                                                System.Drawing.FontStyle.Bold);
                    m_txtContent.Properties.Appearance.Options.UseFont = true;
                }
                else
                {
                    m_cboType.Properties.Appearance.Font = new System.Drawing.Font(m_cboType.Properties.Appearance.Font,
                                                                                System.Drawing.FontStyle.Regular);
                    m_cboType.Properties.Appearance.Options.UseFont = false;
                    m_txtContent.Properties.Appearance.Font = new System.Drawing.Font(m_txtContent.Properties.Appearance.Font,
                                                                                System.Drawing.FontStyle.Regular);
                    m_txtContent.Properties.Appearance.Options.UseFont = false;
                }
            }
        }

        public override void SetEnabled(bool isEnabled)
        {
            // Disabling makes both editors read-only and hides the delete button and checkmark;
            // enabling shows the checkmark whatever the last validation gave.
            m_cboType.Properties.ReadOnly = m_txtContent.Properties.ReadOnly = !isEnabled;
            m_cmdDelete.Visible = m_picValidated.Visible = isEnabled;
        }
    }
}
