/*
 * A DevExpress message box form that can carry an extra help link below the message. The static
 * Show overloads translate WinForms MessageBoxButtons and MessageBoxIcon values into the button
 * results and system icon that XtraMessageBoxArgs expects, then run the form modally. When
 * showHelpLink is set, Load makes the link visible and enlarges the form to fit it. A click on the
 * link hides the box and opens frmHelpDoc with a text chosen by the HelpUsage value, which also
 * picks the link's caption. Title and link text follow the language service until the form is
 * disposed.
 */
using System;
using System.Drawing;

using System.Windows.Forms;

using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Library.FormLibrary
{
	/// <summary>
	/// Summary description for frmHelp.
	/// </summary>
	public class frmHelp : DevExpress.XtraEditors.XtraMessageBoxForm
	{
		private System.Windows.Forms.LinkLabel m_lblHelpLink;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Read by both Load and changeUILanguage, so it must be set before changeUILanguage runs
		/// in the constructor.
		/// </summary>
		private bool m_showHelpLink = false;
		/// <summary>
		/// Left at the enum default when the one-argument constructor is used. It builds the
		/// resource keys for the link caption and the help document text.
		/// </summary>
		private HelpUsage m_usage;

		public frmHelp(bool showHelpLink)
		{
			InitializeComponent();
			InitializeEvents();
			m_showHelpLink = showHelpLink;
			// Replaces DevExpress's process-wide editor localizer, so built-in strings such as
			// button captions come from the application's language support.
			DevExpress.XtraEditors.Controls.Localizer.Active = XtraEditorLanguageLocalizer.GetInstance();
			changeUILanguage();
		}
		public frmHelp(bool showHelpLink, HelpUsage usage)
		{
			InitializeComponent();
			InitializeEvents();
			m_showHelpLink = showHelpLink;
			m_usage = usage;
			DevExpress.XtraEditors.Controls.Localizer.Active = XtraEditorLanguageLocalizer.GetInstance();
			changeUILanguage();
		}
		private void InitializeEvents()
		{
			this.Load += new System.EventHandler(frmHelp_OnLoad);
			LanguageService.OnLanguageChanged += new LanguageChangedDlg(LanguageService_OnLanguageChanged);
		}
		/// <summary>
		/// Runs only when the link is requested. If the client area is narrower than the link plus
		/// 20 pixels, it is widened to that and made 10 plus the link height taller. The link is
		/// then placed at the current bottom of the client area, and the form grows by 20 plus the
		/// link height so the link shows below it. For example, a client width of 454 and a link
		/// width of 191 need no widening.
		/// </summary>
		private void frmHelp_OnLoad(object sender, System.EventArgs e)
		{
			if (m_showHelpLink)
			{
				m_lblHelpLink.Visible = true;
				if (ClientSize.Width < m_lblHelpLink.Width+20)
					ClientSize = new Size(m_lblHelpLink.Width +20, ClientSize.Height + 10 + m_lblHelpLink.Height);
				m_lblHelpLink.Location = new Point(m_lblHelpLink.Location.X, ClientSize.Height);
				Height += 20 + m_lblHelpLink.Height;
				m_lblHelpLink.Click += new System.EventHandler(m_lblHelpLink_Click);
			}
		}
		private void m_lblHelpLink_Click(object sender, System.EventArgs e)
		{
			// The message box is hidden before the help document opens modally over the main form,
			// so the two dialogs are not stacked.
			Hide();
			// The document text comes from the key Form.frmHelpDoc.<usage>.Text, where usage is
			// the HelpUsage name.
			using (frmHelpDoc frm = new frmHelpDoc(LanguageService.GetString(string.Format("Form.frmHelpDoc.{0}.Text",m_usage.ToString()))))
			{
				frm.ShowDialog(Global.FrmMain);
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				LanguageService.OnLanguageChanged -= new LanguageChangedDlg(LanguageService_OnLanguageChanged);

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmHelp));
			this.m_lblHelpLink = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// m_lblHelpLink
			// 
			this.m_lblHelpLink.AutoSize = true;
			this.m_lblHelpLink.Location = new System.Drawing.Point(24, 92);
			this.m_lblHelpLink.Name = "m_lblHelpLink";
			this.m_lblHelpLink.Size = new System.Drawing.Size(191, 13);
			this.m_lblHelpLink.TabIndex = 0;
			this.m_lblHelpLink.TabStop = true;
			this.m_lblHelpLink.Text = "Tell me how to enable access to Skype";
			this.m_lblHelpLink.Visible = false;
			// 
			// frmHelp
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(454, 135);
			this.Controls.Add(this.m_lblHelpLink);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmHelp";
			this.Text = "frmHelp";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Builds the help-link variant and returns the button the user chose. The
		/// XtraMessageBoxArgs argument 0 makes the first button the default.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string text, string caption, 
			MessageBoxButtons buttons, MessageBoxIcon icon, bool showHelpLink, HelpUsage usage)
		{
			frmHelp frm = new frmHelp(showHelpLink, usage);
			DialogResult[] dr = null;
			// Each MessageBoxButtons value becomes the list of results for the buttons, in display
			// order. Any other value leaves the list null.
			if (buttons == MessageBoxButtons.AbortRetryIgnore)
				dr = new DialogResult[] {DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore};
			else if (buttons == MessageBoxButtons.OK)
				dr = new DialogResult[] {DialogResult.OK};
			else if (buttons == MessageBoxButtons.OKCancel)
				dr = new DialogResult[] {DialogResult.OK, DialogResult.Cancel};
			else if (buttons == MessageBoxButtons.RetryCancel)
				dr = new DialogResult[] {DialogResult.Retry, DialogResult.Cancel};
			else if (buttons == MessageBoxButtons.YesNo)
				dr = new DialogResult[] {DialogResult.Yes, DialogResult.No};
			else if (buttons == MessageBoxButtons.YesNoCancel)
				dr = new DialogResult[] {DialogResult.Yes, DialogResult.No, DialogResult.Cancel};
			Icon ic = null;
			// The first matching branch decides: Asterisk maps to SystemIcons.Asterisk, Hand to
			// Error, Exclamation to Exclamation and Question to Question. Any other value gives no
			// icon.
			if (icon == MessageBoxIcon.Asterisk)
				ic = SystemIcons.Asterisk;
			else if (icon == MessageBoxIcon.Hand)
				ic = SystemIcons.Error;
			else if (icon == MessageBoxIcon.Exclamation)
				ic = SystemIcons.Exclamation;
			else if (icon == MessageBoxIcon.Hand)
				ic = SystemIcons.Hand;
			else if (icon == MessageBoxIcon.Asterisk)
				ic = SystemIcons.Information;
			else if (icon == MessageBoxIcon.Question)
				ic = SystemIcons.Question;
			else if (icon == MessageBoxIcon.Hand)
				ic = SystemIcons.Error;
			else if (icon == MessageBoxIcon.Exclamation)
				ic = SystemIcons.Warning;
			return frm.ShowMessageBoxDialog(new DevExpress.XtraEditors.XtraMessageBoxArgs(owner, 
				text, caption, dr, ic, 0));
		}

		/// <summary>
		/// Same translation as the other overload, but without a help link, so frmHelp works as a
		/// plain localized message box.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string text, string caption, 
			MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			frmHelp frm = new frmHelp(false);
			DialogResult[] dr = null;
			if (buttons == MessageBoxButtons.AbortRetryIgnore)
				dr = new DialogResult[] {DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore};
			else if (buttons == MessageBoxButtons.OK)
				dr = new DialogResult[] {DialogResult.OK};
			else if (buttons == MessageBoxButtons.OKCancel)
				dr = new DialogResult[] {DialogResult.OK, DialogResult.Cancel};
			else if (buttons == MessageBoxButtons.RetryCancel)
				dr = new DialogResult[] {DialogResult.Retry, DialogResult.Cancel};
			else if (buttons == MessageBoxButtons.YesNo)
				dr = new DialogResult[] {DialogResult.Yes, DialogResult.No};
			else if (buttons == MessageBoxButtons.YesNoCancel)
				dr = new DialogResult[] {DialogResult.Yes, DialogResult.No, DialogResult.Cancel};
			Icon ic = null;
			if (icon == MessageBoxIcon.Asterisk)
				ic = SystemIcons.Asterisk;
			else if (icon == MessageBoxIcon.Hand)
				ic = SystemIcons.Error;
			else if (icon == MessageBoxIcon.Exclamation)
				ic = SystemIcons.Exclamation;
			else if (icon == MessageBoxIcon.Hand)
				ic = SystemIcons.Hand;
			else if (icon == MessageBoxIcon.Asterisk)
				ic = SystemIcons.Information;
			else if (icon == MessageBoxIcon.Question)
				ic = SystemIcons.Question;
			else if (icon == MessageBoxIcon.Hand)
				ic = SystemIcons.Error;
			else if (icon == MessageBoxIcon.Exclamation)
				ic = SystemIcons.Warning;
			return frm.ShowMessageBoxDialog(new DevExpress.XtraEditors.XtraMessageBoxArgs(owner, 
				text, caption, dr, ic, 0));
		}

		#region Language Support
		private delegate void changeUILanguageDlg();

		private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
		{
			// The event can arrive on another thread, so the caption update is posted to the
			// form's UI thread.
			if (InvokeRequired)
				BeginInvoke(new changeUILanguageDlg(changeUILanguage));
			else
				changeUILanguage();
		}
		private void changeUILanguage()
		{
			if (!LanguageService.Enabled) return;
			this.Text = LanguageService.GetString(@"Form.frmHelp.Title");
			if (m_showHelpLink)
			{
				// The link caption is looked up as Form.frmHelp.lblHelpLink.<usage> and is only
				// refreshed when the link is in use.
				m_lblHelpLink.Text = LanguageService.GetString(string.Format("Form.frmHelp.lblHelpLink.{0}",m_usage.ToString()));
			}
		}
		#endregion

	}
}
