/*
 * Creates and deletes .lnk shortcuts and their folders for the installer, reporting success as a
 * bool instead of throwing. Create builds the file path from a folder plus the name and ".lnk",
 * fills a ShellLink and saves it; Delete rebuilds the same path, so both must be given the same
 * name.
 */
using System.IO;
using System.ComponentModel;
using IO = System.IO;


namespace EnterpriseSetup.CustomAction.WhiteLabel
{
    public class Link
    {
        /// <summary>
        /// Returns true only when it created the folder; an existing folder and a failure both give
        /// false, so false does not mean failure.
        /// </summary>
        public static bool CreateDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        public static bool Create(string path, string shortcutName, string iconPath, string runEXEPath, string description)
        {
            try
            {
                // The return value is ignored; an already existing folder is the normal case here.
                CreateDirectory(path);

                string shortcutPath = IO.Path.Combine(path, shortcutName + ".lnk");
                ShellLink shortcut = new ShellLink();

                shortcut.ShortCutFile = shortcutPath;

                shortcut.Target = runEXEPath;
                shortcut.Arguments = "";
                shortcut.Description = description;

                shortcut.IconPath = iconPath;
                shortcut.IconIndex = 0;
                shortcut.WorkingDirectory = IO.Path.GetDirectoryName(runEXEPath);//directory of executable
                shortcut.Save();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool Delete(string path, string shortcutName)
        {

            try
            {
                if (File.Exists(System.IO.Path.Combine(path, shortcutName + ".lnk")))
                {
                    File.Delete(System.IO.Path.Combine(path, shortcutName + ".lnk"));
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        public static bool DeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    System.Threading.Thread.Sleep(200);
                    // Non-recursive delete: a folder that still holds files throws, which returns
                    // false, so callers delete the shortcuts first.
                    Directory.Delete(path);
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }
    }
}
