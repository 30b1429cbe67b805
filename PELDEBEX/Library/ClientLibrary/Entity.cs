using PELDEBEX.Client.Language;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Library.ClientLibrary
{
    /// <summary>Names of the entity types as the user reads them.</summary>
    public static class Entity
    {
        /// <summary>The type's name in the current language (ifLower: in lower case).</summary>
        public static string GetCurrentEntityName(EntityType type, bool ifLower, bool ifPlural)
        {
            string name = LanguageService.GetString("Common.Entity." + type + (ifPlural ? "s" : ""));
            return ifLower ? name.ToLower() : name;
        }
    }
}
