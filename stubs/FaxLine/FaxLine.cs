// Stand-in for the fax line (a fax modem/board and its fax service, driven by the fax server; a
// device, not code a registry serves). It takes a job, keeps the job's files as the fax (its own
// cover page, then every page of the image attachments, and for each attachment that it cannot
// draw, a PDF say, a plain page naming it, become the pages of one TIFF) and reports the job's
// status; it dials nothing: a job to a number that the setting FaxLineUnreachable names (numbers
// separated by ';', compared by their digits) ends aborted, any other completes. Each job is kept
// in its own folder (the fax and job.txt: number, pages, status), so that the service knows it
// again after a restart. It receives a fax when a TIFF is put into its Inbox folder (made when the
// fax server listens), named by the calling number ("555 0100100.tif").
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
        private readonly System.Threading.Timer m_inbox;

        private FaxLineDevice()
        {
            m_inbox = new System.Threading.Timer(state =>
            {
                try { Receive(); }
                finally { m_inbox.Change(1000, System.Threading.Timeout.Infinite); }
            }, null, 1000, System.Threading.Timeout.Infinite);
        }

        public static FaxLineDevice Instance { get { return instance; } }

        /// <summary>Where the jobs' files are kept.</summary>
        public string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "FaxLine");

        /// <summary>Where a fax comes in: a TIFF named by the calling number.</summary>
        public string Inbox { get { return Path.Combine(Folder, "Inbox"); } }

        /// <summary>Raised when a job's status changes.</summary>
        public event Action<FaxLineJob> StatusChanged;

        /// <summary>Raised when a fax has come in (a completed job of the calling number).</summary>
        public event Action<FaxLineJob> Received;

        /// <summary>Takes a job to the number (sent by Start); the fax is the cover page (when given) and the files (images as TIFF pages).</summary>
        public FaxLineJob Submit(string number, string[] files, FaxLineCoverPage cover)
        {
            FaxLineJob job = new FaxLineJob { JobId = Guid.NewGuid().ToString("N"), Number = number };
            string folder = Directory.CreateDirectory(Path.Combine(Folder, job.JobId)).FullName;
            job.FaxFile = Render(files, cover, Path.Combine(folder, "fax.tif"), out int pages);
            job.Pages = pages;
            SetStatus(job, FaxLineStatus.Pending);
            return job;
        }

        /// <summary>Takes each fax put (moved, whole) into the inbox, made when someone listens.</summary>
        private void Receive()
        {
            if (Received == null) return;
            foreach (string file in Directory.GetFiles(Directory.CreateDirectory(Inbox).FullName, "*.tif"))
            {
                FaxLineJob job = new FaxLineJob { JobId = Guid.NewGuid().ToString("N"), Number = Path.GetFileNameWithoutExtension(file) };
                string fax = Path.Combine(Directory.CreateDirectory(Path.Combine(Folder, job.JobId)).FullName, "fax.tif");
                try
                {
                    File.Move(file, fax);
                    using (Image image = Image.FromFile(fax))
                        job.Pages = image.GetFrameCount(FrameDimension.Page);
                }
                catch (Exception) { continue; }
                job.FaxFile = fax;
                SetStatus(job, FaxLineStatus.Completed);
                Received?.Invoke(job);
            }
        }

        /// <summary>The pages that a job of these files would send, without sending.</summary>
        public string Preview(string[] files, FaxLineCoverPage cover)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Folder, "preview")).FullName;
            return Render(files, cover, Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tif"), out _);
        }

        /// <summary>The job as its folder keeps it, or null.</summary>
        public FaxLineJob GetJob(string jobId)
        {
            string folder = Path.Combine(Folder, jobId ?? "");
            if (string.IsNullOrEmpty(jobId) || !File.Exists(Path.Combine(folder, "job.txt"))) return null;
            string[] kept = File.ReadAllLines(Path.Combine(folder, "job.txt"));
            return new FaxLineJob
            {
                JobId = jobId, Number = kept[0], Pages = int.Parse(kept[1]), Status = (FaxLineStatus)Enum.Parse(typeof(FaxLineStatus), kept[2]),
                FaxFile = File.Exists(Path.Combine(folder, "fax.tif")) ? Path.Combine(folder, "fax.tif") : null
            };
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
            File.WriteAllLines(Path.Combine(Folder, job.JobId, "job.txt"), new[] { job.Number, job.Pages.ToString(), status.ToString() });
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

        /// <summary>A plain page that names a file which the line cannot draw.</summary>
        private static Image Name(string file)
        {
            return Draw(new FaxLineCoverPage { Name = Path.GetFileName(file), Note = "This document could not be printed to fax pages." });
        }

        /// <summary>The cover page, every page of the image files and a page naming each other file become the pages of one TIFF; null when there is none.</summary>
        private static string Render(string[] files, FaxLineCoverPage cover, string tiff, out int pages)
        {
            List<Image> images = new List<Image>();
            if (cover != null) images.Add(Draw(cover));
            foreach (string file in files)
            {
                Image image;
                try { image = Image.FromFile(file); }
                catch (Exception) { images.Add(Name(file)); continue; }
                using (image)
                    for (int frame = 0; frame < image.GetFrameCount(FrameDimension.Page); frame++)
                    {
                        image.SelectActiveFrame(FrameDimension.Page, frame);
                        images.Add(new Bitmap(image));
                    }
            }
            pages = images.Count;
            if (images.Count == 0) return null;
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
