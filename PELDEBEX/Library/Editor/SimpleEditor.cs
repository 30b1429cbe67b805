using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.Services;

namespace PELDEBEX.Library.Editor
{
    /// <summary>
    /// The HTML editor of comments, notes and e-mails: a RichEditControl whose paste keeps HTML
    /// (CustomCommandFactoryService) and whose HTML is exported for e-mail (EmailExporter).
    /// </summary>
    public class SimpleEditor : UserControl
    {
        private readonly RichEditControl m_control;
        private string m_html, m_textOfHtml;

        /// <summary>Raised with the new HTML whenever the content changes.</summary>
        public event Action<string> ContentChanged;

        public SimpleEditor()
        {
            m_control = new RichEditControl { Dock = DockStyle.Fill };
            IRichEditCommandFactoryService service = m_control.GetService<IRichEditCommandFactoryService>();
            m_control.ReplaceService<IRichEditCommandFactoryService>(new CustomCommandFactoryService(m_control, service));
            m_control.TextChanged += delegate
            {
                Action<string> handler = ContentChanged;
                if (handler != null)
                    handler(Html);
            };
            Controls.Add(m_control);
        }

        /// <summary>The HTML last set while its text is untouched, else the e-mail export of the content.</summary>
        public string Html
        {
            get { return m_textOfHtml != null && m_control.Text == m_textOfHtml ? m_html : new EmailExporter(m_control).Export(); }
            set
            {
                m_html = value;
                m_control.HtmlText = value ?? string.Empty;
                m_textOfHtml = m_control.Text;
            }
        }

        public bool ReadOnly
        {
            get { return m_control.ReadOnly; }
            set { m_control.ReadOnly = value; }
        }

        public string SelectedText
        {
            get { return m_control.SelectedText; }
        }

        /// <summary>Shows the HTML file at the path.</summary>
        public void LoadDocument(string path)
        {
            Html = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        public void SelectAll()
        {
            m_control.SelectAll();
        }

        public void SetCursorToEnd()
        {
            m_control.SelectionStart = m_control.TextLength;
            m_control.SelectionLength = 0;
        }

        public void ScrollToBottom()
        {
            SetCursorToEnd();
            m_control.ScrollToCaret();
        }

        public new bool Focus()
        {
            return m_control.Focus();
        }
    }
}
