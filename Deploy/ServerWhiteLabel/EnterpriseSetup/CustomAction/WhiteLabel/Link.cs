/*
 * Creates and removes .lnk shortcuts in a folder and reports the outcome as a bool instead of
 * throwing. Create makes sure the folder exists, fills a ShellLink and saves it.
 */
using System.IO;
using System.Threading;

namespace EnterpriseSetup.CustomAction.WhiteLabel
{
  public class Link
  {
    /// <summary>
    /// Returns true only when it made a new folder; an existing folder and a failure both return
    /// false.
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
        // The result is ignored, because false also means the folder already existed.
        CreateDirectory(path);
        // For example, path C:\Menu with name Backup gives C:\Menu\Backup.lnk.
        string filename = Path.Combine(path, shortcutName + ".lnk");
        ShellLink shellLink = new ShellLink();
        shellLink.ShortCutFile = filename;
        shellLink.Target = runEXEPath;
        shellLink.Arguments = "";
        shellLink.Description = description;
        shellLink.IconPath = iconPath;
        shellLink.IconIndex = 0;
        // The shortcut starts in the folder that holds the executable.
        shellLink.WorkingDirectory = Path.GetDirectoryName(runEXEPath);
        shellLink.Save();
        return true;
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Returns true only when the shortcut existed and was removed.
    /// </summary>
    public static bool Delete(string path, string shortcutName)
    {
      try
      {  
        // delete the file
        if (File.Exists(Path.Combine(path, shortcutName+ ".lnk")))
        {
          File.Delete(Path.Combine(path, shortcutName + ".lnk"));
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
          Thread.Sleep(200);
          // A non-recursive delete throws if the folder still holds anything, which returns false.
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
