/*
 * A modal dialog for editing one postal address. The constructor builds the controls, fills the
 * type, province and country lists, defaults the result to Cancel and subscribes to language
 * changes. A caller assigns PostAddress to load values, shows the form, and reads PostAddress back
 * once the result is OK. The OK button closes with OK only when a type is given and at least one
 * of street, city, province, postal code or country is filled. Captions are set at construction
 * and again whenever LanguageService reports a change.
 */
using System;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Library.FormLibrary {
    public class frmAddress : DevExpress.XtraEditors.XtraForm {
	    private System.Windows.Forms.Label m_lblType;
	    private DevExpress.XtraEditors.ComboBoxEdit m_cboType;
	    private System.Windows.Forms.GroupBox m_grpAddress;
	    private DevExpress.XtraEditors.TextEdit m_txtCity;
	    private DevExpress.XtraEditors.TextEdit m_txtStreetAddress;
	    private DevExpress.XtraEditors.TextEdit m_txtPostalCode;
	    private DevExpress.XtraEditors.ComboBoxEdit m_cboProvince;
	    private DevExpress.XtraEditors.ComboBoxEdit m_cboCountry;
	    private System.Windows.Forms.Label m_lblCountry;
	    private System.Windows.Forms.Label m_lblState;
	    private System.Windows.Forms.Label m_lblCity;
	    private System.Windows.Forms.Label m_lblStreetAddress;
	    private System.Windows.Forms.Label m_lblPostalCode;
	    private DevExpress.XtraEditors.SimpleButton m_cmdOK;
	    private DevExpress.XtraEditors.SimpleButton m_cmdCancel;
	    private DevExpress.XtraEditors.TextEdit m_txtAdditional;
	    /// <summary>
	    /// Holds IsDefault from the PostAddress setter so the getter hands it back unchanged; no
	    /// control on the form edits it.
	    /// </summary>
	    private bool m_default;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Order matters: InitializeComponent creates the controls that initControls fills, and
        /// initControls must run before initEvents wires handlers to those controls.
        /// </summary>
        public frmAddress() { 
            InitializeComponent();
            initControls();
            initEvents();
        }

        private void initControls() {
            m_cboType.Properties.Items.Add("Business");
            m_cboType.Properties.Items.Add("Home");
            m_cboType.Properties.Items.Add("Mailing");
            m_cboType.Text = "";
            m_txtStreetAddress.Text = "";
            m_txtCity.Text = "";
            Library.FormLibrary.Common.fillProvinceList(m_cboProvince, "");
            Library.FormLibrary.Common.fillCountryList(m_cboCountry, "");
            m_txtPostalCode.Text = "";
            m_txtAdditional.Text = "";
            m_default = false;
            // Starting at Cancel means closing by the Cancel button or the window's close box
            // reports Cancel; only the validated OK path changes it.
            this.DialogResult = DialogResult.Cancel;
            this.Icon = Icon.FromHandle(new Bitmap(ControlIconList.ImageList.Images[ControlIconList.Address]).GetHicon());

            changeUILanguage();
        }

        private void initEvents() {
            this.Activated += new EventHandler(frmAddress_Activated);
            m_cmdOK.Click += new EventHandler(m_cmdOK_Click);
            m_cmdCancel.Click += new EventHandler(m_cmdCancel_Click);
            // The form subscribes to LanguageService's event here, and Dispose removes the handler
            // again. The new delegate in Dispose targets the same method and instance, so it
            // matches this one for removal.
            LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);
	    }

        protected override void Dispose( bool disposing ) {
            if( disposing ) {
			    LanguageService.OnLanguageChanged -= new LanguageChangedDlg(LanguageService_OnLanguageChanged);
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAddress));
			this.m_grpAddress = new System.Windows.Forms.GroupBox();
			this.m_txtAdditional = new DevExpress.XtraEditors.TextEdit();
			this.m_cboCountry = new DevExpress.XtraEditors.ComboBoxEdit();
			this.m_cboProvince = new DevExpress.XtraEditors.ComboBoxEdit();
			this.m_txtPostalCode = new DevExpress.XtraEditors.TextEdit();
			this.m_lblPostalCode = new System.Windows.Forms.Label();
			this.m_cboType = new DevExpress.XtraEditors.ComboBoxEdit();
			this.m_txtCity = new DevExpress.XtraEditors.TextEdit();
			this.m_lblCountry = new System.Windows.Forms.Label();
			this.m_lblState = new System.Windows.Forms.Label();
			this.m_lblCity = new System.Windows.Forms.Label();
			this.m_lblStreetAddress = new System.Windows.Forms.Label();
			this.m_lblType = new System.Windows.Forms.Label();
			this.m_txtStreetAddress = new DevExpress.XtraEditors.TextEdit();
			this.m_cmdOK = new DevExpress.XtraEditors.SimpleButton();
			this.m_cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.m_grpAddress.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_txtAdditional.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboCountry.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboProvince.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtPostalCode.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboType.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtCity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtStreetAddress.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// m_grpAddress
			// 
			this.m_grpAddress.Controls.Add(this.m_txtAdditional);
			this.m_grpAddress.Controls.Add(this.m_cboCountry);
			this.m_grpAddress.Controls.Add(this.m_cboProvince);
			this.m_grpAddress.Controls.Add(this.m_txtPostalCode);
			this.m_grpAddress.Controls.Add(this.m_lblPostalCode);
			this.m_grpAddress.Controls.Add(this.m_cboType);
			this.m_grpAddress.Controls.Add(this.m_txtCity);
			this.m_grpAddress.Controls.Add(this.m_lblCountry);
			this.m_grpAddress.Controls.Add(this.m_lblState);
			this.m_grpAddress.Controls.Add(this.m_lblCity);
			this.m_grpAddress.Controls.Add(this.m_lblStreetAddress);
			this.m_grpAddress.Controls.Add(this.m_lblType);
			this.m_grpAddress.Controls.Add(this.m_txtStreetAddress);
			this.m_grpAddress.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.m_grpAddress.Location = new System.Drawing.Point(12, 8);
			this.m_grpAddress.Name = "m_grpAddress";
			this.m_grpAddress.Size = new System.Drawing.Size(292, 208);
			this.m_grpAddress.TabIndex = 0;
			this.m_grpAddress.TabStop = false;
			this.m_grpAddress.Text = "Address details";
			// 
			// m_txtAdditional
			// 
			this.m_txtAdditional.EditValue = "";
			this.m_txtAdditional.Location = new System.Drawing.Point(20, 92);
			this.m_txtAdditional.Name = "m_txtAdditional";
			this.m_txtAdditional.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_txtAdditional.Properties.Appearance.Options.UseFont = true;
			this.m_txtAdditional.Size = new System.Drawing.Size(90, 19);
			this.m_txtAdditional.TabIndex = 11;
			// 
			// m_cboCountry
			// 
			this.m_cboCountry.EditValue = "";
			this.m_cboCountry.Location = new System.Drawing.Point(140, 170);
			this.m_cboCountry.Name = "m_cboCountry";
			this.m_cboCountry.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_cboCountry.Properties.Appearance.Options.UseFont = true;
			this.m_cboCountry.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																												  new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.m_cboCountry.Size = new System.Drawing.Size(136, 19);
			this.m_cboCountry.TabIndex = 5;
			// 
			// m_cboProvince
			// 
			this.m_cboProvince.EditValue = "";
			this.m_cboProvince.Location = new System.Drawing.Point(140, 128);
			this.m_cboProvince.Name = "m_cboProvince";
			this.m_cboProvince.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_cboProvince.Properties.Appearance.Options.UseFont = true;
			this.m_cboProvince.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																												   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.m_cboProvince.Size = new System.Drawing.Size(136, 19);
			this.m_cboProvince.TabIndex = 3;
			// 
			// m_txtPostalCode
			// 
			this.m_txtPostalCode.EditValue = "";
			this.m_txtPostalCode.Location = new System.Drawing.Point(20, 170);
			this.m_txtPostalCode.Name = "m_txtPostalCode";
			this.m_txtPostalCode.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_txtPostalCode.Properties.Appearance.Options.UseFont = true;
			this.m_txtPostalCode.Size = new System.Drawing.Size(114, 19);
			this.m_txtPostalCode.TabIndex = 4;
			// 
			// m_lblPostalCode
			// 
			this.m_lblPostalCode.AutoSize = true;
			this.m_lblPostalCode.Location = new System.Drawing.Point(20, 154);
			this.m_lblPostalCode.Name = "m_lblPostalCode";
			this.m_lblPostalCode.Size = new System.Drawing.Size(65, 17);
			this.m_lblPostalCode.TabIndex = 10;
			this.m_lblPostalCode.Text = "Postal code:";
			// 
			// m_cboType
			// 
			this.m_cboType.EditValue = "";
			this.m_cboType.Location = new System.Drawing.Point(20, 30);
			this.m_cboType.Name = "m_cboType";
			this.m_cboType.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_cboType.Properties.Appearance.Options.UseFont = true;
			this.m_cboType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																											 new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.m_cboType.Size = new System.Drawing.Size(112, 19);
			this.m_cboType.TabIndex = 0;
			// 
			// m_txtCity
			// 
			this.m_txtCity.EditValue = "";
			this.m_txtCity.Location = new System.Drawing.Point(20, 128);
			this.m_txtCity.Name = "m_txtCity";
			this.m_txtCity.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_txtCity.Properties.Appearance.Options.UseFont = true;
			this.m_txtCity.Size = new System.Drawing.Size(114, 19);
			this.m_txtCity.TabIndex = 2;
			// 
			// m_lblCountry
			// 
			this.m_lblCountry.AutoSize = true;
			this.m_lblCountry.Location = new System.Drawing.Point(140, 154);
			this.m_lblCountry.Name = "m_lblCountry";
			this.m_lblCountry.Size = new System.Drawing.Size(47, 17);
			this.m_lblCountry.TabIndex = 8;
			this.m_lblCountry.Text = "Country:";
			// 
			// m_lblState
			// 
			this.m_lblState.Location = new System.Drawing.Point(140, 112);
			this.m_lblState.Name = "m_lblState";
			this.m_lblState.Size = new System.Drawing.Size(80, 16);
			this.m_lblState.TabIndex = 6;
			this.m_lblState.Text = "State:";
			// 
			// m_lblCity
			// 
			this.m_lblCity.Location = new System.Drawing.Point(20, 112);
			this.m_lblCity.Name = "m_lblCity";
			this.m_lblCity.Size = new System.Drawing.Size(84, 16);
			this.m_lblCity.TabIndex = 4;
			this.m_lblCity.Text = "City:";
			// 
			// m_lblStreetAddress
			// 
			this.m_lblStreetAddress.Location = new System.Drawing.Point(20, 54);
			this.m_lblStreetAddress.Name = "m_lblStreetAddress";
			this.m_lblStreetAddress.Size = new System.Drawing.Size(80, 16);
			this.m_lblStreetAddress.TabIndex = 2;
			this.m_lblStreetAddress.Text = "Street address:";
			// 
			// m_lblType
			// 
			this.m_lblType.Location = new System.Drawing.Point(18, 14);
			this.m_lblType.Name = "m_lblType";
			this.m_lblType.Size = new System.Drawing.Size(80, 16);
			this.m_lblType.TabIndex = 0;
			this.m_lblType.Text = "Type:";
			// 
			// m_txtStreetAddress
			// 
			this.m_txtStreetAddress.EditValue = "";
			this.m_txtStreetAddress.Location = new System.Drawing.Point(20, 70);
			this.m_txtStreetAddress.Name = "m_txtStreetAddress";
			this.m_txtStreetAddress.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.m_txtStreetAddress.Properties.Appearance.Options.UseFont = true;
			this.m_txtStreetAddress.Size = new System.Drawing.Size(256, 19);
			this.m_txtStreetAddress.TabIndex = 1;
			// 
			// m_cmdOK
			// 
			this.m_cmdOK.Location = new System.Drawing.Point(76, 224);
			this.m_cmdOK.Name = "m_cmdOK";
			this.m_cmdOK.TabIndex = 3;
			this.m_cmdOK.Text = "&OK";
			// 
			// m_cmdCancel
			// 
			this.m_cmdCancel.Location = new System.Drawing.Point(156, 224);
			this.m_cmdCancel.Name = "m_cmdCancel";
			this.m_cmdCancel.TabIndex = 4;
			this.m_cmdCancel.Text = "&Cancel";
			// 
			// frmAddress
			// 
			this.Appearance.Font = new System.Drawing.Font("Tahoma", 8F);
			this.Appearance.Options.UseFont = true;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(318, 256);
			this.Controls.Add(this.m_cmdCancel);
			this.Controls.Add(this.m_grpAddress);
			this.Controls.Add(this.m_cmdOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAddress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Address";
			this.m_grpAddress.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_txtAdditional.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboCountry.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboProvince.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtPostalCode.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_cboType.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtCity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_txtStreetAddress.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        private void m_cmdOK_Click(object sender, EventArgs e) {
            // The type is checked first. When it is empty, a warning is shown and the form stays
            // open with the type box focused.
            if(m_cboType.Text == "") {
			    PELDEBEXMessageBox.Show(LanguageService.GetString("Message.frmAddress.1"), LanguageService.GetString("Message.frmAddress.2"),MessageBoxButtons.OK, MessageBoxIcon.Warning);
                m_cboType.Focus();
            }
            else if(m_txtStreetAddress.Text == "" && m_cboProvince.Text == "" && m_txtCity.Text == "" && m_cboCountry.Text == "" && m_txtPostalCode.Text == "") {
			    PELDEBEXMessageBox.Show(LanguageService.GetString("Message.frmAddress.3"), LanguageService.GetString("Message.frmAddress.4"),MessageBoxButtons.OK, MessageBoxIcon.Warning);
                m_txtStreetAddress.Focus();
            }
            else {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void m_cmdCancel_Click(object sender, EventArgs e) {
	        this.Close();
        }

        /// <summary>
        /// Runs on every activation, not only the first. It sets the selection length to the length
        /// of the type text.
        /// </summary>
        private void frmAddress_Activated(object sender, EventArgs e) {
            m_cboType.Focus();
            m_cboType.SelectionLength = m_cboType.Text.Length;
        }

        /// <summary>
        /// Each read builds a new PostAddress from the trimmed control text plus m_default, so
        /// later edits on the form don't alter an object already returned.
        /// </summary>
        public PostAddress PostAddress {
           get {
                PostAddress rescode = new PostAddress();

                rescode.Label = m_cboType.Text.Trim();
                rescode.Street = m_txtStreetAddress.Text.Trim();
                rescode.City = m_txtCity.Text.Trim();
                rescode.Province = m_cboProvince.Text.Trim();
                rescode.PostalCode = m_txtPostalCode.Text.Trim();
                rescode.Country = m_cboCountry.Text.Trim();
                rescode.IsDefault = m_default;
                rescode.Additional = m_txtAdditional.Text.Trim();

                return rescode;
           }
            set {
                // A non-empty label is added as a new list item and selected through the index
                // that Add returns. For example, setting "Home" leaves a second "Home" entry after
                // the three built-in ones.
                if(value.Label == null || value.Label == "") m_cboType.Text = "";
                else m_cboType.SelectedIndex = m_cboType.Properties.Items.Add(value.Label.Trim());

                if(value.Street == null || value.Street == "") m_txtStreetAddress.Text = "";
                else m_txtStreetAddress.Text = value.Street.Trim();

                if(value.City == null || value.City == "") m_txtCity.Text = "";
                else m_txtCity.Text = value.City.Trim();

                // Province and country are assigned as free text, so a value missing from the
                // filled lists still shows.
                if(value.Province == null || value.Province == "") m_cboProvince.Text = "";
                else m_cboProvince.Text = value.Province.Trim();

                if(value.PostalCode == null || value.PostalCode == "") m_txtPostalCode.Text = "";
                else m_txtPostalCode.Text = value.PostalCode.Trim();

                if(value.Country == null || value.Country == "") m_cboCountry.Text = "";
                else m_cboCountry.Text = value.Country.Trim();

                if(value.Additional == null || value.Additional == "") m_txtAdditional.Text = "";
                else m_txtAdditional.Text = value.Additional.Trim();

                m_default = value.IsDefault;
           }
        }

        private delegate void changeUILanguageDlg();

        /// <summary>
        /// The event may arrive on another thread. BeginInvoke queues changeUILanguage on the
        /// form's thread without making the caller wait.
        /// </summary>
        private void LanguageService_OnLanguageChanged(object sender, string newLanguage) {
		    if(this.InvokeRequired) {
			    changeUILanguageDlg refreshDelegate = new changeUILanguageDlg(changeUILanguage);
                this.BeginInvoke(refreshDelegate);
            } 
            else 
			    changeUILanguage();
        }

	    private void changeUILanguage() {
            // When the service is disabled, the English captions set by InitializeComponent stay
            // in place.
            if(!LanguageService.Enabled)
                return;

            m_grpAddress.Text = LanguageService.GetString("Common.Group.AddressDetails");
            m_lblPostalCode.Text = LanguageService.GetString("Common.Label.PostalCode");
            m_lblCountry.Text = LanguageService.GetString("Common.Label.Country");
            m_lblState.Text = LanguageService.GetString("Common.Label.State");
            m_lblCity.Text = LanguageService.GetString("Common.Label.City");
            m_lblStreetAddress.Text = LanguageService.GetString("Common.Label.Street");
            m_lblType.Text = LanguageService.GetString("Common.Label.Type");

            // The buttons lose their & mnemonics unless the looked-up strings include them.
            m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");
            m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");

	        this.Text = LanguageService.GetString("Form.Library.FormLibrary.frmAddress.Title");

        }


    }
}
