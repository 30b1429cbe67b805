using System.Drawing;

namespace PELDEBEX.Library.Image
{
    public static class ImageUtils
    {
        /// <summary>The image scaled to fit the size, keeping its proportions.</summary>
        public static System.Drawing.Image ResizeImage(System.Drawing.Image image, int width, int height)
        {
            double scale = System.Math.Min((double)width / image.Width, (double)height / image.Height);
            int w = System.Math.Max(1, (int)(image.Width * scale)), h = System.Math.Max(1, (int)(image.Height * scale));
            Bitmap result = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(result))
                g.DrawImage(image, 0, 0, w, h);
            return result;
        }
    }
}
