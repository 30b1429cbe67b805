using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace PELDEBEX.Library.ImageViewer
{
    /// <summary>Shows the pages of an image file (a fax's TIFF), one at a time, with page buttons and a footer.</summary>
    public class ctrlImageViewer : UserControl
    {
        private readonly PictureBox m_picPage = new PictureBox { Name = "m_picPage", Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Panel m_pnlFooter = new Panel { Name = "m_pnlFooter", Dock = DockStyle.Bottom, Height = 28 };
        private readonly Button m_btnPrevious = new Button { Name = "m_btnPrevious", Text = "<", Dock = DockStyle.Left, Width = 40 };
        private readonly Button m_btnNext = new Button { Name = "m_btnNext", Text = ">", Dock = DockStyle.Right, Width = 40 };
        private readonly Label m_lblPage = new Label { Name = "m_lblPage", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private readonly ProgressBar m_prgLoading = new ProgressBar { Name = "m_prgLoading", Dock = DockStyle.Top, Height = 8, Visible = false };
        private System.Drawing.Image m_image;

        public delegate void ImageModifiedDelegate(object sender, string path);

        /// <summary>Raised when the shown file is changed and saved.</summary>
        public event ImageModifiedDelegate ImageModified;

        public ctrlImageViewer()
        {
            m_pnlFooter.Controls.AddRange(new Control[] { m_lblPage, m_btnPrevious, m_btnNext });
            Controls.AddRange(new Control[] { m_picPage, m_prgLoading, m_pnlFooter });
            m_btnPrevious.Click += delegate { ShowPage(Page - 1); };
            m_btnNext.Click += delegate { ShowPage(Page + 1); };
        }

        public int PageCount { get; private set; }

        /// <summary>The page shown, from 0.</summary>
        public int Page { get; private set; }

        /// <summary>Shows the first page of the file.</summary>
        public void load(string path)
        {
            unload();
            using (FileStream stream = File.OpenRead(path))
                m_image = System.Drawing.Image.FromStream(new MemoryStream(ReadAll(stream)));
            PageCount = m_image.GetFrameCount(FrameDimension.Page);
            m_prgLoading.Visible = false;
            ShowPage(0);
        }

        private static byte[] ReadAll(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        public void unload()
        {
            m_picPage.Image = null;
            if (m_image != null) m_image.Dispose();
            m_image = null;
            PageCount = 0;
            m_lblPage.Text = "";
        }

        /// <summary>Shows how much of the file has come.</summary>
        public void loading(int total, int current)
        {
            m_prgLoading.Visible = true;
            m_prgLoading.Maximum = Math.Max(total, 1);
            m_prgLoading.Value = Math.Min(Math.Max(current, 0), m_prgLoading.Maximum);
        }

        public void setFooterVisible(bool visible)
        {
            m_pnlFooter.Visible = visible;
        }

        private void ShowPage(int page)
        {
            if (m_image == null || page < 0 || page >= PageCount) return;
            Page = page;
            m_image.SelectActiveFrame(FrameDimension.Page, page);
            m_picPage.Image = new Bitmap(m_image);
            m_lblPage.Text = (page + 1) + " / " + PageCount;
            m_btnPrevious.Enabled = page > 0;
            m_btnNext.Enabled = page < PageCount - 1;
        }
    }
}
