#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using log4net;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.CommonLibrary;

#endregion

namespace PELDEBEX.Library.Comment
{
    public class frmComment : XtraForm
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private EventArgs m_args;
        private SimpleButton m_cmdCancel;
        private SimpleButton m_cmdOK;

        /// <summary>
        /// HTML editor of the comment.
        /// </summary>
        private PELDEBEX.Library.Editor.SimpleEditor m_ctrlHtmlEditor;
        private string m_oldHtmlText;

        private IContainer components = null;

        public frmComment() : this(false)
        {
        }

        public frmComment(bool readOnly)
        {
            InitializeComponent();
            InitEvents();
            // Set after InitializeComponent, because the designer sets ReadOnly to false.
            m_ctrlHtmlEditor.ReadOnly = readOnly;
            m_ctrlHtmlEditor.Focus();
        }

        /// <summary>
        /// string of the html file
        /// </summary>
        public string HtmlFile
        {
            set { m_ctrlHtmlEditor.LoadDocument(value); }
        }

        // as parameter for Save()
        public EventArgs Args
        {
            set { m_args = value; }
        }

        /// <summary>
        /// Change this before the form loads, since the OK button state is read only in the Load
        /// handler.
        /// </summary>
        public bool ReadOnly
        {
            set { m_ctrlHtmlEditor.ReadOnly = value; }
        }

        /// <summary>
        /// Init all events availible for this form.
        /// </summary>
        private void InitEvents()
        {
            m_cmdOK.Click += m_cmdOK_Click;
            m_cmdCancel.Click += m_cmdCancel_Click;
            Load += frmComment_Load;
            LanguageService.OnLanguageChanged += LanguageService_OnLanguageChanged;
        }

        public event SaveEventHandler Save;

        /// <summary>
        /// Sets the Html text to the dialog.
        /// </summary>
        /// <param name="htmlTextItem">Html text to be set.</param>
        /// <param name="appendTimestamp">Indicates if a timstamp (Current UTC Date/Time) should be appended or not.</param>
        public void SetHtmlText(HtmlTextItem htmlTextItem, bool appendTimestamp)
        {
            if (appendTimestamp)
            {
                string timestampHtml;

                // An empty note gets only the time and a line break; otherwise a horizontal rule
                // separates the new entry from the existing text.
                if (IsEmptyHtml(htmlTextItem.HtmlText))
                    timestampHtml = string.Format("{0}<br/>", DateTime.UtcNow);
                else
                    timestampHtml = string.Format("<hr>{0}{1}<br/>", Environment.NewLine, DateTime.UtcNow);

                // The search is case-insensitive, so "</BODY>" is found too; the timestamp goes
                // just before it so it stays inside the body. Without a closing body tag it is
                // appended at the end.
                int iBodyEnd = htmlTextItem.HtmlText == null ? -1 : htmlTextItem.HtmlText.ToLower().IndexOf("</body>");

                if (iBodyEnd > -1)
                    htmlTextItem.HtmlText = string.Format("{0}{1}{2}", htmlTextItem.HtmlText.Substring(0, iBodyEnd), timestampHtml,
                                                          htmlTextItem.HtmlText.Substring(iBodyEnd));
                else
                    htmlTextItem.HtmlText = string.Format("{0}{1}", htmlTextItem.HtmlText, timestampHtml);
            }

            // The stored copy includes any added timestamp, so confirming after only adding a
            // timestamp counts as no change.
            m_ctrlHtmlEditor.Html = m_oldHtmlText = htmlTextItem.HtmlText;
        }

        public void SetHtmlText(HtmlTextItem htmlTextItem)
        {
            SetHtmlText(htmlTextItem, false);
        }

        /// <summary>
        /// Check if the HMTL is empty.
        /// </summary>
        /// <param name="htmlText">It can be null or an HTML text "skeleton" without any message.</param>
        /// <returns><c>true</c> if the HTML text is empty or <c>false</c> otherwise.</returns>
        private static bool IsEmptyHtml(string htmlText)
        {
            // The check is case-sensitive and expects a bare "<body>" tag; its "+ 6" is the length
            // of "<body>". If neither tag is found both sides are -1 and 5, so the text counts as
            // non-empty.
            return string.IsNullOrEmpty(htmlText) || htmlText.IndexOf("<body>") + 6 == htmlText.IndexOf("</body>");
        }

        /// <summary>
        /// Handles the Load event of the frmComment control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void frmComment_Load(object sender, EventArgs e)
        {
            // In read-only mode OK is disabled, so only Cancel can close the dialog with a button.
            m_cmdOK.Enabled = !m_ctrlHtmlEditor.ReadOnly;
            // Scrolls to the end, where a newly added timestamp sits.
            m_ctrlHtmlEditor.ScrollToBottom();
        }

        /// <summary>
        /// Handles the Click event of the m_cmdOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void m_cmdOK_Click(object sender, EventArgs e)
        {
            // Only text that differs from what was set is reported; an unchanged note closes
            // without raising Save.
            if (m_oldHtmlText == m_ctrlHtmlEditor.Html)
            {
                m_logger.Info("No change on comment. ignore it.");
                Close();
                return;
            }
            m_logger.Info("Comment changed.");

            // The caller's Args object is passed back unchanged with the edited text.
            if (Save != null)
                Save(this, new SaveEventArgs(new HtmlTextItem(m_ctrlHtmlEditor.Html, string.Empty), m_args));
            Close();
        }

        /// <summary>
        /// Handles the Click event of the m_cmdCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void m_cmdCancel_Click(object sender, EventArgs e)
        {
            m_logger.Info("Cancel save comment.");
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void LanguageService_OnLanguageChanged(object sender, string newLanguage)
        {
            // The language event may arrive on another thread; controls are updated only on the UI
            // thread.
            if (InvokeRequired)
                BeginInvoke(new ChangeUILanguageDlg(ChangeUILanguage));
            else
                ChangeUILanguage();
        }

        private void ChangeUILanguage()
        {
            // When the language service is off, the designer texts stay.
            if (!LanguageService.Enabled)
                return;
            Text = LanguageService.GetString("Form.Comment.Title");
            m_cmdCancel.Text = LanguageService.GetString("Common.Button.Cancel");
            m_cmdOK.Text = LanguageService.GetString("Common.Button.Ok");
        }

        private delegate void ChangeUILanguageDlg();

        public delegate void SaveEventHandler(object sender, SaveEventArgs args);

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and 
        /// its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; 
        /// false to release only unmanaged resources. </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The language service keeps a handler to this form until it is removed here, so
                // the form would otherwise stay reachable after closing.
                LanguageService.OnLanguageChanged -= LanguageService_OnLanguageChanged;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmComment));
            m_cmdCancel = new SimpleButton();
            m_cmdOK = new SimpleButton();
            m_ctrlHtmlEditor = new PELDEBEX.Library.Editor.SimpleEditor();
            SuspendLayout();
            // 
            // m_cmdCancel
            // 
            m_cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            m_cmdCancel.Location = new Point(608, 362);
            m_cmdCancel.Name = "m_cmdCancel";
            m_cmdCancel.Size = new Size(74, 28);
            m_cmdCancel.TabIndex = 2;
            m_cmdCancel.Text = "&Cancel";
            // 
            // m_cmdOK
            // 
            m_cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_cmdOK.Location = new Point(528, 362);
            m_cmdOK.Name = "m_cmdOK";
            m_cmdOK.Size = new Size(74, 28);
            m_cmdOK.TabIndex = 1;
            m_cmdOK.Text = "&OK";
            // 
            // m_ctrlHtmlEditor
            // 
            m_ctrlHtmlEditor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_ctrlHtmlEditor.BackColor = Color.Transparent;
            m_ctrlHtmlEditor.Html = "<html><head></head><body></body></html>";
            m_ctrlHtmlEditor.Location = new Point(2, -3);
            m_ctrlHtmlEditor.Name = "m_ctrlHtmlEditor";
            m_ctrlHtmlEditor.ReadOnly = false;
            m_ctrlHtmlEditor.Size = new Size(690, 355);
            m_ctrlHtmlEditor.TabIndex = 3;
            // 
            // frmComment
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(694, 402);
            Controls.Add(m_ctrlHtmlEditor);
            Controls.Add(m_cmdCancel);
            Controls.Add(m_cmdOK);
            Icon = (Icon) resources.GetObject("$this.Icon");
            Name = "frmComment";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Comment";
            ResumeLayout(false);
        }

        #endregion
    }
}
