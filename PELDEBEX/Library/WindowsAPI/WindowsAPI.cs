using System;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace PELDEBEX.Library.WindowsAPI
{
    /// <summary>Window helpers, done through Windows Forms so that they work on every platform.</summary>
    public class WindowsAPI
    {
        /// <summary>Brings the window of the handle in front of the others.</summary>
        public static void moveToFront(IntPtr handle)
        {
            BringWindowToTop(handle);
        }

        public static bool BringWindowToTop(IntPtr handle)
        {
            Control control = Control.FromHandle(handle);
            if (control == null)
                return false;
            Form form = control.FindForm();
            if (form != null)
                form.Activate();
            control.BringToFront();
            return true;
        }
    }

    public class Clipboard
    {
        /// <summary>Puts the files on the clipboard as a file drop list.</summary>
        public static void setFileDrop(string[] files)
        {
            StringCollection list = new StringCollection();
            list.AddRange(files);
            System.Windows.Forms.Clipboard.SetFileDropList(list);
        }
    }
}
