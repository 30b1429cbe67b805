/*
 * Collects either instance fields or public instance properties of a type together with those of
 * all its base classes, stopping before object. Each level is reflected on separately with
 * DeclaredOnly, and the results are concatenated starting with the most derived type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>
    /// Class Helper
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Using reflection, this function returns all the columns of a specific object by type.
        /// </summary>
        /// <param name="type">The type.</param>
        public static IList<FieldInfo> GetFields(Type type)
        {
            if (type == typeof(object))
                return new List<FieldInfo>();
            // For the type itself only non-public fields are taken, while the base levels below
            // also include public ones.
            FieldInfo[] result = type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            // A type that derives directly from object needs no walk, so its own array is returned
            // as is.
            if (type.BaseType == typeof(object))
                return result;
            else
            {
                List<FieldInfo> resultBase = new List<FieldInfo>();
                resultBase.AddRange(result);
                // For C : B : A the result is C's fields, then B's, then A's. The null check ends
                // the walk for types with no base, such as interfaces.
                for (Type baseType = type.BaseType; baseType != null && baseType != typeof(object); baseType = baseType.BaseType)
                {
                    result = baseType.GetFields(BindingFlags.Instance|BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    resultBase.AddRange(result);
                }
                // Either branch gives a list; an empty result comes back as a new List rather than
                // an empty array.
                if (resultBase.Count == 0)
                    return new List<FieldInfo>();
                else
                    return resultBase.ToArray();
            }
        }

        /// <summary>
        /// Using reflection, this function returns all the properties of a specific object by type.
        /// </summary>
        /// <param name="type">The type.</param>
        public static IList<PropertyInfo> GetProperties(Type type)
        {
            if (type == typeof(object))
                return new List<PropertyInfo>();
            // Only public instance properties are taken, at this level and at every base level
            // below, so the order follows the inheritance chain.
            PropertyInfo[] result = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (type.BaseType == typeof(object))
                return result;
            else
            {
                List<PropertyInfo> resultBase = new List<PropertyInfo>();
                resultBase.AddRange(result);
                for (Type baseType= type.BaseType; baseType != null && baseType!=typeof(object); baseType = baseType.BaseType)
                {
                    result = baseType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    resultBase.AddRange(result);

                }
                if (resultBase.Count == 0)
                    return new List<PropertyInfo>();
                else
                    return resultBase.ToArray();
            }
        }
    }
}
