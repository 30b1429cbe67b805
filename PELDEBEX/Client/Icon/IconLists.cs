/*
 * Image lists for the client's controls and file listings. ControlIconList and Control32IconList
 * each build, on first use, one list with an image for every index constant, so the same index
 * selects the matching image at either size. ShellIconList hands out one image index per file type
 * and adds a new image the first time a type is seen; ShellLargeIconList is its 32-pixel variant
 * with its own instance.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PELDEBEX.Client.Icon
{
    /// <summary>The images of the controls, by index. The images themselves are blank placeholders.</summary>
    public static class ControlIconList
    {
        /// <summary>
        /// The constants run without gaps from 0 to Unknown (47), and both lists add images up to
        /// Unknown inclusive, which gives 48 images; a constant placed after Unknown needs the loop
        /// bounds moved as well.
        /// </summary>
        public const int All = 0, Address = 1, Attachment = 2, AttachmentHeader = 3, Audio = 4, Category = 5,
            Comment = 6, Company = 7, CompanyLocal = 8, Contact = 9, Copy = 10, Date = 11, Email = 12,
            EmailHeader = 13, EmailIncoming = 14, EmailIncomingComment = 15, EmailOutgoing = 16,
            EmailOutgoingComment = 17, Explorer = 18, Failed = 19, Fax = 20, FaxIncoming = 21,
            FaxIncomingComment = 22, FaxOutgoing = 23, FaxOutgoingComment = 24, Find = 25, Forward = 26,
            ImportanceHigh = 27, ImportanceLow = 28, Incoming = 29, Known = 30, MoveDown = 31, MoveUp = 32,
            Open = 33, Opportunity = 34, Outgoing = 35, Paste = 36, Project = 37, Remove = 38, RemoveBlack = 39,
            RemoveSpam = 40, Reply = 41, ReplyAll = 42, SharedCompany = 43, Star = 44, Success = 45, Task = 46,
            Unknown = 47;

        private static ImageList imageList;

        public static ImageList ImageList
        {
            get
            {
                if (imageList == null)
                {
                    imageList = new ImageList { ImageSize = new Size(16, 16) };
                    for (int i = 0; i <= Unknown; i++)
                        imageList.Images.Add(new Bitmap(16, 16));
                }
                return imageList;
            }
        }
    }

    /// <summary>The large (32x32) images of the controls, by the same indexes (blank placeholders).</summary>
    public static class Control32IconList
    {
        public const int Email = ControlIconList.Email;

        private static ImageList imageList;

        public static ImageList ImageList
        {
            get
            {
                if (imageList == null)
                {
                    imageList = new ImageList { ImageSize = new Size(32, 32) };
                    // Bounded by ControlIconList.Unknown, so this list has the same count, and
                    // Email (12) points at the same slot in both sizes.
                    for (int i = 0; i <= ControlIconList.Unknown; i++)
                        imageList.Images.Add(new Bitmap(32, 32));
                }
                return imageList;
            }
        }
    }

    /// <summary>One image per file type, added as files are shown (blank placeholders here).</summary>
    public class ShellIconList
    {
        private static ShellIconList instance;
        private readonly Dictionary<string, int> indexes = new Dictionary<string, int>();

        protected ShellIconList(int size)
        {
            ImageList = new ImageList { ImageSize = new Size(size, size) };
        }

        public static ShellIconList InstanceOf()
        {
            // Created lazily with 16-pixel images; because the field is static, InstanceOf called
            // through ShellLargeIconList still returns this 16-pixel instance.
            return instance ?? (instance = new ShellIconList(16));
        }

        public ImageList ImageList { get; private set; }

        /// <summary>The index of the image of the file's type, added when new.</summary>
        public int AddIcon(string filepath)
        {
            string type = getFileType(filepath);
            int index;
            if (!indexes.TryGetValue(type, out index))
            {
                // The new image's index is the count before adding, so the third new type gets
                // index 2; indexes are kept per instance, so the 16-pixel and 32-pixel lists
                // number types independently.
                index = ImageList.Images.Count;
                ImageList.Images.Add(new Bitmap(ImageList.ImageSize.Width, ImageList.ImageSize.Height));
                indexes.Add(type, index);
            }
            return index;
        }

        public int addIcon(string filepath)
        {
            return AddIcon(filepath);
        }

        /// <summary>The file's type as shown to the user: its extension.</summary>
        public string getFileType(string filepath)
        {
            string extension = Path.GetExtension(filepath);
            // Types are compared by their upper-cased extension, so report.pdf and SCAN.PDF both
            // give PDF File and share one image; a name with no extension, or a null path, gives
            // File.
            return string.IsNullOrEmpty(extension) ? "File" : extension.TrimStart('.').ToUpperInvariant() + " File";
        }
    }

    public class ShellLargeIconList : ShellIconList
    {
        private static ShellLargeIconList instance;

        private ShellLargeIconList() : base(32) { }

        /// <summary>
        /// The 32-pixel list is reached only through this lower-case instanceOf; the inherited
        /// InstanceOf returns the 16-pixel base instance.
        /// </summary>
        public static ShellLargeIconList instanceOf()
        {
            return instance ?? (instance = new ShellLargeIconList());
        }
    }
}
