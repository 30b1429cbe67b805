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
        public string Text;

        public MimePart(string raw)
        {
            raw = raw.Replace("\r\n", "\n");
            int split = raw.IndexOf("\n\n", StringComparison.Ordinal);
            string head = split < 0 ? raw : raw.Substring(0, split), body = split < 0 ? "" : raw.Substring(split + 2);
            string last = null;
            foreach (string line in head.Split('\n'))
            {
                if (line.Length > 0 && char.IsWhiteSpace(line[0]) && last != null) Headers[last] += " " + line.Trim();
                else if (line.IndexOf(':') > 0) Headers[last = line.Substring(0, line.IndexOf(':')).Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
            }
            string boundary = Param("Content-Type", "boundary");
            if (ContentType.StartsWith("multipart/") && boundary != null)
            {
                foreach (string part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None).Skip(1))
                    if (!part.StartsWith("--")) Parts.Add(new MimePart(part.TrimStart('\n')));
                return;
            }
            Text = Decode(body, Header("Content-Transfer-Encoding").ToLowerInvariant(), Param("Content-Type", "charset"));
        }

        public string Header(string name) { string value; return Headers.TryGetValue(name, out value) ? value : string.Empty; }

        public string ContentType { get { return Header("Content-Type").Split(';')[0].Trim().ToLowerInvariant(); } }

        public string FileName { get { return Param("Content-Disposition", "filename") ?? Param("Content-Type", "name"); } }

        public string Param(string header, string name)
        {
            Match m = Regex.Match(Header(header), name + "\\s*=\\s*(\"([^\"]*)\"|[^;\\s]+)", RegexOptions.IgnoreCase);
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Value) : null;
        }

        /// <summary>This part and every part below it.</summary>
        public IEnumerable<MimePart> All() { return new[] { this }.Concat(Parts.SelectMany(p => p.All())); }

        public static MimePart Load(string path) { return new MimePart(File.ReadAllText(path)); }

        private static string Decode(string body, string encoding, string charset)
        {
            Encoding enc;
            try { enc = charset == null ? Encoding.UTF8 : Encoding.GetEncoding(charset); }
            catch (ArgumentException) { enc = Encoding.UTF8; }
            if (encoding == "base64")
                return enc.GetString(Convert.FromBase64String(Regex.Replace(body, "\\s", "")));
            if (encoding != "quoted-printable")
                return body;
            var bytes = new List<byte>();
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
            MimePart plain = parts.FirstOrDefault(p => p.ContentType == "text/plain" || p.ContentType == "");
            if (plain != null) return plain.Text;
            MimePart html = parts.FirstOrDefault(p => p.ContentType == "text/html");
            return html == null ? string.Empty : HtmlLib.GetInnerText(html.Text);
        }
    }

    public static class HtmlLib
    {
        /// <summary>The text of an HTML document without its markup, scripts and styles.</summary>
        public static string GetInnerText(string html)
        {
            if (string.IsNullOrEmpty(html)) return string.Empty;
            string text = Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<br\\s*/?>|</p>|</div>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
            return Regex.Replace(text, "[ \\t]+", " ");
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
            attachments = all.Where(p => p != message && p.Text != null && p.FileName != null && p.ContentType != "message/rfc822").ToList();
        }

        public string RecipientFriendlyString { get { return message.Header("To"); } }

        /// <summary>The HTML body, or the plain text body when the message has no HTML.</summary>
        public string HtmlBody
        {
            get
            {
                List<MimePart> bodies = message.All().Where(p => p.Text != null && p.FileName == null).ToList();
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
