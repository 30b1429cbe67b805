/*
 * Produces an HTML string of a rich-edit control's whole document, encoded as UTF-8, for use as
 * e-mail content. Export hooks BeforeExport only around GetHtmlText, so the encoding override
 * reaches that one export. It also passes this object as the URI provider. Stylesheets then get an
 * empty URI, and each image is written to a file under the global temp folder whose absolute path
 * becomes the image's reference.
 */
namespace PELDEBEX.Library.Editor
{
    using System;
    using System.IO;
    using System.Text;
    using DevExpress.XtraRichEdit;
    using DevExpress.XtraRichEdit.API.Native;
    using DevExpress.XtraRichEdit.Export;
    using DevExpress.XtraRichEdit.Services;
    using DevExpress.XtraRichEdit.Utils;

    internal class EmailExporter : IUriProvider
    {
        RichEditControl Control { get; set; }

        public EmailExporter(RichEditControl control)
        {
            this.Control = control;
        }

        public string Export()
        {
            this.Control.BeforeExport += this.Control_BeforeExport;

            string result = this.Control.Document.GetHtmlText(this.Control.Document.Range, this);

            this.Control.BeforeExport -= this.Control_BeforeExport;

            return result;
        }

        private void Control_BeforeExport(object sender, BeforeExportEventArgs e)
        {
            var controlOptions = e.Options as HtmlDocumentExporterOptions;
            
            if (controlOptions != null)
            {
                controlOptions.Encoding = Encoding.UTF8;
            }
        }

        public string CreateCssUri(string rootUri, string styleText, string relativeUri)
        {
            return string.Empty;
        }
    
        public string CreateImageUri(string rootUri, RichEditImage image, string relativeUri)
        {
            RichEditImageFormat imageFormat = image.RawFormat;
            
            // Exif images and in-memory bitmaps are saved as PNG. A source URI ending in .gif, in
            // any case, forces GIF and overrides that choice.
            if (imageFormat == RichEditImageFormat.Exif || imageFormat == RichEditImageFormat.MemoryBmp)
            { 
                imageFormat = RichEditImageFormat.Png;
            }

            if (image.Uri != null && image.Uri.EndsWith(".gif", StringComparison.CurrentCultureIgnoreCase))
            {
                imageFormat = RichEditImageFormat.Gif;
            }

            // GetTempFileName only supplies a unique name. Its zero-byte file is deleted below,
            // and the name is reused inside TempPath with the lowercased format as its extension,
            // e.g. tmp1A2B.tmp with Png becomes tmp1A2B.png.
            string sourceName = Path.GetTempFileName();
            string destinationName = Path.ChangeExtension(sourceName, imageFormat.ToString().ToLower());
            string absolutePath = Path.Combine(PELDEBEX.Client.Global.Global.TempPath, Path.GetFileName(destinationName));
            
            File.Delete(sourceName);
            
            var memoryStream = new MemoryStream(image.GetImageBytes(imageFormat));
            var fileStream = new FileStream(absolutePath, FileMode.Create);

            memoryStream.WriteTo(fileStream);
            fileStream.Close();
            
            return absolutePath;
        }
    }
}
