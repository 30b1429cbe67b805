using Microsoft.Win32;

namespace PELDEBEX.Library.Registry
{
    public enum RegistryKeyType
    {
        CLASSES_ROOT,
        CURRENT_USER,
        LOCAL_MACHINE
    }

    /// <summary>Reads the registry (under Mono, the registry that it keeps in files).</summary>
    public static class Registry
    {
        private static RegistryKey Root(RegistryKeyType type)
        {
            switch (type)
            {
                case RegistryKeyType.CLASSES_ROOT: return Microsoft.Win32.Registry.ClassesRoot;
                case RegistryKeyType.CURRENT_USER: return Microsoft.Win32.Registry.CurrentUser;
                default: return Microsoft.Win32.Registry.LocalMachine;
            }
        }

        public static bool ifKeyExists(RegistryKeyType type, string key)
        {
            using (RegistryKey found = Root(type).OpenSubKey(key))
                return found != null;
        }

        /// <summary>The default value of the key, or null when the key is missing.</summary>
        public static string loadKey(RegistryKeyType type, string key)
        {
            using (RegistryKey found = Root(type).OpenSubKey(key))
                return found == null ? null : found.GetValue(string.Empty) as string;
        }
    }
}
