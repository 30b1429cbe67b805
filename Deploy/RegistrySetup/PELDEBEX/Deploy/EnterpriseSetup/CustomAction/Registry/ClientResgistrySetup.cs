/*
 * Writes and removes per-user registry entries: an Office open-dialog place entry, named "Place0",
 * for the installed Office version, and a Redemption key holding UseInternalMIMEConversion.
 * InitRegistry and DeleteRegistry mirror each other: each first reads the Office version from
 * Word's CurVer key, touches the Office key only when a version was found, and then handles the
 * Redemption key.
 */
using System;
using Microsoft.Win32;

namespace PELDEBEX.Deploy.EnterpriseSetup.CustomAction.Registry
{
    public class ClientResgistrySetup
    {
        /// <summary>
        /// Initializes the Depot Redemption regstry keys
        /// </summary>
        public static void InitRegistry()
        {
            int officeVersion = GetOfficeVersion();
            // A result of 0 means Word's ProgID or its CurVer key was missing, so the Office key
            // is skipped.
            if (officeVersion > 0)
                InitRegistry(string.Format("{0}.0", officeVersion));

            RegistryProxy proxy = new RegistryProxy(RegistryRoot.CurrentUser, @"Software\Redemption");
            proxy.Write("UseInternalMIMEConversion", "1");
        }

        private static void InitRegistry(string version)
        {
            try
            {
                // The proxy creates Place0 if it is absent, and the writes replace any existing
                // values of the same names.
                RegistryProxy proxy = new RegistryProxy(RegistryRoot.CurrentUser,
                                                        string.Format(@"Software\Microsoft\Office\{0}\Common\Open Find\Places\UserDefinedPlaces\Place0", version));
                proxy.Write("Name", "My Depot");
                proxy.Write("Path", @"::{20D04FE0-3AEA-1069-A2D8-08002B30309D}\::{17379F10-EE50-44DE-A12F-3F0D70D17C9E}");
                // Passing ints makes SetValue store these as DWORD values rather than strings.
                proxy.Write("Index", 0);
                proxy.Write("SortAscending", 0);
            }
            catch { } // ignore error
        }

        /// <summary>
        /// Deletes the Depot Redemption regstry keys
        /// </summary>
        public static void DeleteRegistry()
        {
            int officeVersion = GetOfficeVersion();
            if (officeVersion > 0)
                DeleteRegistry(string.Format("{0}.0", officeVersion));

            // Delete removes this key with the UseInternalMIMEConversion value written at install.
            RegistryProxy proxy = new RegistryProxy(RegistryRoot.CurrentUser, @"Software\Redemption");
            proxy.Delete();
        }

        private static void DeleteRegistry(string version)
        {
            try
            {
                // Constructing the proxy creates the key if it is absent, so Delete always has a
                // key to remove.
                RegistryProxy proxy = new RegistryProxy(RegistryRoot.CurrentUser,
                                                        string.Format(@"Software\Microsoft\Office\{0}\Common\Open Find\Places\UserDefinedPlaces\Place0", version));
                proxy.Delete();
            }
            catch { } // inore error
        }

        private static int GetOfficeVersion()
        {
            // Read office version
            RegistryKey officeKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Word.Application");
            if (officeKey != null)
            {
                RegistryKey curVerKey = officeKey.OpenSubKey("CurVer");
                if (curVerKey != null)
                {
                    // For example, "Word.Application.16" yields the text "16" after the last dot,
                    // which parses to 16.
                    string curVer = curVerKey.GetValue(string.Empty).ToString();
                    return Convert.ToInt32(curVer.Substring((curVer.LastIndexOf(".") + 1)));
                }
            }
            return 0;
        }
    }
}
