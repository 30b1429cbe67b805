/*
 * Static helpers for the installer's custom action: a guarded resource move, file and folder
 * deletes that ignore every failure, and a mapping from Environment.OSVersion to a coarse Windows
 * family. The installer uses GetOSInfo to pick which desktop folder gets its shortcut.
 */
using System;
using System.IO;
using PELDEBEX.Library.CommonLibrary;

namespace EnterpriseSetup.CustomAction.WhiteLabel
{
    public class InstallHelper
    {
        public enum WindowsOS
        {
            WindowsXP,
            VistaWindowsServer2008,
            Windows7WindowsServer2008R2,
            Windows2008,
            Windows32Windows,
            Win32NT,
            WindowsServer2003,
            Windows2000,
            Other
        }
        public static void MoveResources(string sourceDir, string targetDir)
        {
            // Moves only when both folders exist; a null or missing source, such as an unset
            // ResourcesPath, makes Directory.Exists false, so nothing happens.
            if (Directory.Exists(sourceDir) && Directory.Exists(targetDir))
                Disk.MoveResources(sourceDir, targetDir, true);
        }

        public static void DeleteFile(string filepath)
        {
            // Any exception, such as a locked or read-only file, is swallowed, so callers cannot
            // tell whether the file was removed.
            try
            {
                if (System.IO.File.Exists(filepath))
                    System.IO.File.Delete(filepath);
            }
            catch
            {
            }
        }

        public static void DeleteDirectory(string path)
        {
            try
            {
                // Deletes recursively, including all contents; failures are swallowed as in
                // DeleteFile.
                if (System.IO.Directory.Exists(path))
                    System.IO.Directory.Delete(path, true);
            }
            catch
            {
            }
        }

        public static WindowsOS GetOSInfo()
        {
            OperatingSystem os = Environment.OSVersion;
            Version version = os.Version;

            WindowsOS operatingSystem = WindowsOS.Other;

            if (os.Platform == PlatformID.Win32Windows)
            {
                //This is a pre-NT version of Windows
                operatingSystem = WindowsOS.Windows32Windows;
            }
            else if (os.Platform == PlatformID.Win32NT)
            {

                // Only NT majors 3 to 6 are mapped; any other major, for example 10, leaves the
                // result at Other.
                switch (version.Major)
                {
                    case 3:
                        operatingSystem = WindowsOS.Win32NT;
                        break;

                    case 4:
                        operatingSystem = WindowsOS.Win32NT;
                        break; ;

                    case 5:
                        if (version.Minor == 0)
                            operatingSystem = WindowsOS.Windows2000;
                        else if (version.Minor == 1)
                            operatingSystem = WindowsOS.WindowsXP;
                        else
                            operatingSystem = WindowsOS.WindowsServer2003;

                        break;

                    case 6:
                        // For example 6.1 yields Windows7WindowsServer2008R2, and so does any
                        // minor above 0, such as 6.2.
                        if (version.Minor == 0)
                            operatingSystem = WindowsOS.VistaWindowsServer2008;
                        else
                            operatingSystem = WindowsOS.Windows7WindowsServer2008R2;

                        break;
                }
            }
            return operatingSystem;
        }
    }
}
