/*
 * Static helpers for setup steps: file and directory removal that first checks existence and
 * swallows any exception, a resource move handed to Disk.MoveResources only when both directories
 * exist, and a mapping of Environment.OSVersion onto WindowsOS. The methods share no state and can
 * be called in any order.
 */
using System;
using System.Configuration.Install;
using System.IO;

using log4net;

using PELDEBEX.Library.CommonLibrary;

namespace EnterpriseSetup.CustomAction.WhiteLabel
{
  public class InstallHelper
  {
    #region Public Enums

    public enum WindowsOS
    {
        WindowsXP
        , VistaWindowsServer2008
        , Windows7WindowsServer2008R2
        , Windows2008
        , Windows32Windows
        , Win32NT
        , WindowsServer2003
        , Windows2000
        , Other
    }
    #endregion

    #region Methods

    #region File methods
    /// <summary>
    /// Move Resources 
    /// </summary>
    /// <param name="sourceDir"></param>
    /// <param name="targetDir"></param>
    public static void MoveResources(string sourceDir, string targetDir)
    {
      // If either directory is missing, nothing happens and the caller gets no signal.
      if (Directory.Exists(sourceDir) && Directory.Exists(targetDir))
        Disk.MoveResources(sourceDir, targetDir, true);
    }

    /// <summary>
    /// A missing file and a failed delete both end silently, so callers can't tell whether the file
    /// is gone.
    /// </summary>
    public static void DeleteFile(string filepath)
    {
      try
      {
        if (File.Exists(filepath))
          File.Delete(filepath);
      }
      catch
      {
      }
    }

    public static void DeleteDirectory(string path)
    {
      try
      {
        // Deletes recursively, contents included; a failure such as a locked file is swallowed, so
        // part of the tree may remain.
        if (Directory.Exists(path))
          Directory.Delete(path, true);
      }
      catch
      {
      }
    }
    #endregion

    public static WindowsOS GetOSInfo()
    {
      OperatingSystem os = System.Environment.OSVersion;
      Version vs = os.Version;

      // The Other default covers non-Windows platforms and any NT major version outside 3 to 6, so
      // version 10.0 returns Other.
      WindowsOS os_type = WindowsOS.Other;
    
      // Win32Windows maps to Windows32Windows whatever its version number.
      if (os.Platform == PlatformID.Win32Windows)
      {
        os_type = WindowsOS.Windows32Windows;
      }
      else if (os.Platform == PlatformID.Win32NT)
      {
        switch (vs.Major)
        {
          case 3:
            os_type = WindowsOS.Win32NT;
            break;
          case 4:
            os_type = WindowsOS.Win32NT;
            break;
          case 5:
            // Version 5.0 gives Windows2000, 5.1 gives WindowsXP, and any other minor, such as
            // 5.2, gives WindowsServer2003.
            if (vs.Minor == 0)
              os_type = WindowsOS.Windows2000;
            else if (vs.Minor == 1)
              os_type = WindowsOS.WindowsXP;
            else
              os_type = WindowsOS.WindowsServer2003;
            break;
          case 6:
            // Version 6.0 gives VistaWindowsServer2008; any other minor, such as 6.1 or 6.2, gives
            // Windows7WindowsServer2008R2.
            if (vs.Minor == 0)
              os_type = WindowsOS.VistaWindowsServer2008;
            else
              os_type = WindowsOS.Windows7WindowsServer2008R2;
            break;
        }
      }

      return os_type;
    }
    #endregion
  }
}
