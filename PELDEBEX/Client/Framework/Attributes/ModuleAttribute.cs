using System;

namespace PELDEBEX.Client.Framework.Attributes
{
    /// <summary>Marks a module class and names it; ModuleInfoCollection registers every class that carries it.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ModuleAttribute : Attribute
    {
        public ModuleAttribute(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }

        public bool AllowMultipleInstances { get; set; }

        /// <summary>Creates the module as soon as it is registered.</summary>
        public bool InstantiateOnRegistration { get; set; }

        public bool IsGadgetControl { get; set; }

        public string GadgetTitle { get; set; }

        public string GadgetDescription { get; set; }

        public string GadgetImage { get; set; }
    }
}
