/*
 * Maps [Item] classes to tables and their [Field] members to columns by reflection, and keeps a
 * process-wide registry of these maps. TypeInfoCollection registers the types of this assembly and
 * of optional extra assemblies, indexing each under both its class name and its table name.
 * QueryBuilder looks them up through GetInfo. The registry fills on first lookup if Init was never
 * called, and every access to it is locked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>The table of an [Item] class and the column of each [Field] member.</summary>
    public class TypeInfo
    {
        private readonly Dictionary<string, FieldAttribute> fields = new Dictionary<string, FieldAttribute>();
        private readonly List<MemberInfo> members = new List<MemberInfo>();

        public TypeInfo(Type type)
        {
            Type = type;
            ItemAttribute item = (ItemAttribute)Attribute.GetCustomAttribute(type, typeof(ItemAttribute), false);
            // Only an [Item] declared on the class itself counts; a missing or null Name falls
            // back to the class name.
            TableName = item != null && item.Name != null ? item.Name : type.Name;
            // Walks from the class up to object, one level at a time with DeclaredOnly, so each
            // member is met once at its declaring class. A name already seen is skipped, so a
            // derived member hides a base member of the same name, and derived members come first
            // in Members.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (MemberInfo member in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    FieldAttribute fa = (FieldAttribute)Attribute.GetCustomAttribute(member, typeof(FieldAttribute));
                    if (fa == null || fields.ContainsKey(member.Name))
                        continue;
                    fields.Add(member.Name, fa);
                    members.Add(member);
                }
        }

        public Type Type { get; private set; }

        public string TableName { get; private set; }

        /// <summary>The column mapping of a member, or null when the member is not stored.</summary>
        public FieldAttribute this[string memberName]
        {
            get
            {
                FieldAttribute fa;
                return fields.TryGetValue(memberName, out fa) ? fa : null;
            }
        }

        /// <summary>The stored members, base class ones included.</summary>
        public IList<MemberInfo> Members { get { return members; } }

        public object GetValue(MemberInfo member, object obj)
        {
            PropertyInfo property = member as PropertyInfo;
            // A property is read through its getter; any other stored member is taken to be a
            // field.
            return property != null ? property.GetValue(obj, null) : ((FieldInfo)member).GetValue(obj);
        }
    }

    /// <summary>Every [Item] class, found by class name or by table name.</summary>
    public static class TypeInfoCollection
    {
        private static readonly Dictionary<string, TypeInfo> infos = new Dictionary<string, TypeInfo>();

        /// <summary>Registers the [Item] classes of this assembly and of the assembly (or folder of assemblies) at dllPath.</summary>
        public static void Init(string dllPath)
        {
            // The own assembly is registered even when no path is given.
            Register(typeof(TypeInfoCollection).Assembly);
            if (string.IsNullOrEmpty(dllPath))
                return;
            string[] files = Directory.Exists(dllPath) ? Directory.GetFiles(dllPath, "*.dll")
                : File.Exists(dllPath) ? new[] { dllPath } : new string[0];
            foreach (string file in files)
            {
                // An assembly that fails to load is skipped, so one bad file does not stop the
                // rest.
                try { Register(Assembly.LoadFrom(file)); }
                catch (Exception) { }
            }
        }

        public static void Register(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types; }
            lock (infos)
                foreach (Type type in types)
                {
                    if (type == null || type.IsGenericTypeDefinition || !type.IsDefined(typeof(ItemAttribute), false))
                        continue;
                    TypeInfo info = new TypeInfo(type);
                    // The class name always takes the latest registration, but a table name is
                    // added only when its key is free. Example: if class A maps to table "B" and a
                    // class named B exists, "B" ends up on class B whichever registers first.
                    infos[type.Name] = info;
                    if (!infos.ContainsKey(info.TableName))
                        infos[info.TableName] = info;
                }
        }

        /// <summary>The info of a class name or table name.</summary>
        public static TypeInfo GetInfo(string name)
        {
            TypeInfo info;
            lock (infos)
            {
                // Monitor locks are reentrant, so Register may lock infos again inside this lock.
                if (infos.Count == 0)
                    Register(typeof(TypeInfoCollection).Assembly);
                infos.TryGetValue(name, out info);
            }
            // An unknown name throws ArgumentException instead of returning null.
            if (info == null)
                throw new ArgumentException("No [Item] class is registered as " + name);
            return info;
        }
    }
}
