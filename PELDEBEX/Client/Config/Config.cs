/*
 * Loads the client's appSettings into one shared collection and copies them into static holders:
 * sort direction per entity list, enabled collaboration accounts and administrator permissions.
 * Read must run first, since Get answers null for every key until Read or Save has filled the
 * collection. Save writes the given keys to the file and then swaps in the fresh collection, so
 * later Get calls see the new values. Setting names are built from enum member names, for example
 * "Administration.AllowDeleteItems".
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Config
{
    /// <summary>
    /// The client's settings: the appSettings of its configuration file (PELDEBEX.Client.exe.config),
    /// read at start; SaveConfig writes the user's changes back there for the next start.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Stays null until Read or Save runs; Get treats null as every key missing.
        /// </summary>
        private static KeyValueConfigurationCollection s_values;

        /// <summary>Reads every setting; one that is missing keeps its default.</summary>
        public static void Read()
        {
            // Open reloads the file from disk, so Read also picks up what an earlier Save wrote.
            s_values = Open().AppSettings.Settings;
            foreach (EntityType type in Enum.GetValues(typeof(EntityType)))
                DisplaySort.IfArrangeAtoZ.Read(type);
            Collaboration.instanceOf().Read();
            // Every permission is set on each Read, so a missing or unparsable value withdraws it:
            // "True" grants AllowDeleteItems, while "yes" or no entry gives false.
            foreach (Permission permission in Enum.GetValues(typeof(Permission)))
                Administration.Permissions[permission].IsAllowed = Get("Administration." + permission, false);
            ItemList.Fax.Read("ItemList.Fax.");
        }

        internal static string Get(string key)
        {
            // The collection's indexer yields null for an absent key, which becomes a null string
            // here.
            KeyValueConfigurationElement value = s_values == null ? null : s_values[key];
            return value == null ? null : value.Value;
        }

        internal static bool Get(string key, bool defaultValue)
        {
            bool value;
            // TryParse ignores case and fails on null, so "TRUE" gives true, and "1" or a missing
            // key gives defaultValue.
            return bool.TryParse(Get(key), out value) ? value : defaultValue;
        }

        /// <summary>Writes the values into the configuration file.</summary>
        internal static void Save(IDictionary<string, string> values)
        {
            Configuration config = Open();
            foreach (KeyValuePair<string, string> value in values)
            {
                // Removing first makes the stored value exactly the new one instead of joining it
                // with the old.
                config.AppSettings.Settings.Remove(value.Key);
                config.AppSettings.Settings.Add(value.Key, value.Value);
            }
            config.Save(ConfigurationSaveMode.Modified);
            // Replaces the shared collection so Get reflects what was just saved.
            s_values = config.AppSettings.Settings;
        }

        /// <summary>The configuration file as it is now (ConfigurationManager.AppSettings keeps what it read first).</summary>
        private static Configuration Open()
        {
            // Maps to the AppDomain's own configuration file, the same file the application read
            // at start.
            ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }
    }

    /// <summary>The sort direction of each entity list (A-Z or Z-A) (settings DisplaySort.&lt;type&gt;.AtoZ).</summary>
    public class DisplaySort
    {
        private static readonly DisplaySort s_instance = new DisplaySort();

        /// <summary>Whether a type's list is sorted A-Z (the default) rather than Z-A.</summary>
        public static readonly SortDirections IfArrangeAtoZ = new SortDirections();

        public static DisplaySort InstanceOf() { return s_instance; }

        public void SaveConfig()
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // Only types that have an entry, read from the file or set through the indexer, are
            // written; others are left as they are in the file.
            foreach (KeyValuePair<EntityType, bool> value in IfArrangeAtoZ.Values)
                values["DisplaySort." + value.Key + ".AtoZ"] = value.Value.ToString();
            Settings.Save(values);
        }

        public class SortDirections
        {
            private readonly Dictionary<EntityType, bool> m_values = new Dictionary<EntityType, bool>();

            internal IDictionary<EntityType, bool> Values { get { return m_values; } }

            internal void Read(EntityType type)
            {
                // The presence check keeps a type with no setting out of the dictionary, so the
                // indexer's default of true applies; a present but unparsable value also stores
                // true.
                if (Settings.Get("DisplaySort." + type + ".AtoZ") != null)
                    m_values[type] = Settings.Get("DisplaySort." + type + ".AtoZ", true);
            }

            public bool this[EntityType type]
            {
                // A missing type counts as A-Z; a stored type returns its value.
                get { bool value; return !m_values.TryGetValue(type, out value) || value; }
                set { m_values[type] = value; }
            }
        }
    }

    /// <summary>The collaboration accounts (Skype and the like) switched on for the user (settings Collaboration.&lt;type&gt;): none unless set.</summary>
    public class Collaboration
    {
        private static readonly Collaboration s_instance = new Collaboration();
        private readonly Dictionary<ServerCluster.IM.IMAccountType, bool> m_enabled = new Dictionary<ServerCluster.IM.IMAccountType, bool>();

        public static Collaboration instanceOf() { return s_instance; }

        /// <summary>
        /// A type that was never read counts as disabled.
        /// </summary>
        public bool getEnable(ServerCluster.IM.IMAccountType type) { bool value; return m_enabled.TryGetValue(type, out value) && value; }

        internal void Read()
        {
            foreach (ServerCluster.IM.IMAccountType type in Enum.GetValues(typeof(ServerCluster.IM.IMAccountType)))
                m_enabled[type] = Settings.Get("Collaboration." + type, false);
        }
    }

    public enum Permission { AllowDeleteEntity, AllowDeleteItems }

    /// <summary>What the administrator allows the users (settings Administration.&lt;permission&gt;): nothing unless granted.</summary>
    public static class Administration
    {
        public static readonly PermissionSet Permissions = new PermissionSet();

        public static bool IsAllowed(Permission permission) { return Permissions[permission].IsAllowed; }

        public class PermissionSet
        {
            private readonly Dictionary<Permission, PermissionItem> m_items = new Dictionary<Permission, PermissionItem>();

            public PermissionItem this[Permission permission]
            {
                get
                {
                    PermissionItem item;
                    // Creates the item on first lookup, so the indexer never returns null and a
                    // new item starts with IsAllowed false.
                    if (!m_items.TryGetValue(permission, out item)) m_items[permission] = item = new PermissionItem();
                    return item;
                }
            }
        }

        public class PermissionItem
        {
            public bool IsAllowed { get; set; }
        }
    }
}

namespace PELDEBEX.ServerCluster.IM
{
    public enum IMAccountType { Skype, Msn, Yahoo, Icq }
}
