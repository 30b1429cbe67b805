/*
 * Opens a message in a window for reading, replying, replying to all or forwarding. Four action
 * keys each call Open with a fixed EditorMode. Open takes the stored message file, or the path
 * that the server's EmailDB read returns when no file is on disk, and passes it as an EmailMsg to
 * frmEmailEditor. The form's constructor does all the work at once. It fills the recipient,
 * subject and HTML body according to the mode, and for replies and forwards it quotes the original
 * under an encoded header block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Email.Editor.EventArgs;
using PELDEBEX.Library.Chilkat;

namespace PELDEBEX.Client.Email.Editor
{
    /// <summary>
    /// Chooses how frmEmailEditor fills its fields; only View makes the form read-only.
    /// </summary>
    public enum EditorMode { View, Reply, ReplyAll, Forward }

    /// <summary>Opens an e-mail's message in an editor window: to read it, or to answer or forward it.</summary>
    [Module("Email.Editor.Modules.EmailEditor", InstantiateOnRegistration = true)]
    public class EmailEditor : BaseClass
    {
        /// <summary>
        /// The four handlers ignore the key and sender and differ only in the mode they pass to
        /// Open.
        /// </summary>
        public override void RegisterHandlers()
        {
            AddSupportedAction("Email.Editor.SupportedKeys.ViewEmail", (key, sender, e) => Open(e, EditorMode.View));
            AddSupportedAction("Email.Editor.SupportedKeys.ReplyEmail", (key, sender, e) => Open(e, EditorMode.Reply));
            AddSupportedAction("Email.Editor.SupportedKeys.ReplyAllEmail", (key, sender, e) => Open(e, EditorMode.ReplyAll));
            AddSupportedAction("Email.Editor.SupportedKeys.ForwardEmail", (key, sender, e) => Open(e, EditorMode.Forward));
        }

        /// <summary>
        /// The event data must be a ViewEmailEventArgs, or the cast throws. The form is shown
        /// modeless with the main window as its owner, and Open always returns null.
        /// </summary>
        private static System.EventArgs Open(System.EventArgs e, EditorMode mode)
        {
            ViewEmailEventArgs args = (ViewEmailEventArgs)e;
            // a message not downloaded yet (a new e-mail opened from its alert) is read from the server
            string path = PELDEBEX.Library.CommonLibrary.Disk.IsValidFile(args.BinaryFilePath) ? args.BinaryFilePath
                : Access.Proxy.ServerProvider.Server.EmailDB.Read(args.ItemId, true, false).BinaryFilePath;
            frmEmailEditor form = new frmEmailEditor(mode, args.ItemId, new EmailMsg(path));
            form.Show(Global.Global.FrmMain);
            return null;
        }
    }

    /// <summary>An e-mail as read, or as composed from a message that it answers or forwards.</summary>
    public class frmEmailEditor : DevExpress.XtraEditors.XtraForm
    {
        private readonly DevExpress.XtraEditors.TextEdit m_txtTo = new DevExpress.XtraEditors.TextEdit { Name = "m_txtTo", Dock = DockStyle.Top };
        private readonly DevExpress.XtraEditors.TextEdit m_txtSubject = new DevExpress.XtraEditors.TextEdit { Name = "m_txtSubject", Dock = DockStyle.Top };
        private readonly PELDEBEX.Library.Editor.SimpleEditor m_edtBody = new PELDEBEX.Library.Editor.SimpleEditor { Name = "m_edtBody", Dock = DockStyle.Fill };

        public frmEmailEditor(EditorMode mode, Guid itemId, EmailMsg message)
        {
            Mode = mode;
            ItemId = itemId;
            Width = 640;
            Height = 480;
            // The body is added first and the To box last. Docking is laid out from the last-added
            // control, so To lands at the very top, Subject beneath it, and the body fills what is
            // left.
            Controls.Add(m_edtBody);
            Controls.Add(m_txtSubject);
            Controls.Add(m_txtTo);
            string from = message.GetHeaderField("From"), subject = message.GetHeaderField("Subject");
            string header = string.Format("<hr><p>From: {0}<br>Sent: {1}<br>To: {2}<br>Subject: {3}</p>",
                WebUtility.HtmlEncode(from), WebUtility.HtmlEncode(message.GetHeaderField("Date")),
                WebUtility.HtmlEncode(message.RecipientFriendlyString), WebUtility.HtmlEncode(subject));
            // There is no default case, so a mode outside the four leaves every field empty.
            switch (mode)
            {
                case EditorMode.View:
                    m_txtTo.Text = from;
                    m_txtSubject.Text = subject;
                    m_edtBody.Html = message.HtmlBody;
                    m_txtTo.ReadOnly = m_txtSubject.ReadOnly = m_edtBody.ReadOnly = true;
                    break;
                case EditorMode.Reply:
                case EditorMode.ReplyAll:
                    List<string> to = new List<string> { from };
                    // reply all: the sender and every other recipient, each once
                    if (mode == EditorMode.ReplyAll)
                        to.AddRange(Addresses(message.RecipientFriendlyString).Concat(Addresses(message.GetHeaderField("Cc"))));
                    // Empty entries are dropped and duplicates are removed ignoring case,
                    // comparing whole strings. Example: From "a@x", To "b@x, A@X" and an empty Cc
                    // give "a@x; b@x".
                    m_txtTo.Text = string.Join("; ", to.Where(a => a.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase));
                    m_txtSubject.Text = Prefixed("RE: ", subject);
                    // The leading empty paragraph leaves a line to type in above the quoted
                    // message.
                    m_edtBody.Html = "<p></p>" + header + message.HtmlBody;
                    break;
                case EditorMode.Forward:
                    m_txtSubject.Text = Prefixed("FW: ", subject);
                    List<string> files = new List<string>();
                    for (int i = 0; i < message.NumAttachments; i++)
                        files.Add(message.GetAttachmentFilename(i));
                    // The attachment line appears only when there is at least one attachment; its
                    // file names are joined with commas and encoded.
                    m_edtBody.Html = "<p></p>" + header + (files.Count == 0 ? "" : "<p>Attachments: " + WebUtility.HtmlEncode(string.Join(", ", files)) + "</p>") + message.HtmlBody;
                    break;
            }
            // The window title is the subject after any RE: or FW: prefix has been added.
            Text = m_txtSubject.Text;
        }

        public EditorMode Mode { get; private set; }
        public Guid ItemId { get; private set; }

        /// <summary>The addresses of a header (a comma separated list).</summary>
        private static IEnumerable<string> Addresses(string header)
        {
            // Each piece is trimmed; an empty header or a trailing comma yields empty pieces,
            // which the caller's length filter drops.
            return header.Split(',').Select(a => a.Trim());
        }

        /// <summary>The subject with the prefix, unless it already starts with it.</summary>
        private static string Prefixed(string prefix, string subject)
        {
            // The prefix is compared without its trailing space and ignoring case. For example,
            // "Re: hi" stays "Re: hi", while "hi" becomes "RE: hi".
            return subject.StartsWith(prefix.Trim(), StringComparison.OrdinalIgnoreCase) ? subject : prefix + subject;
        }
    }
}
