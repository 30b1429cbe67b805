using System;
using Microsoft.Win32;

namespace PELDEBEX.Library.CommonLibrary
{
    /// <summary>Reads what the setup registered on the machine.</summary>
    public class WindowsInstallerProxy
    {
        /// <summary>
        /// The file name of the executable (e.g. "Server.exe") of the Windows service with that service
        /// or display name, from its ImagePath under HKLM\SYSTEM\CurrentControlSet\Services; null if none.
        /// </summary>
        public string GetWindowsServiceFileName(string serviceName)
        {
            using (RegistryKey services = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services"))
            {
                foreach (string name in services == null ? new string[0] : services.GetSubKeyNames())
                    using (RegistryKey service = services.OpenSubKey(name))
                    {
                        string imagePath = service.GetValue("ImagePath") as string;
                        if (imagePath == null || !(string.Equals(name, serviceName, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(service.GetValue("DisplayName") as string, serviceName, StringComparison.OrdinalIgnoreCase)))
                            continue;
                        // "C:\...\Server.exe" -args, or C:\...\Server.exe unquoted
                        string exe = imagePath.Trim('"');
                        int end = exe.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                        if (end >= 0)
                            exe = exe.Substring(0, end + 4);
                        return exe.Substring(exe.LastIndexOfAny(new[] { '\\', '/' }) + 1);
                    }
            }
            return null;
        }
    }
}
