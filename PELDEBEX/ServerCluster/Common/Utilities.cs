using System;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Common
{
    public static class Utilities
    {
        /// <summary>The enum value named by text, ignoring case.</summary>
        public static T ParseEnum<T>(string text)
        {
            return (T)Enum.Parse(typeof(T), text, true);
        }
    }

    /// <summary>Reads a standard list row (status, priority, type ...) by id.</summary>
    public static class StandardOps<T> where T : class, IObjectBase
    {
        public static T Read(Access access, Guid id)
        {
            return EntityDao<T>.Read(access, id);
        }
    }
}
