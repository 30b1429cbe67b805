/*
 * Edits one postal address. Free text typed into the memo box is parsed into the street, city,
 * province, postal code and country editors when the user presses Enter or leaves the box. The
 * Data property copies values between those editors and a PostAddress object. Sibling controls
 * share one List, which AutoType uses to pick an unused label and the Validating handler uses to
 * reject an address identical to a sibling's. Delete and set-as-default clicks are raised again as
 * events for the owner. List must be assigned before AutoType or validation runs, and Data must be
 * set before it is read, because the getter writes into the stored object.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;

using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.ClientLibrary;
using PELDEBEX.Library.FormLibrary;
using PostAddress = PELDEBEX.ServerCluster.Property.PostAddress;

namespace PELDEBEX.Client.Entity
{
    public partial class CtrlAddress : UIElement<PostAddress>
    {
        /// <summary>
        /// Created in InitControls and added to the fifth cell of the first-row panel, next to the
        /// Delete button; it holds the default flag that the Data getter reads.
        /// </summary>
        private CtrlDefault m_ctrlDefault;
        /// <summary>
        /// The object last passed to the Data setter. The getter overwrites its fields from the
        /// editors and returns that same instance, so callers share it.
        /// </summary>
        private PostAddress m_data;

        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raised with this control as sender and null args; this control does not remove itself,
        /// so the owner must do it.
        /// </summary>
        public event EventHandler DeleteClicked;
        public event EventHandler SetAsDefaultClick;
        /// <summary>
        /// All address controls of one editor, including this one. Each loop over it skips this
        /// instance by reference.
        /// </summary>
        public List<CtrlAddress> List { get; set; }

        /// <summary>
        /// InitControls must run before InitEvents, because it creates m_ctrlDefault, whose event
        /// InitEvents subscribes to.
        /// </summary>
        public CtrlAddress()
        {
            InitializeComponent();

            InitControls();

            InitEvents();
        }

        //retrun a type which is not in used
        public String AutoType()
        {
            // With fewer than two controls, no sibling can hold a label, so the second type entry
            // is returned without changing the selection.
            if (List.Count < 2)
                return m_cboType.Properties.Items[1] as String;

            // Reading ctrl.Data also copies each sibling's editor values into its stored
            // PostAddress as a side effect.
            List<String> usedTypes = new List<String>();
            foreach (CtrlAddress ctrl in this.List)
            {
                if (ctrl == this)
                    continue;

                PostAddress address = ctrl.Data;
                if (String.IsNullOrEmpty(address.Label) == false && usedTypes.Contains(address.Label) == false)
                    usedTypes.Add(address.Label);
            }
            // Picks the first type, in list order, that no sibling uses. For example, if the
            // siblings use the first and second entries, the third is selected. If every entry is
            // taken, the current selection stays and is returned.
            foreach (String type in m_cboType.Properties.Items)
            {
                if (usedTypes.Contains(type) == false)
                {
                    m_cboType.EditValue = type;
                    break;
                }
            }

            return m_cboType.EditValue as String;
        }

        private void InitControls()
        {
            SuspendLayout();

            m_cboType.SelectedIndex = 1;//work

            // The province and country lists are filled here so that the Data setter can match
            // incoming values against existing items before appending new ones.
            Common.fillProvinceList(m_cboState, "");
            Common.fillCountryList(m_cboCountry, "");

            m_picValidated.Visible = false;

            m_ctrlDefault = new CtrlDefault();
            // Column 4 of the first-row panel is the fixed 100-pixel cell that the designer leaves
            // empty.
            m_tableLayoutPanelFirstRow.Controls.Add(m_ctrlDefault, 4, 0);

            ChangeUILanguage();

            ResumeLayout();
        }

        private void ChangeUILanguage()
        {
            m_lblStreet1.Text = LanguageService.GetString("Entity.EntityDetail.ctrlAddress.Address1");
            m_lblStreet2.Text = LanguageService.GetString("Entity.EntityDetail.ctrlAddress.Address2");

            // Empty translations are not added, so the index of each type entry depends on which
            // strings the language service returns.
            String phy = LanguageService.GetString("Entity.EntityDetail.ctrlAddress.Type.Physical");
            String bil = LanguageService.GetString("Entity.EntityDetail.ctrlAddress.Type.Billing");
            if(String.IsNullOrEmpty(phy) == false)
                m_cboType.Properties.Items.Add(phy);
            if(String.IsNullOrEmpty(phy) == false)
                m_cboType.Properties.Items.Add(bil);
            m_cboType.Properties.Items.Add (LanguageService.GetString("Entity.EntityDetail.ctrlAddress.Type.Home"));
            m_cboType.Properties.Items.Add (LanguageService.GetString("Entity.EntityDetail.ctrlAddress.Type.Work"));
            m_cboType.Properties.Items.Add (LanguageService.GetString("Entity.EntityDetail.ctrlAddress.Type.Other"));
        }

        private void InitEvents()
        {
            m_txtContent.Leave += m_txtContent_Leave;
            m_txtContent.KeyDown += m_txtContent_KeyDown;
            m_cmdDelete.Click += m_cmdDelete_Click;
            m_ctrlDefault.SetAsDefaultClick += m_ctrlDefault_SetAsDefaultClick;

            // All six address editors share one duplicate check, so leaving any of them re-tests
            // the whole address.
            m_cboCountry.Validating += CtrlAddress_Validating;
            m_txtCity.Validating += CtrlAddress_Validating;
            m_txtZipCode.Validating += CtrlAddress_Validating;
            m_cboState.Validating += CtrlAddress_Validating;
            m_txtStreet1.Validating += CtrlAddress_Validating;
            m_txtStreet2.Validating += CtrlAddress_Validating;
        }

        private void m_ctrlDefault_SetAsDefaultClick(object sender, EventArgs e)
        {
            // The local flag is toggled before the event is raised, so handlers see the new value.
            // The bold styling is only reapplied when Data is set again.
            m_ctrlDefault.IsDefault = !m_ctrlDefault.IsDefault;
            if (this.SetAsDefaultClick != null)
                SetAsDefaultClick(this, null);
        }

        private void CtrlAddress_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (CtrlAddress ctrl in List)
            {
                if (ctrl == this)
                    continue;
                PostAddress p = ctrl.Data;
                // The siblings' values come trimmed from their Data getters, and this control's
                // values are compared as typed. A match needs all six parts to be equal as exact,
                // case-sensitive strings.
                if (p.Country == m_cboCountry.EditValue as String
                && p.Province == m_cboState.EditValue as String
                && p.City == m_txtCity.Text
                && p.Street == m_txtStreet1.Text
                && p.Additional == m_txtStreet2.Text
                && p.PostalCode == m_txtZipCode.Text)
                {
                    // Cancelling Validating keeps focus in the editor being left. The error icon
                    // is attached to the free-text box rather than the field that changed.
                    e.Cancel = true;
                    m_dxErrorProvider.SetError(m_txtContent, "This mailing address already exists!", DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical);
                    m_picValidated.Visible = false;
                    return ;
                }
            }
            // Runs only when no sibling matches, and clears every error this provider holds.
            m_dxErrorProvider.ClearErrors();
        }

        private void m_cmdDelete_Click(object sender, EventArgs e)
        {
            if (this.DeleteClicked != null)
                DeleteClicked(this, null);
        }

        private void m_txtContent_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter parses in place by calling the Leave handler, which does not read its
            // arguments.
            if (e.KeyCode == Keys.Return)
                m_txtContent_Leave(this, null);
        }

        private void m_txtContent_Leave(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(m_txtContent.Text))
                return;

            try
            {
                // Each CR and each LF becomes ", ". For example, "12 Main St\r\nSpringfield"
                // becomes "12 Main St, , Springfield", and Trim removes only leading and trailing
                // spaces and commas.
                String post = Regex.Replace(m_txtContent.Text, "[\\r\\n]", ", ");
                post = post.Trim(' ', ',');
                var address = PELDEBEX.Library.ClientLibrary.PostAddress.ParsePostAddress(post);
                if (address != null)
                {
                    m_txtStreet1.Text = address.Street;
                    m_txtStreet2.Text = address.Additional;
                    m_txtCity.Text = address.City;
                    m_cboState.EditValue = address.Province;
                    m_txtZipCode.Text = address.PostalCode;
                    m_cboCountry.EditValue = address.Country;
                    // The free-text box is emptied after a parse whether it succeeds or fails, so
                    // the text only survives in the editors.
                    m_txtContent.ResetText();
                }
                else
                {
                    // An unparsable entry wipes all six fields instead of leaving the earlier
                    // address in place.
                    m_txtStreet1.Text = null;
                    m_txtStreet2.Text = null;
                    m_txtCity.Text = null;
                    m_cboState.EditValue = null;
                    m_txtZipCode.Text = null;
                    m_cboCountry.EditValue = null;
                    m_txtContent.ResetText();
                }
                // The check mark shows only when the parse produced a street.
                m_picValidated.Visible = address != null && String.IsNullOrEmpty(address.Street) == false;
            }
            catch (Exception exc)
            { m_logger.Error(exc); }
        }

        #region implements IControl<PostAddress>

        public override PostAddress Data
        {
            get
            {
                // Null or empty editor values become "", and other values are trimmed before they
                // are stored.
                m_data.Label = String.IsNullOrEmpty(m_cboType.EditValue as String) ? "" : (m_cboType.EditValue as String).Trim();
                m_data.Street = String.IsNullOrEmpty(m_txtStreet1.Text) ? "" : m_txtStreet1.Text.Trim();
                m_data.Additional = String.IsNullOrEmpty(m_txtStreet2.Text) ? "" : m_txtStreet2.Text.Trim();
                m_data.City = String.IsNullOrEmpty(m_txtCity.Text) ? "" : m_txtCity.Text.Trim();
                m_data.Province = String.IsNullOrEmpty(m_cboState.EditValue as String) ? "" : (m_cboState.EditValue as String).Trim();
                m_data.PostalCode = String.IsNullOrEmpty(m_txtZipCode.Text) ? "" : m_txtZipCode.Text.Trim();
                m_data.Country = String.IsNullOrEmpty(m_cboCountry.EditValue as String) ? "" : (m_cboCountry.EditValue as String).Trim();
                // Taken from the default marker, so a toggle made since the last set is included.
                m_data.IsDefault = m_ctrlDefault.IsDefault;
                return m_data;
            }
            set
            {
                m_data = value;

                // An empty label selects the second type entry, which is the same fallback
                // AutoType uses.
                if (String.IsNullOrEmpty(value.Label))
                    m_cboType.SelectedIndex = 1;
                else
                {
                    bool b = false;
                    foreach (String str in m_cboType.Properties.Items)
                    {
                        if (str == value.Label)
                        {
                            m_cboType.SelectedItem = str;
                            b = true;
                            break;
                        }
                    }
                    // A label that no entry matches is appended and selected, so the type list
                    // grows with unknown labels. Province and country below follow the same rule.
                    if (!b)
                        m_cboType.SelectedIndex = m_cboType.Properties.Items.Add(value.Label);
                }

                if (String.IsNullOrEmpty(value.Street))
                    m_txtStreet1.Text = "";
                else
                    m_txtStreet1.Text = value.Street.Trim();
                if (String.IsNullOrEmpty(value.Additional))
                    m_txtStreet2.Text = "";
                else
                    m_txtStreet2.Text = value.Additional.Trim();
                if (String.IsNullOrEmpty(value.City))
                    m_txtCity.Text = "";
                else
                    m_txtCity.Text = value.City.Trim();

                // An empty province clears the selection with index -1 instead of appending an
                // empty item.
                if (String.IsNullOrEmpty(value.Province))
                    m_cboState.SelectedIndex = -1;
                else
                {
                    bool b = false;
                    foreach (String str in m_cboState.Properties.Items)
                    {
                        if (str == value.Province)
                        {
                            m_cboState.SelectedItem = str;
                            b = true;
                            break;
                        }
                    }
                    if (!b)
                        m_cboState.SelectedIndex = m_cboState.Properties.Items.Add(value.Province);
                }
                if (String.IsNullOrEmpty(value.PostalCode))
                    m_txtZipCode.Text = "";
                else
                    m_txtZipCode.Text = value.PostalCode.Trim();
                if (String.IsNullOrEmpty(value.Country))
                    m_cboCountry.SelectedIndex = -1;
                else
                {
                    bool b = false;
                    foreach (String str in m_cboCountry.Properties.Items)
                    {
                        if (str == value.Country)
                        {
                            m_cboCountry.SelectedItem = str;
                            b = true;
                            break;
                        }
                    }
                    if (!b)
                        m_cboCountry.SelectedIndex = m_cboCountry.Properties.Items.Add(value.Country);
                }

                // The check mark depends only on whether the incoming street is non-empty, not on
                // any earlier parse.
                m_picValidated.Visible = String.IsNullOrEmpty(value.Street) == false;
                m_ctrlDefault.IsDefault = value.IsDefault;
                if (value.IsDefault)
                {
                    // A default address shows its type and free-text box in bold. The regular
                    // branch also switches UseFont off, so those editors fall back to their
                    // inherited font.
                    m_cboType.Properties.Appearance.Font = new Font(m_cboType.Properties.Appearance.Font, FontStyle.Bold);
                    m_cboType.Properties.Appearance.Options.UseFont = true;
                    m_txtContent.Properties.Appearance.Font = new Font(m_txtContent.Properties.Appearance.Font, FontStyle.Bold);
                    m_txtContent.Properties.Appearance.Options.UseFont = true;
                }
                else
                {
                    m_cboType.Properties.Appearance.Font = new Font(m_cboType.Properties.Appearance.Font, FontStyle.Regular);
                    m_cboType.Properties.Appearance.Options.UseFont = false;
                    m_txtContent.Properties.Appearance.Font = new Font(m_txtContent.Properties.Appearance.Font, FontStyle.Regular);
                    m_txtContent.Properties.Appearance.Options.UseFont = false;
                }
            }
        }


        public override void SetEnabled(bool isEnabled)
        {
            // Editors become read-only rather than disabled, so their text can still be selected
            // and copied.
            m_cboCountry.Properties.ReadOnly =
            m_txtZipCode.Properties.ReadOnly =
            m_cboState.Properties.ReadOnly =
            m_txtCity.Properties.ReadOnly =
            m_txtStreet2.Properties.ReadOnly =
            m_txtStreet1.Properties.ReadOnly =
            m_txtContent.Properties.ReadOnly =
            m_cboType.Properties.ReadOnly = !isEnabled;

            // When disabled, the check mark and Delete button are hidden. When enabled, both are
            // shown whatever the street contains.
            m_picValidated.Visible =
            m_cmdDelete.Visible = isEnabled;
        }

        #endregion
    }
}
