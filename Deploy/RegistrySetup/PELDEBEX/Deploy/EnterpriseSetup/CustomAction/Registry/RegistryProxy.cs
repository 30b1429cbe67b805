using System;
using Microsoft.Win32;

namespace PELDEBEX.Deploy.EnterpriseSetup.CustomAction.Registry
{
    /// <summary>
    /// Defines the registry roots.
    /// </summary>
    public enum RegistryRoot
    {
        /// <summary>
        /// Corresponds to HKEY_CLASSES_ROOT.
        /// </summary>
        ClassesRoot = 0,
        /// <summary>
        /// Corresponds to HKEY_CURRENT_USER.
        /// </summary>
        CurrentUser = 1,
        /// <summary>
        /// Corresponds to HKEY_LOCAL_MACHINE.
        /// </summary>
        LocalMachine = 2,
        /// <summary>
        /// Corresponds to HKEY_USERS.
        /// </summary>
        Users = 3,
        /// <summary>
        /// Corresponds to HKEY_CURRENT_CONFIG.
        /// </summary>
        CurrentConfig = 4
    }

    /// <summary>
    /// Proxy for a .Net Registry object
    /// </summary>
    public class RegistryProxy
    {
        /// <summary>
        /// Created or opened in the constructor, so every instance creates its path even if nothing
        /// is written.
        /// </summary>
        private readonly RegistryKey m_key;

        /// <summary>
        /// Constructor. Creates the registry path.
        /// </summary>
        /// <param name="root">The root</param>
        /// <param name="registryPath">Registry path</param>
        public RegistryProxy(RegistryRoot root, string registryPath)
        {
            // Rejects casts of undefined integers to RegistryRoot before any key is opened.
            if (!Enum.IsDefined(typeof (RegistryRoot), root))
                throw new ArgumentOutOfRangeException(string.Format("Invalid RegistryRoot parameter: {0}", root));

            // CurrentUser is the fallback branch, so any defined value not tested here maps to
            // HKEY_CURRENT_USER.
            if (root == RegistryRoot.ClassesRoot)
                m_key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(registryPath);

            else if (root == RegistryRoot.CurrentConfig)
                m_key = Microsoft.Win32.Registry.CurrentConfig.CreateSubKey(registryPath);

            else if (root == RegistryRoot.LocalMachine)
                m_key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(registryPath);

            else if (root == RegistryRoot.Users)
                m_key = Microsoft.Win32.Registry.Users.CreateSubKey(registryPath);

            else
                m_key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(registryPath);
        }

        /// <summary>
        /// Writes a name/value pair in registry database
        /// </summary>
        /// <param name="keyName">Key</param>
        /// <param name="value">Value</param>
        /// <returns>True if the operation has succeded, false otherwise</returns>
        public bool Write(string keyName, object value)
        {
            // Failures are reported through the return value instead of an exception; callers here
            // ignore that result.
            try
            {
                m_key.SetValue(keyName, value);
                return true;
            }
            catch (ArgumentException) { return false; }
            catch (ObjectDisposedException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
            catch (System.Security.SecurityException) { return false; }
            catch (System.IO.IOException) { return false; }
        }

        /// <summary>
        /// Deletes registry
        /// </summary>
        public void Delete()
        {
            // Deletes the key this proxy opened, with its values.
            string name = m_key.Name;
            RegistryKey root = Array.Find(new[] { Microsoft.Win32.Registry.ClassesRoot, Microsoft.Win32.Registry.CurrentUser, Microsoft.Win32.Registry.LocalMachine, Microsoft.Win32.Registry.Users, Microsoft.Win32.Registry.CurrentConfig }, r => name.StartsWith(r.Name + @"\"));
            root.DeleteSubKey(name.Substring(root.Name.Length + 1), false);
        }
    }
}
