/*
 * Parses MIME text from MHT and EML files into a tree of MimePart objects. Each part has
 * case-insensitive headers and holds either child parts (multipart with a boundary) or decoded
 * text. Leaf parts always set Text and Raw, so callers flatten the tree with All() and keep parts
 * whose Text is non-null. MhtLib, EmailMsg and EmailLib then pick parts by content type, file
 * name, Content-Location or Content-ID. HtmlLib strips markup with regular expressions to give
 * plain text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace PELDEBEX.Library.Chilkat
{
    /// <summary>One MIME entity (an MHT or EML file, or a part of one): its headers and decoded text.</summary>
    internal class MimePart
    {
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly List<MimePart> Parts = new List<MimePart>();
        public string Text, Raw;

        public MimePart(string raw)
        {
            // Normalizing to \n lets the blank line that ends the headers be found as "\n\n", and
            // lets headers be split on '\n'.
            raw = raw.Replace("\r\n", "\n");
            int split = raw.IndexOf("\n\n", StringComparison.Ordinal);
            // With no blank line, the whole text counts as headers and the body is empty.
            string head = split < 0 ? raw : raw.Substring(0, split), body = split < 0 ? "" : raw.Substring(split + 2);
            string last = null;
            foreach (string line in head.Split('\n'))
            {
                // A line starting with whitespace continues the previous header after a space. A
                // line with a colon past its first character starts a header, and a repeated name
                // overwrites the earlier value. Other lines are dropped.
                if (line.Length > 0 && char.IsWhiteSpace(line[0]) && last != null) Headers[last] += " " + line.Trim();
                else if (line.IndexOf(':') > 0) Headers[last = line.Substring(0, line.IndexOf(':')).Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
            }
            string boundary = Param("Content-Type", "boundary");
            // A multipart part without a boundary parameter falls through and is decoded as a
            // single leaf.
            if (ContentType.StartsWith("multipart/") && boundary != null)
            {
                // Skip(1) drops the preamble before the first delimiter, and the piece after
                // "--b--" starts with "--" and is dropped. For example, "pre\n--b\nA\n--b--\n"
                // splits into "pre\n", "\nA\n" and "--\n", and only "A\n" becomes a part.
                foreach (string part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None).Skip(1))
                    if (!part.StartsWith("--")) Parts.Add(new MimePart(part.TrimStart('\n')));
                return;
            }
            // Raw keeps the still-encoded body, which ConvertMhtToHtml writes out as bytes for
            // base64 parts.
            Raw = body;
            // A missing Content-Transfer-Encoding gives an empty string, so Decode returns the
            // body unchanged.
            Text = Decode(body, Header("Content-Transfer-Encoding").ToLowerInvariant(), Param("Content-Type", "charset"));
        }

        public string Header(string name) { string value; return Headers.TryGetValue(name, out value) ? value : string.Empty; }

        /// <summary>
        /// Parameters are dropped and the type is lower-cased: "Text/HTML; charset=utf-8" gives
        /// "text/html". A missing header gives "".
        /// </summary>
        public string ContentType { get { return Header("Content-Type").Split(';')[0].Trim().ToLowerInvariant(); } }

        /// <summary>
        /// Null when neither header carries a file name; EmailMsg uses that null to tell bodies
        /// from attachments.
        /// </summary>
        public string FileName { get { return Param("Content-Disposition", "filename") ?? Param("Content-Type", "name"); } }

        public string Param(string header, string name)
        {
            // Group 2 holds a quoted value and group 1 an unquoted token up to ';' or whitespace.
            // For example, 'multipart/related; boundary="abc"' gives abc.
            Match m = Regex.Match(Header(header), name + "\\s*=\\s*(\"([^\"]*)\"|[^;\\s]+)", RegexOptions.IgnoreCase);
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value) : null;
        }

        /// <summary>This part and every part below it.</summary>
        public IEnumerable<MimePart> All() { return new[] { this }.Concat(Parts.SelectMany(p => p.All())); }

        public static MimePart Load(string path) { return new MimePart(File.ReadAllText(path)); }

        private static string Decode(string body, string encoding, string charset)
        {
            Encoding enc;
            // An unknown charset name makes GetEncoding throw ArgumentException, which falls back
            // to UTF-8.
            try { enc = charset == null ? Encoding.UTF8 : Encoding.GetEncoding(charset); }
            catch (ArgumentException) { enc = Encoding.UTF8; }
            if (encoding == "base64")
                return enc.GetString(Convert.FromBase64String(Regex.Replace(body, "\\s", "")));
            if (encoding != "quoted-printable")
                return body;
            var bytes = new List<byte>();
            // Soft line breaks ("=" at a line end) are removed, rejoining the wrapped lines.
            body = body.Replace("=\n", "");
            for (int i = 0; i < body.Length; i++)
                if (body[i] == '=' && i + 2 < body.Length && Uri.IsHexDigit(body[i + 1]) && Uri.IsHexDigit(body[i + 2]))
                {
                    bytes.Add(Convert.ToByte(body.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(enc.GetBytes(body[i].ToString()));
            return enc.GetString(bytes.ToArray());
        }
    }

    public static class MhtLib
    {
        /// <summary>The text of an MHT document: its plain text part, or the text of its HTML part.</summary>
        public static string GetTextBody(string path)
        {
            List<MimePart> parts = MimePart.Load(path).All().Where(p => p.Text != null).ToList();
            // A part with no Content-Type counts as plain text, and plain text wins over HTML
            // here.
            MimePart plain = parts.FirstOrDefault(p => p.ContentType == "text/plain" || p.ContentType == "");
            if (plain != null) return plain.Text;
            MimePart html = parts.FirstOrDefault(p => p.ContentType == "text/html");
            return html == null ? string.Empty : HtmlLib.GetInnerText(html.Text);
        }

        /// <summary>
        /// Unpacks an MHT document into a new folder below tempFolder: its HTML part as an HTML file,
        /// and each other part that it names by Content-Location or Content-ID as a file that the
        /// HTML points at. Returns the HTML file.
        /// </summary>
        public static string ConvertMhtToHtml(string path, string tempFolder)
        {
            List<MimePart> parts = MimePart.Load(path).All().Where(p => p.Text != null).ToList();
            // Falls back to the first leaf of any type. Non-HTML text is HTML-encoded inside pre
            // so it shows verbatim.
            MimePart main = parts.FirstOrDefault(p => p.ContentType == "text/html") ?? parts.FirstOrDefault();
            // A fresh GUID-named folder per call keeps repeated conversions from overwriting each
            // other.
            string folder = Directory.CreateDirectory(Path.Combine(tempFolder, Guid.NewGuid().ToString("N"))).FullName;
            string html = main == null ? string.Empty : main.ContentType == "text/html" ? main.Text : "<pre>" + WebUtility.HtmlEncode(main.Text) + "</pre>";
            int n = 0;
            foreach (MimePart part in parts.Where(p => p != main))
            {
                string location = part.Header("Content-Location"), cid = part.Header("Content-ID").Trim('<', '>');
                if (location.Length == 0 && cid.Length == 0) continue;
                // The counter prefix keeps names unique, and characters other than word
                // characters, dots and hyphens become "_". For example, Content-ID "<img1@x>" as
                // the first named part gives "0_img1_x".
                string name = (n++) + "_" + Regex.Replace(Path.GetFileName(location.Length > 0 ? location : cid), "[^\\w.-]", "_");
                if (part.Header("Content-Transfer-Encoding").Equals("base64", StringComparison.OrdinalIgnoreCase))
                    File.WriteAllBytes(Path.Combine(folder, name), Convert.FromBase64String(Regex.Replace(part.Raw, "\\s", "")));
                else
                    File.WriteAllText(Path.Combine(folder, name), part.Text);
                // References are rewritten by plain string replacement to the relative file name;
                // Content-ID references carry a "cid:" prefix in the HTML.
                if (location.Length > 0) html = html.Replace(location, name);
                if (cid.Length > 0) html = html.Replace("cid:" + cid, name);
            }
            string file = Path.Combine(folder, "index.htm");
            File.WriteAllText(file, html);
            return file;
        }
    }

    public static class HtmlLib
    {
        /// <summary>The text of an HTML document without its markup, scripts and styles.</summary>
        public static string GetInnerText(string html)
        {
            if (string.IsNullOrEmpty(html)) return string.Empty;
            // The backreference requires the matching close tag. Singleline lets a script span
            // lines, and the lazy match stops at the first close.
            string text = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // Line breaks are put in before the remaining tags become spaces, so paragraph
            // structure survives.
            text = Regex.Replace(text, "<br\\s*/?>|</p>|</div>", "\n", RegexOptions.IgnoreCase);
            // Entities are decoded only after tags are removed, so a decoded "&lt;" is not taken
            // for a tag.
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
            return Regex.Replace(text, "[ \\t]+", " ");
        }

        /// <summary>The text of an HTML document, its lines trimmed and blank runs of lines joined.</summary>
        public static string HtmlToText(string html, bool ifKeepLinks)
        {
            string text = string.Join("\n", GetInnerText(html).Split('\n').Select(l => l.Trim()));
            // Runs of three or more newlines shrink to one blank line: "a\n\n\n\nb" gives
            // "a\n\nb".
            return Regex.Replace(text, "\n{3,}", "\n\n").Trim();
        }
    }

    public static class EmailLib
    {
        /// <summary>Reads an EML file; the body is its HTML, or its plain text when it has no HTML.</summary>
        public static global::Chilkat.Email LoadEmlFromPath(string path)
        {
            // Only Body is filled on the returned object.
            return new global::Chilkat.Email { Body = new EmailMsg(path).HtmlBody };
        }
    }

    /// <summary>An e-mail message read from an EML file.</summary>
    public class EmailMsg
    {
        private readonly MimePart message;
        private readonly List<MimePart> attachments, attachedMessages;

        public EmailMsg(string path)
        {
            message = MimePart.Load(path);
            List<MimePart> all = message.All().ToList();
            attachedMessages = all.Where(p => p.ContentType == "message/rfc822").ToList();
            // Leaf parts other than the root that carry a file name. Embedded messages are leaves
            // too, but are kept apart in attachedMessages.
            attachments = all.Where(p => p != message && p.Text != null && p.FileName != null && p.ContentType != "message/rfc822").ToList();
        }

        public string RecipientFriendlyString { get { return message.Header("To"); } }

        /// <summary>A header of the message (From, Cc, Subject, Date, ...), empty when it has none.</summary>
        public string GetHeaderField(string name) { return message.Header(name); }

        /// <summary>The HTML body, or the plain text body when the message has no HTML.</summary>
        public string HtmlBody
        {
            get
            {
                List<MimePart> bodies = message.All().Where(p => p.Text != null && p.FileName == null).ToList();
                // Parts with file names are excluded; the first HTML part in tree order wins over
                // the first plain one.
                MimePart body = bodies.FirstOrDefault(p => p.ContentType == "text/html") ?? bodies.FirstOrDefault(p => p.ContentType == "text/plain" || p.ContentType == "");
                return body == null ? string.Empty : body.Text;
            }
        }

        public int NumAttachments { get { return attachments.Count; } }

        public string GetAttachmentFilename(int index) { return attachments[index].FileName; }

        public int NumAttachedMessages { get { return attachedMessages.Count; } }

        public string GetAttachedMessageFilename(int index) { return attachedMessages[index].FileName; }
    }
}
