// Stand-in for DevExpress.XtraRichEdit (DevExpress WinForms rich edit, outside code no registry
// serves). RichEditControl is a Windows Forms RichTextBox that keeps an HTML text: HTML set in is
// shown as text, the HTML exporter hands the document out as HTML, and paste runs through the
// replaceable command factory service. Only what the callers use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Commands.Internal;
using DevExpress.XtraRichEdit.Export;
using DevExpress.XtraRichEdit.Services;

namespace DevExpress.XtraRichEdit
{
    public interface IRichEditControl
    {
        RichEditControl Control { get; }
    }

    public class BeforeExportEventArgs : EventArgs
    {
        public BeforeExportEventArgs(DocumentExporterOptions options) { Options = options; }
        public DocumentExporterOptions Options { get; }
    }

    public delegate void BeforeExportEventHandler(object sender, BeforeExportEventArgs e);

    /// <summary>
    /// Unlike the DevExpress control, which keeps a formatted document, this stub holds only plain
    /// text: HTML set in loses its formatting, and only text wrapped in a bare html body comes back
    /// out once the text has been edited.
    /// </summary>
    public class RichEditControl : RichTextBox, IRichEditControl
    {
        private readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();
        private string m_html, m_htmlShown;

        public RichEditControl()
        {
            Document = new Document(this);
            m_services[typeof(IRichEditCommandFactoryService)] = new RichEditCommandFactoryService(this);
        }

        RichEditControl IRichEditControl.Control => this;
        public Document Document { get; }
        public event BeforeExportEventHandler BeforeExport;

        /// <summary>The document as HTML: the HTML last set while its text is unchanged, else built from the text.</summary>
        public string HtmlText
        {
            get { return m_html != null && m_htmlShown == Text ? m_html : TextToHtml(Text); }
            set { m_html = value ?? ""; Text = HtmlToText(m_html); m_htmlShown = Text; }
        }

        public T GetService<T>() where T : class => m_services.TryGetValue(typeof(T), out object s) ? (T)s : null;

        public T ReplaceService<T>(T newService) where T : class
        {
            T old = GetService<T>();
            m_services[typeof(T)] = newService;
            return old;
        }

        /// <summary>Inserts HTML at the caret as its text.</summary>
        internal void InsertHtml(string html) { SelectedText = HtmlToText(html); }

        internal void RaiseBeforeExport(BeforeExportEventArgs e) { BeforeExport?.Invoke(this, e); }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.V) || keyData == (Keys.Shift | Keys.Insert))
            {
                RichEditCommand cmd = GetService<IRichEditCommandFactoryService>()?.CreateCommand(RichEditCommandId.PasteSelection);
                if (cmd != null) { cmd.Execute(); return true; }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        internal static string TextToHtml(string text)
        {
            string body = WebUtility.HtmlEncode(text ?? "").Replace("\r\n", "\n").Replace("\n", "<br>");
            return "<html><body>" + body + "</body></html>";
        }

        internal static string HtmlToText(string html)
        {
            string s = Regex.Replace(html ?? "", @"<(head|style|script)\b.*?</\1\s*>|<!--.*?-->", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"\s*[\r\n]+\s*", " ");
            s = Regex.Replace(s, @"<br\s*/?>|</(p|div|li|tr|h[1-6])\s*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, "<[^>]*>", "");
            return WebUtility.HtmlDecode(s).Trim('\n', ' ');
        }
    }
}

namespace DevExpress.XtraRichEdit.API.Native
{
    public class DocumentRange
    {
        internal DocumentRange(Document document) { Document = document; }
        internal Document Document { get; }
    }

    public class Document
    {
        private readonly RichEditControl m_control;
        internal Document(RichEditControl control) { m_control = control; Range = new DocumentRange(this); }

        public DocumentRange Range { get; }

        /// <summary>Exports the document as HTML after the control's BeforeExport event; the provider names external images and styles.</summary>
        public string GetHtmlText(DocumentRange range, IUriProvider provider)
        {
            HtmlDocumentExporterOptions options = new HtmlDocumentExporterOptions();
            m_control.RaiseBeforeExport(new BeforeExportEventArgs(options));
            string html = m_control.HtmlText;
            string meta = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + options.Encoding.WebName + "\">";
            int head = html.IndexOf("<head>", StringComparison.OrdinalIgnoreCase);
            if (head >= 0) return html.Insert(head + 6, meta);
            int tag = html.IndexOf("<html>", StringComparison.OrdinalIgnoreCase);
            return tag >= 0 ? html.Insert(tag + 6, "<head>" + meta + "</head>") : meta + html;
        }
    }
}

namespace DevExpress.XtraRichEdit.Export
{
    public class DocumentExporterOptions { }

    public class HtmlDocumentExporterOptions : DocumentExporterOptions
    {
        public Encoding Encoding { get; set; } = Encoding.UTF8;
    }
}

namespace DevExpress.XtraRichEdit.Utils
{
    public enum RichEditImageFormat { Unknown, Bmp, Emf, Exif, Gif, Icon, Jpeg, MemoryBmp, Png, Tiff, Wmf }

    public class RichEditImage
    {
        private readonly Image m_image;
        public RichEditImage(Image image, RichEditImageFormat rawFormat, string uri) { m_image = image; RawFormat = rawFormat; Uri = uri; }

        public RichEditImageFormat RawFormat { get; }
        public string Uri { get; }

        public byte[] GetImageBytes(RichEditImageFormat format)
        {
            ImageFormat f = format == RichEditImageFormat.Gif ? ImageFormat.Gif : format == RichEditImageFormat.Jpeg ? ImageFormat.Jpeg
                : format == RichEditImageFormat.Bmp ? ImageFormat.Bmp : format == RichEditImageFormat.Tiff ? ImageFormat.Tiff : ImageFormat.Png;
            using (MemoryStream ms = new MemoryStream()) { m_image.Save(ms, f); return ms.ToArray(); }
        }
    }
}

namespace DevExpress.XtraRichEdit.Services
{
    using DevExpress.XtraRichEdit.Utils;

    public interface IRichEditCommandFactoryService
    {
        RichEditCommand CreateCommand(RichEditCommandId id);
    }

    public interface IUriProvider
    {
        string CreateCssUri(string rootUri, string styleText, string relativeUri);
        string CreateImageUri(string rootUri, RichEditImage image, string relativeUri);
    }

    internal class RichEditCommandFactoryService : IRichEditCommandFactoryService
    {
        private readonly RichEditControl m_control;
        public RichEditCommandFactoryService(RichEditControl control) { m_control = control; }
        public RichEditCommand CreateCommand(RichEditCommandId id) => id == RichEditCommandId.PasteSelection ? new PasteSelectionCommand(m_control) : null;
    }
}

namespace DevExpress.XtraRichEdit.Commands
{
    public enum RichEditCommandId { None, PasteSelection }

    public abstract class RichEditCommand
    {
        protected RichEditCommand(IRichEditControl control) { Control = control; }
        public IRichEditControl Control { get; }
        public virtual bool CanExecute() => true;
        public abstract void Execute();
    }

    /// <summary>Runs the first of its paste commands that can take the clipboard's content.</summary>
    public class PasteSelectionCommand : RichEditCommand
    {
        public PasteSelectionCommand(IRichEditControl control) : base(control)
        {
            // Only RTF and plain text are tried, and PasteHtmlTextCommand is never added, so HTML
            // on the clipboard arrives only as whatever RTF or text comes with it, unlike
            // DevExpress, whose paste also takes HTML and images.
            Commands = new List<RichEditCommand> { new PasteRtfTextCommand(control), new PastePlainTextCommand(control) };
        }

        public List<RichEditCommand> Commands { get; }

        public override void Execute()
        {
            foreach (RichEditCommand c in Commands)
                if (c.CanExecute()) { c.Execute(); return; }
        }
    }
}

namespace DevExpress.XtraRichEdit.Commands.Internal
{
    public class PasteRtfTextCommand : RichEditCommand
    {
        public PasteRtfTextCommand(IRichEditControl control) : base(control) { }
        public override bool CanExecute() => Clipboard.ContainsText(TextDataFormat.Rtf);
        public override void Execute() { Control.Control.SelectedRtf = Clipboard.GetText(TextDataFormat.Rtf); }
    }

    public class PastePlainTextCommand : RichEditCommand
    {
        public PastePlainTextCommand(IRichEditControl control) : base(control) { }
        public override bool CanExecute() => Clipboard.ContainsText();
        public override void Execute() { Control.Control.SelectedText = Clipboard.GetText(); }
    }

    /// <summary>Pastes the fragment of the clipboard's HTML (CF_HTML) format.</summary>
    public class PasteHtmlTextCommand : RichEditCommand
    {
        public PasteHtmlTextCommand(IRichEditControl control) : base(control) { }
        public override bool CanExecute() => Clipboard.ContainsText(TextDataFormat.Html);

        public override void Execute()
        {
            string html = Clipboard.GetText(TextDataFormat.Html);
            int start = html.IndexOf("<!--StartFragment-->", StringComparison.OrdinalIgnoreCase);
            int end = html.IndexOf("<!--EndFragment-->", StringComparison.OrdinalIgnoreCase);
            if (start >= 0 && end > start) html = html.Substring(start + 20, end - start - 20);
            else { int tag = html.IndexOf('<'); if (tag > 0) html = html.Substring(tag); }
            Control.Control.InsertHtml(html);
        }
    }
}
