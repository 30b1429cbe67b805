// Stand-in for Spring.NET's Spring.Core (outside code no registry serves): ContextRegistry.GetContext()
// gives the context of the <spring><objects> section of the program's config; GetObject(id) creates the
// <object id=".." type=".."> once (singleton) and sets its <property name=".." value=".."|ref=".."/>.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace Spring.Context
{
    public interface IApplicationContext
    {
        object GetObject(string name);
    }
}

namespace Spring.Context.Support
{
    /// <summary>Hands the section's XML on; declared in configSections for "spring/objects".</summary>
    public class DefaultSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section) { return section; }
    }

    public static class ContextRegistry
    {
        private static IApplicationContext context;

        public static IApplicationContext GetContext()
        {
            lock (typeof(ContextRegistry))
                return context ?? (context = new XmlApplicationContext((XmlNode)ConfigurationManager.GetSection("spring/objects")));
        }
    }

    internal class XmlApplicationContext : IApplicationContext
    {
        private readonly Dictionary<string, XmlElement> definitions = new Dictionary<string, XmlElement>();
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public XmlApplicationContext(XmlNode section)
        {
            if (section == null)
                throw new ConfigurationErrorsException("No spring/objects section in the configuration");
            foreach (XmlNode node in section.ChildNodes)
                if (node is XmlElement e && e.LocalName == "object")
                    definitions[e.GetAttribute("id")] = e;
        }

        /// <summary>
        /// Every object is a singleton here and only property children are applied, whereas
        /// Spring.NET also honours singleton="false" and constructor-arg elements.
        /// </summary>
        public object GetObject(string name)
        {
            lock (objects)
            {
                object obj;
                if (objects.TryGetValue(name, out obj))
                    return obj;
                XmlElement definition;
                if (!definitions.TryGetValue(name, out definition))
                    throw new ArgumentException("No object named '" + name + "' is defined");
                Type type = Type.GetType(definition.GetAttribute("type"), true);
                obj = Activator.CreateInstance(type, true);
                foreach (XmlNode node in definition.ChildNodes)
                {
                    XmlElement p = node as XmlElement;
                    if (p == null || p.LocalName != "property")
                        continue;
                    var property = type.GetProperty(p.GetAttribute("name"));
                    // Values are converted with Convert.ChangeType alone, so an enum or nullable
                    // property fails here, where Spring.NET's type converters handle them.
                    property.SetValue(obj, p.HasAttribute("ref") ? GetObject(p.GetAttribute("ref"))
                        : Convert.ChangeType(p.GetAttribute("value"), property.PropertyType, System.Globalization.CultureInfo.InvariantCulture), null);
                }
                return objects[name] = obj;
            }
        }
    }
}
