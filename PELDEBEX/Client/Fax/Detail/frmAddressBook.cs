/*
 * Lets the user build a list of fax recipients. The user picks a business entity in an embedded
 * business panel module, chooses one of its fax numbers in a combo box and moves it into a
 * recipient tree list. When the panel's selection changes, the private LoadFaxRecipients overload
 * reads that entity's phone numbers from the server and refills the combo box through
 * PopulateFaxNumbers. The Add button hands the chosen entry to AddRecipient, which rejects repeats
 * before appending a row. Each list row keeps its FaxRecipient in Tag; the public
 * LoadFaxRecipients overload fills these rows and the FaxRecipients property reads them back once
 * the dialog closes. Button states follow the combo selection and the focused row, and captions
 * follow the language service.
 */
namespace PELDEBEX.Client.Fax.Detail
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Nodes;
    using Access.Proxy;
    using Framework.Main.BusinessPanel.EventArgs;
    using Framework;
    using Language;
    using PELDEBEX.Library.FormLibrary;
    using ServerCluster.Property;
    using ServerCluster.Common;
    using ServerCluster.Fax;
    using Framework.Attributes;
	using log4net ;

    #endregion

    [ModuleAttribute("Fax.Detail.Modules.frmFaxAddressBook", AllowMultipleInstances = true)]
    public sealed class frmAddressBook : BaseForm
    {
        #region Fields and Constants

        /// <summary>
        /// Host area into which the business panel module draws its own UI.
        /// </summary>
        private System.Windows.Forms.Panel m_pnlBusinessPanel;
        private System.Windows.Forms.Label m_lblInfo1;
        private System.Windows.Forms.Label m_lblInfo2;
        private System.Windows.Forms.Label m_lblInfo3;
        private System.Windows.Forms.GroupBox m_grpLineBottom;
        /// <summary>
        /// Recipient list whose rows show Name and PhoneNumber in that column order, with the
        /// matching FaxRecipient kept in each node's Tag.
        /// </summary>
        private DevExpress.XtraTreeList.TreeList m_lvwRecipients;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_colName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn m_colNumber;
        /// <summary>
        /// Holds FaxRecipientHelper entries for the one entity selected in the panel; the text
        /// editor is disabled in the designer, so only listed entries can be chosen.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit m_cboFaxNumber;
        private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
        private DevExpress.XtraEditors.SimpleButton m_cmdOK;
        private DevExpress.XtraEditors.SimpleButton m_cmdAdd;
        private DevExpress.XtraEditors.SimpleButton m_cmdRemove;
        /// <summary>
        /// Created in InitControls; its selection events reach the private LoadFaxRecipients
        /// overload, which ignores events sent by anything else.
        /// </summary>
        private IModule m_modBusinessPanel;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Server client read once when the form is built and used here only to fetch an entity's
        /// phone numbers.
        /// </summary>
        private readonly IClientImpl m_server = ServerProvider.Server;
		private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Constructor, Dispose

        /// <summary>
        /// The order matters: InitControls needs the controls made by InitializeComponent, and it
        /// applies the current language once before InitEvents subscribes to later language
        /// changes.
        /// </summary>
        public frmAddressBook()
        {
			//Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
           
			InitControls();
            InitEvents();
            RegisterHandlers();
        }

        /// <summary>
        /// Only the managed path detaches the language handler and frees the designer components;
        /// the base class completes disposal in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribes from the static language event, which would otherwise keep this
                // form alive after it closes.
                LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Init

        /// <summary>
        /// Layout stays suspended while the panel module is inserted and the captions change, so
        /// the form is laid out once at the end.
        /// </summary>
        private void InitControls()
        {
            SuspendLayout();

            // The business panel is created as a child module inside m_pnlBusinessPanel.
            // RegisterHandlers depends on this field, so this must run first.
            m_modBusinessPanel = ModuleInfoCollection.InstanceOf()["Main.BusinessPanel.Modules.ctrlBusinessPanel"]
                .CreateModule(this);
            m_modBusinessPanel.ShowUI(false, m_pnlBusinessPanel);

            // Both buttons start disabled until a fax number is selected or a list row is focused.
            m_cmdAdd.Enabled = false;
            m_cmdRemove.Enabled = false;

            // Starts as Cancel, so closing the dialog without OK reports Cancel.
            DialogResult = DialogResult.Cancel;

            // Applies the language active at start, since the change event only reports later
            // switches.
            ChangeUILanguage();

            ResumeLayout(false);
        }

        /// <summary>
        /// Wires each handler exactly once; the language subscription made here is the one Dispose
        /// removes.
        /// </summary>
        private void InitEvents()
        {
			m_cmdAdd.Click += m_cmdAdd_Click;
            m_cmdRemove.Click += m_cmdRemove_Click;

            m_lvwRecipients.FocusedNodeChanged += m_lvwRecipients_FocusedNodeChanged;

            m_cboFaxNumber.SelectedIndexChanged += m_cboFaxNumber_SelectedIndexChanged;
            m_cboFaxNumber.Properties.Items.CollectionChanged += Items_CollectionChanged;

            m_cmdOK.Click += m_cmdOK_Click;
            m_cmdCancel.Click += m_cmdCancel_Click;

            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
		}

        /// <summary>
        /// Keeps the Add button in step when entries are cleared or added without the selected
        /// index changing.
        /// </summary>
        void Items_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            m_cmdAdd.Enabled = (m_cboFaxNumber.SelectedIndex != -1);
        }

        /// <summary>
        /// Routes the panel's selection-changed event to the private LoadFaxRecipients overload, so
        /// m_modBusinessPanel must already exist when this runs.
        /// </summary>
        public override void RegisterHandlers()
        {
            m_modBusinessPanel.AddSupportedEvent("Main.BusinessPanel.EventKeys.SelectedEntitiesChanged",
                new EventModuleHandler(LoadFaxRecipients));
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the business panel's SelectedEntitiesChanged event. The combo box is cleared
        /// before the entity count is checked, so choosing none or several entities leaves no
        /// number to add. Returns null on every path.
        /// </summary>
        private EventArgs LoadFaxRecipients(string key, object sender, EventArgs e)
        {
            if (sender != m_modBusinessPanel) //only interested in event coming from business panel
                return null;

            // Cleared before the server call so a failed load never leaves the previous contact's
            // numbers offered.
            m_cboFaxNumber.Properties.Items.Clear();
            m_cboFaxNumber.SelectedIndex = -1;

            var entities = ((MultiEntityArgs)e).Entities;
            // Numbers load only for exactly one selected entity; for example, selecting two
            // entities leaves the combo box empty, and the cleared selection keeps Add disabled.
            if ((entities.Length == 0) || (entities.Length > 1))
                return null;

            IList<PhoneNumber> phoneList = null;
            try
            {
                // Reads every phone number of the entity; narrowing them down to fax numbers
                // happens afterwards on the client.
                phoneList = m_server.PhoneNumberDB.ReadAll(entities[0].Entity);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to load fax numbers!",ex);
                // The exception is formatted into the localized message text, so the user sees its
                // details next to the log entry.
                PELDEBEXMessageBox.Show(this,
                              string.Format(LanguageService.GetString("Message.Fax.1"), ex),
                              LanguageService.GetString("Message.Fax.2"),
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Error);
                // The combo box stays empty after a failed read, so Add remains disabled.
                return null;
            }

            var faxList = new List<FaxRecipientHelper>();
            for (var i = 0; i < phoneList.Count; i++)
            {
                // A number counts as a fax number when its label contains "fax" in any case, for
                // example "Fax", "Office fax" or "FAX 2". A null Label is not guarded here.
                if (phoneList[i].Label.ToLower().IndexOf("fax") == -1)
                    continue;

                var recipient = new FaxRecipient();
                recipient.PhoneNumberObj = phoneList[i];
                // Each recipient is linked to the chosen entity through its type and id, and
                // AddRecipient uses these two values to spot a contact that is already listed.
                recipient.ItemRelation = new ItemRelation(entities[0].EntityType, entities[0].Id,
                                                          ItemType.BusinessMethods, Guid.Empty,
                                                          ItemDirection.LeftRight);
                // The entity's ToString becomes the recipient name shown in both the combo box and
                // the list.
                recipient.Name = entities[0].ToString();

                // Wrapped so the combo box entry text comes from FaxRecipientHelper.ToString while
                // the item itself still carries the recipient.
                faxList.Add(new FaxRecipientHelper(recipient));
            }

            PopulateFaxNumbers(faxList);

            return null;
        }

        /// <summary>
        /// Fills the recipient list, for example with recipients chosen earlier. Each row's Tag
        /// holds its FaxRecipient, which FaxRecipients reads back. No duplicate check is made here.
        /// </summary>
        public void LoadFaxRecipients(FaxRecipient[] recipients)
        {
            // Groups the appends so the list is redrawn once rather than once per row.
            m_lvwRecipients.BeginUpdate();
            for (var i = 0; i < recipients.Length; i++)
            {
                // A null parent makes each row top-level, and the values follow the column order,
                // name then number.
                var item = m_lvwRecipients.AppendNode(
                    new object[] {recipients[i].Name, recipients[i].PhoneNumber}, null);
                item.Tag = recipients[i];
            }
            m_lvwRecipients.EndUpdate();
        }

        #endregion

        #region Utils
		
		/// <summary>
		/// Applies the same "fax" label filter again, so any list passed in is restricted to fax
		/// numbers. The first entry is selected whenever there is one, and this enables the Add
		/// button.
		/// </summary>
		private void PopulateFaxNumbers(IList<FaxRecipientHelper> recipients)
        {
            for (var i = 0; i < recipients.Count; i++)
            {
                var recipient = recipients[i].FaxRecipient;

                if (recipient.PhoneNumberObj.Label.ToLower().IndexOf("fax") == -1)
                    continue;

                // The helper itself is stored, so SelectedItem in m_cmdAdd_Click gives back the
                // same object together with its recipient.
                m_cboFaxNumber.Properties.Items.Add(recipients[i]);
            }

            if (m_cboFaxNumber.Properties.Items.Count != 0)
                m_cboFaxNumber.SelectedIndex = 0;
        }

        /// <summary>
        /// Warns about a contact already in the list (same LeftType and LeftId) or about a number
        /// already in the list (same country code, area code and number), one message for the matching
        /// row found first, and then returns without appending the new row.
        /// </summary>
        private void AddRecipient(FaxRecipient recipient)
        {
            for (var i = 0; i < m_lvwRecipients.Nodes.Count; i++)
            {
                var r = (FaxRecipient) m_lvwRecipients.Nodes[i].Tag;
                // The contact check runs only when both rows carry an ItemRelation. Rows passed in
                // through the public LoadFaxRecipients may lack one, and they are then compared by
                // number alone.
                if ((r.ItemRelation != null) && (recipient.ItemRelation != null))
                {
                    if ((r.ItemRelation.LeftType == recipient.ItemRelation.LeftType) &&
                        (r.ItemRelation.LeftId == recipient.ItemRelation.LeftId))
                    {
                        PELDEBEXMessageBox.Show(this,
                            string.Format(LanguageService.GetString("Message.Fax.3"), recipient.Name),
                            LanguageService.GetString("Message.Fax.4"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return;
                    }
                }

                // All three parts must be equal; for example, country 49, area 30, number 123
                // matches only a row holding 49, 30 and 123, and a row with area 31 counts as a
                // different number.
                if ((r.PhoneNumberObj.CountryCode == recipient.PhoneNumberObj.CountryCode) &&
                    (r.PhoneNumberObj.AreaCode == recipient.PhoneNumberObj.AreaCode) &&
                    (r.PhoneNumberObj.Number == recipient.PhoneNumberObj.Number))
                {
                    PELDEBEXMessageBox.Show(this,
                        string.Format(LanguageService.GetString("Message.Fax.5"), recipient.PhoneNumber),
                        LanguageService.GetString("Message.Fax.4"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }
            }

            // Reached only when no row matched either check; the new row is appended at the end.
            var item = m_lvwRecipients.AppendNode(
                new object[] {recipient.Name, recipient.PhoneNumber}, null);
            item.Tag = recipient;
        }
        #endregion

        #region Generated Code
        /// <summary>
        /// Designer layout. The captions set here are defaults that ChangeUILanguage replaces when
        /// the language service is enabled, and AcceptButton is the Add button, so Enter adds the
        /// selected number instead of closing the dialog.
        /// </summary>
        private void InitializeComponent()
        {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAddressBook));
            this.m_pnlBusinessPanel = new System.Windows.Forms.Panel();
            this.m_lvwRecipients = new DevExpress.XtraTreeList.TreeList();
            this.m_colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_colNumber = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.m_cboFaxNumber = new DevExpress.XtraEditors.ComboBoxEdit();
            this.m_lblInfo1 = new System.Windows.Forms.Label();
            this.m_lblInfo2 = new System.Windows.Forms.Label();
            this.m_cmdAdd = new DevExpress.XtraEditors.SimpleButton();
            this.m_grpLineBottom = new System.Windows.Forms.GroupBox();
            this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
            this.m_lblInfo3 = new System.Windows.Forms.Label();
            this.m_cmdRemove = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwRecipients)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboFaxNumber.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // m_pnlBusinessPanel
            // 
            this.m_pnlBusinessPanel.Location = new System.Drawing.Point(16, 72);
            this.m_pnlBusinessPanel.Name = "m_pnlBusinessPanel";
            this.m_pnlBusinessPanel.Size = new System.Drawing.Size(308, 240);
            this.m_pnlBusinessPanel.TabIndex = 2;
            // 
            // m_lvwRecipients
            // 
            this.m_lvwRecipients.Appearance.Empty.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.Empty.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.EvenRow.BackColor = System.Drawing.SystemColors.Window;
            this.m_lvwRecipients.Appearance.EvenRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.EvenRow.Options.UseBackColor = true;
            this.m_lvwRecipients.Appearance.EvenRow.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.FocusedCell.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.FocusedCell.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.FocusedRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.FocusedRow.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.FooterPanel.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.FooterPanel.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.GroupButton.BackColor = System.Drawing.SystemColors.Window;
            this.m_lvwRecipients.Appearance.GroupButton.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.GroupButton.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.m_lvwRecipients.Appearance.GroupButton.Options.UseBackColor = true;
            this.m_lvwRecipients.Appearance.GroupButton.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.GroupButton.Options.UseForeColor = true;
            this.m_lvwRecipients.Appearance.GroupFooter.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.GroupFooter.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.HideSelectionRow.BackColor = System.Drawing.SystemColors.ControlLight;
            this.m_lvwRecipients.Appearance.HideSelectionRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.HideSelectionRow.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_lvwRecipients.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.m_lvwRecipients.Appearance.HideSelectionRow.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.m_lvwRecipients.Appearance.HorzLine.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.HorzLine.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.OddRow.BackColor = System.Drawing.Color.Gainsboro;
            this.m_lvwRecipients.Appearance.OddRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.OddRow.Options.UseBackColor = true;
            this.m_lvwRecipients.Appearance.OddRow.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.Preview.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.Preview.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.Row.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.Row.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.SelectedRow.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.SelectedRow.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.TreeLine.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.TreeLine.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.VertLine.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Appearance.VertLine.Options.UseFont = true;
            this.m_lvwRecipients.Appearance.VertLine.Options.UseTextOptions = true;
            this.m_lvwRecipients.Appearance.VertLine.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.m_lvwRecipients.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.m_colName,
            this.m_colNumber});
            this.m_lvwRecipients.Font = new System.Drawing.Font("Tahoma", 8F);
            this.m_lvwRecipients.Location = new System.Drawing.Point(380, 72);
            this.m_lvwRecipients.Name = "m_lvwRecipients";
            this.m_lvwRecipients.OptionsBehavior.Editable = false;
            this.m_lvwRecipients.OptionsMenu.EnableColumnMenu = false;
            this.m_lvwRecipients.OptionsMenu.EnableFooterMenu = false;
            this.m_lvwRecipients.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.m_lvwRecipients.OptionsView.ShowButtons = false;
            this.m_lvwRecipients.OptionsView.ShowFocusedFrame = false;
            this.m_lvwRecipients.OptionsView.ShowHorzLines = false;
            this.m_lvwRecipients.OptionsView.ShowIndicator = false;
            this.m_lvwRecipients.OptionsView.ShowRoot = false;
            this.m_lvwRecipients.OptionsView.ShowVertLines = false;
            this.m_lvwRecipients.ShowButtonMode = DevExpress.XtraTreeList.ShowButtonModeEnum.ShowAlways;
            this.m_lvwRecipients.Size = new System.Drawing.Size(268, 268);
            this.m_lvwRecipients.TabIndex = 7;
            // 
            // m_colName
            // 
            this.m_colName.Caption = "Recipient Name";
			this.m_colName.FieldName = "name";
            this.m_colName.Name = "m_colName";
            this.m_colName.VisibleIndex = 0;
            this.m_colName.Width = 122;
            // 
            // m_colNumber
            // 
            this.m_colNumber.Caption = "Fax number";
			this.m_colNumber.FieldName = "number";
            this.m_colNumber.Name = "m_colNumber";
            this.m_colNumber.VisibleIndex = 1;
            this.m_colNumber.Width = 144;
            // 
            // m_cboFaxNumber
            // 
            this.m_cboFaxNumber.EditValue = "";
            this.m_cboFaxNumber.Location = new System.Drawing.Point(16, 320);
            this.m_cboFaxNumber.Name = "m_cboFaxNumber";
            this.m_cboFaxNumber.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.m_cboFaxNumber.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.m_cboFaxNumber.Size = new System.Drawing.Size(308, 20);
            this.m_cboFaxNumber.TabIndex = 3;
            // 
            // m_lblInfo1
            // 
            this.m_lblInfo1.AutoSize = true;
            this.m_lblInfo1.Location = new System.Drawing.Point(16, 56);
            this.m_lblInfo1.Name = "m_lblInfo1";
            this.m_lblInfo1.Size = new System.Drawing.Size(97, 16);
            this.m_lblInfo1.TabIndex = 1;
            this.m_lblInfo1.Text = "Business Relations:";
            // 
            // m_lblInfo2
            // 
            this.m_lblInfo2.Location = new System.Drawing.Point(16, 16);
            this.m_lblInfo2.Name = "m_lblInfo2";
            this.m_lblInfo2.Size = new System.Drawing.Size(652, 28);
            this.m_lblInfo2.TabIndex = 0;
            this.m_lblInfo2.Text = "Select an entity from the Business Relations panel and click ->> to add the entit" +
    "y to the fax recipient list.  If the entity has more than one fax numbers, cho" +
    "ose the one you want from the drop down list before clicking ->>.";
            // 
            // m_cmdAdd
            // 
            this.m_cmdAdd.Location = new System.Drawing.Point(332, 160);
            this.m_cmdAdd.Name = "m_cmdAdd";
            this.m_cmdAdd.Size = new System.Drawing.Size(40, 24);
            this.m_cmdAdd.TabIndex = 4;
            this.m_cmdAdd.Text = "->>";
            // 
            // m_grpLineBottom
            // 
            this.m_grpLineBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_grpLineBottom.Location = new System.Drawing.Point(0, 352);
            this.m_grpLineBottom.Name = "m_grpLineBottom";
            this.m_grpLineBottom.Size = new System.Drawing.Size(696, 3);
            this.m_grpLineBottom.TabIndex = 8;
            this.m_grpLineBottom.TabStop = false;
            // 
            // m_cmdCancel
            // 
            this.m_cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cmdCancel.Location = new System.Drawing.Point(336, 364);
            this.m_cmdCancel.Name = "m_cmdCancel";
            this.m_cmdCancel.TabIndex = 10;
            this.m_cmdCancel.Text = "&Cancel";
            // 
            // m_cmdOK
            // 
            this.m_cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_cmdOK.Location = new System.Drawing.Point(256, 364);
            this.m_cmdOK.Name = "m_cmdOK";
            this.m_cmdOK.TabIndex = 9;
            this.m_cmdOK.Text = "&OK";
            // 
            // m_lblInfo3
            // 
            this.m_lblInfo3.AutoSize = true;
            this.m_lblInfo3.Location = new System.Drawing.Point(380, 56);
            this.m_lblInfo3.Name = "m_lblInfo3";
            this.m_lblInfo3.Size = new System.Drawing.Size(78, 16);
            this.m_lblInfo3.TabIndex = 6;
            this.m_lblInfo3.Text = "Fax Recipients:";
            // 
            // m_cmdRemove
            // 
            this.m_cmdRemove.Location = new System.Drawing.Point(332, 212);
            this.m_cmdRemove.Name = "m_cmdRemove";
            this.m_cmdRemove.Size = new System.Drawing.Size(40, 24);
            this.m_cmdRemove.TabIndex = 5;
            this.m_cmdRemove.Text = "<<-";
            // 
            // frmAddressBook
            // 
            this.AcceptButton = this.m_cmdAdd;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_cmdCancel;
            this.ClientSize = new System.Drawing.Size(666, 396);
            this.Controls.Add(this.m_cmdRemove);
            this.Controls.Add(this.m_lblInfo3);
            this.Controls.Add(this.m_lblInfo1);
            this.Controls.Add(this.m_cmdOK);
            this.Controls.Add(this.m_cmdCancel);
            this.Controls.Add(this.m_grpLineBottom);
            this.Controls.Add(this.m_cmdAdd);
            this.Controls.Add(this.m_lblInfo2);
            this.Controls.Add(this.m_cboFaxNumber);
            this.Controls.Add(this.m_lvwRecipients);
            this.Controls.Add(this.m_pnlBusinessPanel);
            this.Font = new System.Drawing.Font("Tahoma", 8F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAddressBook";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Fax Recipients";
            ((System.ComponentModel.ISupportInitialize)(this.m_lvwRecipients)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cboFaxNumber.Properties)).EndInit();
            this.ResumeLayout(false);

        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// Also runs when Enter is pressed, because Add is the form's AcceptButton. SelectedItem is
        /// null when nothing is chosen, so the as-cast and null check turn such a click into a
        /// no-op.
        /// </summary>
        private void m_cmdAdd_Click(object sender, EventArgs e)
        {
            var helper = m_cboFaxNumber.SelectedItem as FaxRecipientHelper;
            if (helper != null)
                AddRecipient(helper.FaxRecipient);
        }

        private void m_cmdRemove_Click(object sender, EventArgs e)
        {
            // Picks the row to focus after the removal before removing, while the focused node's
            // neighbours can still be read. The following row is preferred, then the preceding
            // one, so removing the last row moves focus up.
            TreeListNode nextNode = null;
            // Each neighbour is also compared with the focused node itself, so the row about to be
            // removed is never chosen as the new focus.
            if (m_lvwRecipients.FocusedNode.NextNode != null &&
                m_lvwRecipients.FocusedNode != m_lvwRecipients.FocusedNode.NextNode)
                nextNode = m_lvwRecipients.FocusedNode.NextNode;
            else if (m_lvwRecipients.FocusedNode.PrevNode != null &&
                     m_lvwRecipients.FocusedNode != m_lvwRecipients.FocusedNode.PrevNode)
                nextNode = m_lvwRecipients.FocusedNode.PrevNode;

            m_lvwRecipients.Nodes.Remove(m_lvwRecipients.FocusedNode);

            if (nextNode != null)
            {
                // Scrolls the new focus into view before moving focus to it.
                m_lvwRecipients.MakeNodeVisible(nextNode);
                m_lvwRecipients.FocusedNode = nextNode;
            }

            // Called by hand so the Remove button's state is updated even when the removal leaves
            // no row to focus.
            m_lvwRecipients_FocusedNodeChanged(this, null);
        }

        /// <summary>
        /// Also called directly with a null argument after a removal, which is harmless because
        /// only the list's current FocusedNode is read.
        /// </summary>
        private void m_lvwRecipients_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            m_cmdRemove.Enabled = (m_lvwRecipients.FocusedNode != null);
        }

        private void m_cboFaxNumber_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_cmdAdd.Enabled = (m_cboFaxNumber.SelectedIndex != -1);
        }

        private void m_cmdOK_Click(object sender, EventArgs e)
        {
            // Setting the result before closing is what lets the caller tell OK apart from the
            // Cancel default set in InitControls.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Escape leads here as well, since this button is the form's CancelButton, and the
        /// designer also gives the button a Cancel DialogResult.
        /// </summary>
        private void m_cmdCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Builds a new array from the rows' Tags in display order on each read. An empty list
        /// gives an empty array, never null.
        /// </summary>
        public FaxRecipient[] FaxRecipients
        {
            get 
            {
                var recipients = new FaxRecipient[m_lvwRecipients.Nodes.Count];
                for (var i = 0; i < recipients.Length; i++)
                    recipients[i] = (FaxRecipient) m_lvwRecipients.Nodes[i].Tag;

                return recipients;
            }
        }

        #endregion

        #region LanguageSupport
        /// <summary>
        /// The event may come from another thread. The captions are then updated on the UI thread
        /// through BeginInvoke.
        /// </summary>
        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            if (InvokeRequired)
                BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else
                ChangeUILanguage();
        }
        /// <summary>
        /// Parameterless delegate so ChangeUILanguage can be passed to BeginInvoke.
        /// </summary>
        private delegate void ChangeUILanguageDlg();
        private void ChangeUILanguage()
        {
            // When the language service is off, the designer captions stay.
            if (!LanguageService.Enabled)
                return;

            m_lblInfo1.Text = LanguageService.GetString("Common.Label.BusinessRelations");
            m_lblInfo2.Text = LanguageService.GetString("Form.Fax.Detail.frmAddressBook.m_lblInfo2");
            m_lblInfo3.Text = LanguageService.GetString("Form.Fax.Detail.frmAddressBook.m_lblInfo3");

            // The Add and Remove arrow captions are never translated and keep their designer text.
            m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
            m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");

            Text = LanguageService.GetString("Form.Fax.Detail.frmAddressBook.Title");

            m_colName.Caption = LanguageService.GetString("Common.Column.RecipientName");
            m_colNumber.Caption = LanguageService.GetString("Common.Column.FaxNumber");
        }
		#endregion
		#region Helper Classes

		/// <summary>
		/// Wraps a recipient for the combo box, whose entry text comes from ToString, for example
		/// "Name - Fax: number".
		/// </summary>
		private class FaxRecipientHelper
        {
            /// <summary>
            /// The private setter fixes the wrapped recipient at construction.
            /// </summary>
            public FaxRecipient FaxRecipient { get; private set; }

            public FaxRecipientHelper(FaxRecipient recipient)
            {
                FaxRecipient = recipient;
            }

            public override string ToString()
            {
                // The label comes from PhoneNumberObj, while the number text comes from the
                // recipient's own PhoneNumber property, the same value the list's number column
                // shows.
                return string.Format("{0} - {1}: {2}", FaxRecipient.Name, 
                    FaxRecipient.PhoneNumberObj.Label, FaxRecipient.PhoneNumber);
            }
        }
		#endregion
	}
}
