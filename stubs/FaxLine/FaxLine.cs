// Stand-in for the fax line (a fax modem/board and its fax service, driven by the fax server; a
// device, not code a registry serves). It takes a job, keeps the job's files as the fax (its own
// cover page, then the image attachments, become the pages of one TIFF) and reports the job's
// status; it dials nothing: a job to a number that the setting FaxLineUnreachable names (numbers
// separated by ';', compared by their digits) ends aborted, any other completes.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace FaxLine
{
    public enum FaxLineStatus
    {
        Pending,
        Sending,
        Completed,
        Aborted
    }

    public class FaxLineJob
    {
        public string JobId { get; internal set; }
        public string Number { get; internal set; }
        public string FaxFile { get; internal set; }
        public int Pages { get; internal set; }
        public FaxLineStatus Status { get; internal set; }
    }

    /// <summary>A cover page of the fax service's own (confident, fyi, generic, urgent, ...), filled from the job.</summary>
    public class FaxLineCoverPage
    {
        public string Name { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Note { get; set; }
    }

    public class FaxLineDevice
    {
        private static readonly FaxLineDevice instance = new FaxLineDevice();
        private readonly Dictionary<string, FaxLineJob> m_jobs = new Dictionary<string, FaxLineJob>();

        public static FaxLineDevice Instance { get { return instance; } }

        /// <summary>Where the jobs' files are kept.</summary>
        public string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "FaxLine");

        /// <summary>Raised when a job's status changes.</summary>
        public event Action<FaxLineJob> StatusChanged;

        /// <summary>Takes a job to the number (sent by Start); the fax is the cover page (when given) and the files (images as TIFF pages).</summary>
        public FaxLineJob Submit(string number, string[] files, FaxLineCoverPage cover)
        {
            FaxLineJob job = new FaxLineJob { JobId = Guid.NewGuid().ToString("N"), Number = number };
            string folder = Directory.CreateDirectory(Path.Combine(Folder, job.JobId)).FullName;
            job.FaxFile = Render(files, cover, Path.Combine(folder, "fax.tif"), out int pages);
            job.Pages = pages;
            lock (m_jobs) m_jobs[job.JobId] = job;
            SetStatus(job, FaxLineStatus.Pending);
            return job;
        }

        /// <summary>The pages that a job of these files would send, without sending.</summary>
        public string Preview(string[] files, FaxLineCoverPage cover)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Folder, "preview")).FullName;
            return Render(files, cover, Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tif"), out _);
        }

        public FaxLineJob GetJob(string jobId)
        {
            lock (m_jobs) return m_jobs.TryGetValue(jobId ?? "", out FaxLineJob job) ? job : null;
        }

        /// <summary>Stops a job (as a dropped line does).</summary>
        private void Abort(string jobId)
        {
            SetStatus(GetJob(jobId), FaxLineStatus.Aborted);
        }

        /// <summary>Sends a job (again, after an abort): it is aborted when its number cannot be reached.</summary>
        public void Start(string jobId)
        {
            FaxLineJob job = GetJob(jobId);
            if (job == null) throw new ArgumentException("No fax job " + jobId);
            SetStatus(job, FaxLineStatus.Sending);
            string unreachable = ConfigurationManager.AppSettings["FaxLineUnreachable"] ?? "";
            if (unreachable.Split(';').Any(n => Digits(n) == Digits(job.Number)))
                Abort(jobId);
            else
                SetStatus(job, FaxLineStatus.Completed);
        }

        private static string Digits(string number)
        {
            return new string((number ?? "").Where(char.IsDigit).ToArray());
        }

        private void SetStatus(FaxLineJob job, FaxLineStatus status)
        {
            job.Status = status;
            StatusChanged?.Invoke(job);
        }

        /// <summary>One uncompressed RGB page (its IFD, then its pixels) of a little-endian TIFF; links the next page unless last.</summary>
        private static void WritePage(BinaryWriter w, Bitmap page, bool last)
        {
            long ifd = w.BaseStream.Position;
            int count = 10, width = page.Width, height = page.Height;
            long bits = ifd + 2 + count * 12 + 4, pixels = bits + 6;
            ushort[][] tags =
            {
                new ushort[] { 256, 4 }, new ushort[] { 257, 4 }, new ushort[] { 258, 3 }, new ushort[] { 259, 3 }, new ushort[] { 262, 3 },
                new ushort[] { 273, 4 }, new ushort[] { 277, 3 }, new ushort[] { 278, 4 }, new ushort[] { 279, 4 }, new ushort[] { 284, 3 }
            };
            uint[] values = { (uint)width, (uint)height, (uint)bits, 1, 2, (uint)pixels, 3, (uint)height, (uint)(width * height * 3), 1 };
            w.Write((ushort)count);
            for (int t = 0; t < count; t++)
            {
                w.Write(tags[t][0]);
                w.Write(tags[t][1]);
                w.Write(tags[t][0] == 258 ? 3u : 1u);
                w.Write(values[t]);
            }
            long next = pixels + width * height * 3 + (width * height) % 2;
            w.Write(last ? 0u : (uint)next);
            w.Write(new byte[] { 8, 0, 8, 0, 8, 0 });
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = page.GetPixel(x, y);
                    w.Write(new[] { c.R, c.G, c.B });
                }
            if ((width * height) % 2 == 1) w.Write((byte)0);
        }

        /// <summary>The service's cover page: its name as the title, then the sender, recipient, subject and note.</summary>
        private static Image Draw(FaxLineCoverPage cover)
        {
            Bitmap page = new Bitmap(340, 440);
            using (Graphics g = Graphics.FromImage(page))
            using (Font title = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold))
            using (Font text = new Font(FontFamily.GenericSansSerif, 10))
            {
                g.Clear(Color.White);
                g.DrawString(cover.Name.ToUpperInvariant(), title, Brushes.Black, 20, 20);
                g.DrawString(string.Format("To: {0}\nFrom: {1}\nSubject: {2}\n\n{3}", cover.To, cover.From, cover.Subject, cover.Note),
                    text, Brushes.Black, new RectangleF(20, 80, 300, 340));
            }
            return page;
        }

        /// <summary>The cover page and the image files become the pages of one TIFF; otherwise the first file is kept as it is.</summary>
        private static string Render(string[] files, FaxLineCoverPage cover, string tiff, out int pages)
        {
            List<Image> images = new List<Image>();
            if (cover != null) images.Add(Draw(cover));
            foreach (string file in files)
                try { images.Add(Image.FromFile(file)); } catch (Exception) { }
            pages = Math.Max(images.Count, files.Length == 0 ? 0 : 1);
            if (images.Count == 0)
            {
                if (files.Length == 0) return null;
                string copy = Path.ChangeExtension(tiff, Path.GetExtension(files[0]));
                File.Copy(files[0], copy, true);
                return copy;
            }
            using (BinaryWriter w = new BinaryWriter(File.Create(tiff)))
            {
                w.Write(new byte[] { 73, 73, 42, 0 });
                w.Write(8u);
                for (int p = 0; p < images.Count; p++)
                    WritePage(w, new Bitmap(images[p]), p == images.Count - 1);
            }
            images.ForEach(i => i.Dispose());
            return tiff;
        }
    }
}
