// Stand-in for the phone system (PBX, a device outside this code): an HTTP server on 127.0.0.1 that
// answers the requests of the audio/visual workers (GPIIRequest): ListRecordings/ListVoicemails
// (limit, start_id) and FetchRecording/FetchVoicemail (id, offset; one Base64 chunk per answer).
// The recordings are the files of FOLDER/recordings, the voicemails those of FOLDER/voicemails, named
// SOURCE-DESTINATION.EXT; an item's id is its place in name order (from 1), its time the file's.
// Usage: mono PbxStandIn.exe PORT FOLDER
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace PbxStandIn
{
    public class Pbx : IDisposable
    {
        private const int ChunkSize = 4096;
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public Pbx(int port, string folder)
        {
            this.folder = folder;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "PBX stand-in" }.Start();
        }

        public static void Main(string[] args)
        {
            using (new Pbx(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("PBX stand-in listening on 127.0.0.1:" + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() { listener.Close(); }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.Url.Segments.Last(), context.Request.QueryString));
                    context.Response.ContentType = "text/xml";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception ex) { context.Response.StatusCode = 500; Console.Error.WriteLine(ex); }
                context.Response.Close();
            }
        }

        private string Answer(string request, System.Collections.Specialized.NameValueCollection query)
        {
            string[] files = Directory.GetFiles(Path.Combine(folder, request.EndsWith("Voicemails") || request.EndsWith("Voicemail") ? "voicemails" : "recordings"))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
            var items = new StringBuilder();
            if (request.StartsWith("List"))
            {
                int after = int.Parse(query["start_id"] ?? "0"), limit = int.Parse(query["limit"] ?? "100");
                for (int i = after; i < files.Length && i < after + limit; i++)
                {
                    var file = new FileInfo(files[i]);
                    string[] parties = Path.GetFileNameWithoutExtension(file.Name).Split('-');
                    items.AppendFormat("<Item><Id>{0}</Id><Timestamp>{1}</Timestamp><Size>{2}</Size><FileExt>{3}</FileExt><Duration>{4}</Duration><Source>{5}</Source><Destination>{6}</Destination></Item>",
                        i + 1, (long)(file.LastWriteTimeUtc - new DateTime(1970, 1, 1)).TotalSeconds, file.Length, file.Extension,
                        file.Length / 16000, SecurityElement.Escape(parties[0]), SecurityElement.Escape(parties.Length > 1 ? parties[1] : ""));
                }
            }
            else
            {
                byte[] data = File.ReadAllBytes(files[int.Parse(query["id"]) - 1]);
                int offset = Math.Min(int.Parse(query["offset"] ?? "0"), data.Length);
                items.AppendFormat("<Item><Data>{0}</Data></Item>", Convert.ToBase64String(data, offset, Math.Min(ChunkSize, data.Length - offset)));
            }
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><GPIIResponse><Response>" + items + "</Response></GPIIResponse>";
        }
    }
}
