/*
 * Shows one e-mail's header and body in a read-only editor, driven entirely by the four action
 * keys registered in RegisterHandlers. Load fills the header and body and records the shown
 * e-mail. Loading shows the header and a download-progress line in place of the body. Reset clears
 * everything and hides the control. Since ShowHeader makes the control visible, any Load or
 * Loading reveals it and only Reset hides it again. Focus or edits in the body update a
 * last-activity time, which other code reads through the GetLastTimestamp key.
 */
using System;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Email.Preview.EventArgs;
using PELDEBEX.Library.Chilkat;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.Editor;

namespace PELDEBEX.Client.Email.Preview
{
    /// <summary>
    /// The preview of the e-mail focused in a list: its header and its body (the preview file, else
    /// the body of its message); while the message downloads, its header and how far the download is.
    /// </summary>
    [Module("Email.Preview.Modules.ctrlEmailPreview", AllowMultipleInstances = true)]
    public class ctrlEmailPreview : BaseUserControl
    {
        private readonly Label m_lblHeader = new Label { Name = "m_lblHeader", Dock = DockStyle.Top, Height = 48 };
        private readonly SimpleEditor m_edtBody = new SimpleEditor { Name = "m_edtBody", Dock = DockStyle.Fill, ReadOnly = true };
        /// <summary>
        /// Stays DateTime.MinValue until the body is first entered or changed, and is kept in UTC.
        /// </summary>
        private DateTime m_lastTimestamp = DateTime.MinValue;

        public ctrlEmailPreview()
        {
            // the log panel addresses its preview by this id
            InstanceId = "EmailLogPreview";
            Dock = DockStyle.Fill;
            // Hidden until the first Load or Loading reaches ShowHeader.
            Visible = false;
            // The fill editor is added before the top-docked header, so in WinForms docking the
            // header takes its 48 pixels first and the body fills what remains.
            Controls.Add(m_edtBody);
            Controls.Add(m_lblHeader);
            // the time the user last worked in the preview, which the lists wait on before opening editors
            m_edtBody.ContentChanged += delegate { m_lastTimestamp = DateTime.UtcNow; };
            m_edtBody.Enter += delegate { m_lastTimestamp = DateTime.UtcNow; };
        }

        /// <summary>The e-mail shown, or null.</summary>
        public NewEmailEventArgs Email { get; private set; }

        public override void RegisterHandlers()
        {
            AddSupportedAction("Email.Preview.SupportedKeys.Load", OnLoad);
            AddSupportedAction("Email.Preview.SupportedKeys.Loading", OnLoading);
            AddSupportedAction("Email.Preview.SupportedKeys.Reset", OnReset);
            // Unlike the other three handlers, which return null, this one answers with a snapshot
            // of the time taken when the action runs.
            AddSupportedAction("Email.Preview.SupportedKeys.GetLastTimestamp", (key, sender, e) => new GetLastTimestampEventArgs(m_lastTimestamp));
        }

        private System.EventArgs OnLoad(string key, object sender, System.EventArgs e)
        {
            // The cast expects LoadEmailEventArgs; any other argument type throws
            // InvalidCastException.
            NewEmailEventArgs args = ((LoadEmailEventArgs)e).Args;
            // ?? only replaces a null name, so an empty display name is shown as empty rather than
            // falling back to the address.
            ShowHeader(args.Email.Subject, args.Email.FromName ?? args.Email.From, args.Email.ToName ?? args.Email.To, args.Email.SentOn);
            // The preview file wins; without it the parsed message body is used as HTML; with
            // neither file the body is emptied.
            if (Disk.IsValidFile(args.PreviewFilePath))
                m_edtBody.LoadDocument(args.PreviewFilePath);
            else
                m_edtBody.Html = Disk.IsValidFile(args.BinaryFilePath) ? EmailLib.LoadEmlFromPath(args.BinaryFilePath).Body : string.Empty;
            // Set only after the body is shown; Loading never touches Email, so the previously
            // loaded e-mail stays reported while another downloads.
            Email = args;
            return null;
        }

        private System.EventArgs OnLoading(string key, object sender, System.EventArgs e)
        {
            LoadingEmailEventArgs args = (LoadingEmailEventArgs)e;
            ShowHeader(args.Subject, args.From, args.To, args.SentOn);
            // The body text becomes the two formatted sizes, e.g. current then total separated by
            // " / ", replaced on every progress call.
            m_edtBody.Html = string.Format("{0} / {1}", Format.FormatSize(args.Current), Format.FormatSize(args.Total));
            return null;
        }

        private System.EventArgs OnReset(string key, object sender, System.EventArgs e)
        {
            // The only path that clears Email and hides the control.
            Email = null;
            m_lblHeader.Text = string.Empty;
            m_edtBody.Html = string.Empty;
            Visible = false;
            return null;
        }

        private void ShowHeader(string subject, string from, string to, DateTime sentOn)
        {
            // Three header lines: the subject, then sender → recipient, then the sent time in
            // local time using the general short "g" format.
            m_lblHeader.Text = string.Format("{0}\r\n{1} → {2}\r\n{3:g}", subject, from, to, sentOn.ToLocalTime());
            Visible = true;
            // Raises the preview above sibling controls in the same parent so it is not hidden
            // behind them.
            BringToFront();
        }
    }
}
