using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Config
{
    /// <summary>The sort direction of each entity list (A-Z or Z-A), kept for the session.</summary>
    public class DisplaySort
    {
        private static readonly DisplaySort s_instance = new DisplaySort();

        /// <summary>Whether a type's list is sorted A-Z (the default) rather than Z-A.</summary>
        public static readonly SortDirections IfArrangeAtoZ = new SortDirections();

        public static DisplaySort InstanceOf() { return s_instance; }

        public void SaveConfig() { }

        public class SortDirections
        {
            private readonly Dictionary<EntityType, bool> m_values = new Dictionary<EntityType, bool>();

            public bool this[EntityType type]
            {
                get { bool value; return !m_values.TryGetValue(type, out value) || value; }
                set { m_values[type] = value; }
            }
        }
    }

    /// <summary>The collaboration accounts (Skype and the like) switched on for the user: none unless set.</summary>
    public class Collaboration
    {
        private static readonly Collaboration s_instance = new Collaboration();
        private readonly Dictionary<ServerCluster.IM.IMAccountType, bool> m_enabled = new Dictionary<ServerCluster.IM.IMAccountType, bool>();

        public static Collaboration instanceOf() { return s_instance; }

        public bool getEnable(ServerCluster.IM.IMAccountType type) { bool value; return m_enabled.TryGetValue(type, out value) && value; }

        public void setEnable(ServerCluster.IM.IMAccountType type, bool enable) { m_enabled[type] = enable; }
    }

    public enum Permission { AllowDeleteEntity, AllowDeleteItems }

    /// <summary>What the administrator allows the users: nothing unless granted.</summary>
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
