/*
 * Two small event payloads: one pairs a created module with its name, the other wraps a single
 * value of any type; both keep their values read-only after construction.
 */
namespace PELDEBEX.Client.Framework.Default.EventArgs
{
    /// <summary>A module was created (Default.EventKeys.ModuleCreated).</summary>
    public class ModuleCreatedEventArgs : System.EventArgs
    {
        public ModuleCreatedEventArgs(string moduleName, IModule module)
        {
            ModuleName = moduleName;
            Module = module;
        }

        public string ModuleName { get; private set; }

        public IModule Module { get; private set; }
    }

    /// <summary>One value handed to an action.</summary>
    public class ParameterEventArgs<T> : System.EventArgs
    {
        public ParameterEventArgs(T parameter)
        {
            Parameter = parameter;
        }

        public T Parameter { get; private set; }
    }
}
