/*
 * Keeps the process-wide registry of module types, a dictionary from module name to ModuleInfo
 * held in static fields and guarded by one lock, and hooks the application's exception and
 * assembly-resolve handling. Init must run first, as it builds the singleton, the root
 * DefaultModule and the empty registry. RegisterPlugins then loads each assembly named in
 * Plugins.xml and registers the attributed types derived from a framework base class. Lookups go
 * through the indexer on the InstanceOf singleton, four static events relay lifecycle messages,
 * and CloseAllModules disposes the root module tree and unhooks the handlers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using PELDEBEX.Library.XML;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Client.Framework;
using System.Threading;
using PELDEBEX.Client.Framework.Attributes;
using System.Windows.Forms;
using log4net;
using System.Media;

namespace PELDEBEX.Client.Framework
{
    /// <summary>
    /// A collection of module infomation used in container shared by all threads.
    /// </summary>
    public class ModuleInfoCollection
    {
        #region Class Resources

        // resource
        private static readonly ILog m_logger = LogManager.GetLogger(
                                                    MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Working directory captured at the end of Init; the assembly-resolve handler puts it
        /// back.
        /// </summary>
        private static string m_currentDirectory;
        private static AppDomain m_currentDomain;
        /// <summary>
        /// Root of the module tree. Disposing it disposes every child added to it, last added first
        /// and recursively, before the root's own cleanup.
        /// </summary>
        private static IModule m_defaultModule;
        /// <summary>
        /// Registered infos keyed by ModuleAttribute.ModuleName. Every read and write after Init
        /// happens inside TimedLock.Lock(m_moduleInfoLock).
        /// </summary>
        private static Dictionary<string, ModuleInfo> m_moduleInfoList;
        private static readonly TimeSpan m_maxTimeAcquireLock = TimeSpan.FromHours(1.0);
        private static object m_moduleInfoLock = new object();
        /// <summary>
        /// Null until Init runs, so InstanceOf returns null before then.
        /// </summary>
        private static ModuleInfoCollection m_instance;

        #endregion

        /// <summary>
        /// Internal, so code outside this assembly reaches the single instance only through
        /// InstanceOf.
        /// </summary>
        internal ModuleInfoCollection()
        {
            // not allow to create new instance except by InstanceOf().
        }

        /// <summary>
        /// Initialize the class, call it after Application.Run().
        /// </summary>
        public static void Init()
        {
            // Each call replaces the singleton, root module and registry and subscribes the three
            // handlers again, so a second call starts from an empty registry.
            m_instance = new ModuleInfoCollection();

            m_defaultModule = new DefaultModule();
            m_defaultModule.IsPrimary = true;
            m_defaultModule.ParentModule = null;
            // The root's ModuleInfo is built directly and never passes through AddModuleInfo, so
            // looking up "DefaultModule" by name does not find it unless a plug-in registers that
            // name.
            m_defaultModule.ModuleInfo = new ModuleInfo("DefaultModule", typeof(DefaultModule), false);

            // Initialize module info list
            m_moduleInfoList = new Dictionary<string, ModuleInfo>();

            // Handle unhandled exceptions (log it and ignore it, if terminating, just log it)
            m_currentDomain = AppDomain.CurrentDomain;
            // Exceptions that reach the application domain are shown in a modeless frmError and
            // logged; the runtime still ends the process when IsTerminating is set.
            m_currentDomain.UnhandledException += currentDomain_UnhandledException;
            // The runtime calls this whenever it fails to locate an assembly on its own; see
            // currentDomain_AssemblyResolve.
            m_currentDomain.AssemblyResolve += currentDomain_AssemblyResolve;

            // Handle thread exceptions 
            Application.ThreadException += Application_ThreadException;

            // Store the current directory
            m_currentDirectory = Environment.CurrentDirectory;
        }

        /// <summary>
        /// Get a singleton of ModuleInfoCollection.
        /// </summary>
        /// <returns></returns>
        public static ModuleInfoCollection InstanceOf()
        {
            return m_instance;
        }

        #region App exception handling
        private static void currentDomain_UnhandledException(object sender,
                                    UnhandledExceptionEventArgs e)
        {
            // Log exception
            frmError.ShowError("Application domain exception occurred!",
                                e.ExceptionObject.ToString());
            m_logger.Error("Application-wise unhandled exceptions.",
                            (Exception)e.ExceptionObject);

            // If CLR terminating, log it.
            if (e.IsTerminating)
                m_logger.Error("Common Language Runtime is terminating!");
        }

        /// <summary>
        /// Because a handler is attached, Windows Forms routes unhandled UI-thread exceptions here
        /// instead of showing its own dialog, and the message loop keeps running after this
        /// returns.
        /// </summary>
        private static void Application_ThreadException(object sender,
                                    ThreadExceptionEventArgs e)
        {
            // Log exception
            frmError.ShowError("Application thread exception occurred!",
                                e.Exception.ToString());
            m_logger.Error("Application thread exception.",
                            e.Exception);
        }

        /// <summary>
        /// Never resolves anything. It only sets the working directory back to the one captured by
        /// Init and logs the requested name. The null return leaves the load to fail with the
        /// runtime's usual exception.
        /// </summary>
        private static Assembly currentDomain_AssemblyResolve(object sender,
                                    ResolveEventArgs args)
        {
            // Get directory of initial directory
            try
            {
                if (Environment.CurrentDirectory != m_currentDirectory)
                    Environment.CurrentDirectory = m_currentDirectory;
            }
            catch (Exception exc)
            {
                m_logger.Error(exc);
                // After logging, the restore is tried once more; an exception from this second
                // attempt leaves the handler.
                Environment.CurrentDirectory = m_currentDirectory;
            }
            // Return null because the exception will be catched. if not, program will exit....
            m_logger.ErrorFormat("Failed to resolve assembly: {0}!",
                            Path.GetFileName(args.Name));

            return null;
        }

        #endregion

        #region Module Event Controller

        /// <summary>
        /// Backing delegates for the four events below; each is null while it has no subscribers.
        /// </summary>
        private static ModuleEventDelegate m_ModuleInitializing;
        private static ModuleEventDelegate m_ModuleInitialized;
        private static ModuleEventDelegate m_ModuleDisposing;
        private static ModuleEventDelegate m_ModuleDisposed;

        /// <summary>
        /// Occur whenever a module is initializing
        /// </summary>
        public static event ModuleEventDelegate ModuleInitializing
        {
            // Lock-free subscribe: take a snapshot, combine it with the new handler, and let
            // CompareExchange install the result only if the field still holds the snapshot.
            // CompareExchange returns the value it found. If another thread changed the field
            // meanwhile, that value differs from the snapshot and the loop retries from it, so two
            // threads adding A and B at once both end up subscribed. The other three events use
            // the same loop.
            add
            {
                ModuleEventDelegate temp = m_ModuleInitializing;
                ModuleEventDelegate comparand;
                do
                {
                    comparand = temp;
                    ModuleEventDelegate combined = (ModuleEventDelegate)Delegate.Combine(comparand, value);
                    temp = Interlocked.CompareExchange<ModuleEventDelegate>(ref m_ModuleInitializing, combined, comparand);
                }
                while (temp != comparand);
            }
            // Same retry loop with Delegate.Remove. Removing the last subscriber leaves the field
            // null, and removing a delegate that is not subscribed leaves it unchanged.
            remove
            {
                ModuleEventDelegate temp = m_ModuleInitializing;
                ModuleEventDelegate comparand;
                do
                {
                    comparand = temp;
                    ModuleEventDelegate combined = (ModuleEventDelegate)Delegate.Remove(comparand, value);
                    temp = Interlocked.CompareExchange<ModuleEventDelegate>(ref m_ModuleInitializing, combined, comparand);
                }
                while (temp != comparand);
            }
        }

        /// <summary>
        /// Called when a module is initializing
        /// </summary>
        public static void OnModuleInitializing(
            object sender,
            string message)
        {
            // Non-empty messages are logged at debug level even when nobody subscribes.
            if(!String.IsNullOrEmpty(message))
                m_logger.Debug(message);

            // Subscribers run synchronously on the caller's thread. An exception from one
            // propagates to the caller and skips the subscribers after it; the three On methods
            // below dispatch the same way.
            if (m_ModuleInitializing != null)
                m_ModuleInitializing(sender, message);


        }

        public static event ModuleEventDelegate ModuleInitialized
        {
            add
            {
                ModuleEventDelegate temp = m_ModuleInitialized;
                ModuleEventDelegate comparand;
                do
                {
                    comparand = temp;
                    ModuleEventDelegate combined = (ModuleEventDelegate)Delegate.Combine(comparand, value);
                    temp = Interlocked.CompareExchange<ModuleEventDelegate>(ref m_ModuleInitialized, combined, comparand);
                }
                while (temp != comparand);
            }
            remove
            {
                ModuleEventDelegate temp = m_ModuleInitialized;
                ModuleEventDelegate comparand;
                do
                {
                    comparand = temp;
                    ModuleEventDelegate combined = (ModuleEventDelegate)Delegate.Remove(comparand, value);
                    temp = Interlocked.CompareExchange<ModuleEventDelegate>(ref m_ModuleInitialized, combined, comparand);
                }
                while (temp != comparand);
            }
        }

        public static void OnModuleInitialized(
            object sender,
            string message)
        {
            if (!String.IsNullOrEmpty(message))
                m_logger.Debug(message);

            if (m_ModuleInitialized != null)
                m_ModuleInitialized(sender, message);
        }

        public static event ModuleEventDelegate ModuleDisposing
        {
            add
            {
                ModuleEventDelegate temp = m_ModuleDisposing;
                ModuleEventDelegate comparand;
                do
                {
                    comparand = temp;
                    ModuleEventDelegate combined = (ModuleEventDelegate)Delegate.Combine(comparand, value);
                    temp = Interlocked.CompareExchange<ModuleEventDelegate>(ref m_ModuleDisposing, combined, comparand);
                }
                while (temp != comparand);
            }
            remove
            {
                ModuleEventDelegate temp = m_ModuleDisposing;
                ModuleEventDelegate comparand;
                do
                {
                    comparand = temp;
                    ModuleEventDelegate combined = (ModuleEventDelegate)Delegate.Remove(comparand, value);
                    temp = Interlocked.CompareExchange<ModuleEventDelegate>(ref m_ModuleDisposing, combined, comparand);
                }
                while (temp != comparand);
            }
        }

        public static void OnModuleDisposing(
            object sender,
            string message)
        {
            if (!String.IsNullOrEmpty(message))
                m_logger.Debug(message);

            if (m_ModuleDisposing != null)
                m_ModuleDisposing(sender, message);
        }


        public static event ModuleEventDelegate ModuleDisposed
        {
            add
            {
                ModuleEventDelegate temp = m_ModuleDisposed;
                ModuleEventDelegate comparand;
                do
                {
                    comparand = temp;
                    ModuleEventDelegate combined = (ModuleEventDelegate)Delegate.Combine(comparand, value);
                    temp = Interlocked.CompareExchange<ModuleEventDelegate>(ref m_ModuleDisposed, combined, comparand);
                }
                while (temp != comparand);
            }
            remove
            {
                ModuleEventDelegate temp = m_ModuleDisposed;
                ModuleEventDelegate comparand;
                do
                {
                    comparand = temp;
                    ModuleEventDelegate combined = (ModuleEventDelegate)Delegate.Remove(comparand, value);
                    temp = Interlocked.CompareExchange<ModuleEventDelegate>(ref m_ModuleDisposed, combined, comparand);
                }
                while (temp != comparand);
            }
        }

        public static void OnModuleDisposed(
            object sender,
            string message)
        {
            if (!String.IsNullOrEmpty(message))
                m_logger.Debug(message);

            if (m_ModuleDisposed != null)
                m_ModuleDisposed(sender, message);
        }

        #endregion

        /// <summary>
        /// To provide a default module who will be destroyed the last.
        /// When you call Dispose(), all other modules will dispose first then the default module.
        /// </summary>
        public static IModule DefaultModule
        {
            get { return m_defaultModule; }
        }


        /// <summary>
        /// Close all modules and other resources and event handlers.
        /// </summary>
        public static void CloseAllModules()
        {
            // Disposing the root reaches only modules attached beneath it as children; registered
            // infos and modules outside that tree are not touched by this call.
            m_logger.Info("Collecting list of modules to close...");

            m_defaultModule.Dispose();

            // Free resource
            m_currentDomain.UnhandledException -= currentDomain_UnhandledException;
            // Unhooks the handlers Init attached; the registry and singleton stay in place.
            m_currentDomain.AssemblyResolve -= currentDomain_AssemblyResolve;

            Application.ThreadException -= Application_ThreadException;
        }


        /// <summary>
        /// Get total count of all loaded modules.
        /// </summary>
        /// <returns>Rows of items of all loaded modules.</returns>
        public static int CountAllModules()
        {
            // Sums instances across all registered types, whereas NumItems counts types: infos
            // holding 1 and 3 instances give 4 here and 2 from NumItems.
            int count = 0;
            // The dictionary is read under the same lock that AddModuleInfo and RegisterPlugins
            // take while writing it.
            using (TimedLock.Lock(m_moduleInfoLock))
            {
                foreach (ModuleInfo info in m_moduleInfoList.Values)
                    count += info.NumItems;
            }
            return count;
        }


        /// <summary>
        /// Get module info by name, if no info is found, return ModuleInfo.Empty.
        /// Please use ModuleInfo.IsEmpty to check whether the ModuleInfo is empty or not.
        /// </summary>
        /// <param name="name">Unique module name</param>
        /// <returns>Module info, if no info is found, return ModuleInfo.Empty</returns>
        public ModuleInfo this[string name]
        {
            get
            {
                using (TimedLock.Lock(m_moduleInfoLock))
                {
                    // A null name makes ContainsKey throw ArgumentNullException.
                    if (m_moduleInfoList.ContainsKey(name))
                        return m_moduleInfoList[name];
                    else
                        return ModuleInfo.Empty;
                }
            }
        }


        /// <summary>
        /// Get current module info list as a list.
        /// </summary>
        /// <returns>List of ModuleInfo</returns>
        public List<ModuleInfo> GetAllModuleInfos()
        {
            using (TimedLock.Lock(m_moduleInfoLock))
            {
                // Copies into a new list so the caller can iterate it after the lock is left
                // without seeing later registrations.
                List<ModuleInfo> moduleInfoList = new List<ModuleInfo>();
                foreach (ModuleInfo info in m_moduleInfoList.Values)
                    moduleInfoList.Add(info);
                return moduleInfoList;
            }
        }

        /// <summary>
        /// Get total type count of all loaded modules.
        /// </summary>
        /// <returns>Type count of all loaded modules.</returns>
        public static int NumItems
        {
            get
            {
                using (TimedLock.Lock(m_moduleInfoLock))
                {
                    // Counts registered types, not instances; see CountAllModules.
                    return m_moduleInfoList.Count;
                }
            }
        }

        /// <summary>
        /// Initialize module info by loading all plug-in assemblies
        /// and load module class to memory.
        /// </summary>
        public static void RegisterPlugins()
        {
            // Reads the assembly name list and hands it to the private overload; Init must already
            // have created the registry.
            Plugins plugins = XmlDataClass.FromXmlFile<Plugins>("Plugins.xml");
            RegisterPlugins(plugins);
        }

       

        #region Helper functions

        /// <summary>
        /// Add module info to the list.
        /// </summary>
        /// <param name="info">Module info</param>
        private static void AddModuleInfo(ModuleInfo info)
        {
            using (TimedLock.Lock(m_moduleInfoLock))
            {
                // A duplicate name throws ArgumentException. RegisterPlugins catches it per type,
                // so the first type registered under a name keeps it and later ones are reported
                // and skipped.
                if (m_moduleInfoList.ContainsKey(info.Name))
                    throw new ArgumentException(info.Name + " module is already registered!");

                m_moduleInfoList[info.Name] = info;
            }
        }

        /// <summary>
        /// Load assemblies of plug-ins.
        /// </summary>
        /// <param name="plugins">A list of plug-in assembly names</param>
        /// <remarks>assemblies in the plugins must located in the same directory with the application</remarks>
        private static void RegisterPlugins(IList<string> plugins)
        {
            // The whole load runs under the registry lock, including any instantiation on
            // registration below.
            using (TimedLock.Lock(m_moduleInfoLock))
            {

                // Processes names in list order, and a failing entry does not stop the ones after
                // it.
                for (int i = 0; i < plugins.Count; i++)
                {
                    Type[] assemblyTypes;

                    try
                    {
                        // Assembly.Load takes an assembly name, not a file path, and the runtime
                        // finds it through its normal probing from the application directory.
                        Assembly m = Assembly.Load(plugins[i]);
                        // GetTypes throws ReflectionTypeLoadException if any type cannot be
                        // loaded, and the catch then skips the whole assembly.
                        assemblyTypes = m.GetTypes();
                    }
                    catch (Exception exc)
                    {
                        m_logger.Error(string.Format("Failed to load modules from assembly {0}!",
                                                   plugins[i]),
                                         exc);

                        // Besides the log entry, the user is shown the file-name part of the entry
                        // and the full exception text.
                        PELDEBEXMessageBox.Show(string.Format("Failed to load plug-in: {0}!\n\n{1}",
                                            Path.GetFileName(plugins[i]),
                                            exc),
                                            "Plug-in Failed",
                                             MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);

                        continue;
                    }

                    foreach (Type assemblyType in assemblyTypes)
                    {
                        // inherit is false, so the attribute must be declared on the type itself;
                        // a subclass of an attributed module is not registered by inheritance.
                        object[] customAttributes = assemblyType.GetCustomAttributes(typeof(ModuleAttribute),
                                                                                 false);

                        if (customAttributes == null ||
                            customAttributes.Length == 0)
                            continue;

                        // IsSubclassOf is strict: BaseClass, BaseForm and BaseUserControl
                        // themselves are excluded, while any direct or indirect subclass passes.
                        if (!(assemblyType.IsSubclassOf(typeof(BaseClass)) ||
                            assemblyType.IsSubclassOf(typeof(BaseForm)) ||
                            assemblyType.IsSubclassOf(typeof(BaseUserControl))))
                        {
                            continue;
                        }


                        // If several ModuleAttribute instances are present, only the first is
                        // used.
                        ModuleAttribute customAttribute = (ModuleAttribute)customAttributes[0];
                        try
                        {
                            ModuleInfo info = new ModuleInfo(customAttribute.ModuleName,
                                                          assemblyType,
                                                          customAttribute.AllowMultipleInstances,
                                                          customAttribute.IsGadgetControl,
                                                          customAttribute.GadgetTitle,
                                                          customAttribute.GadgetDescription,
                                                          customAttribute.GadgetImage);
                            AddModuleInfo(info);

                            // GC.KeepAlive only keeps the new instance reachable up to that call;
                            // the local is not stored anywhere here.
                            if (customAttribute.InstantiateOnRegistration)
                            {
                                IModule container = info.CreateModule();
                                GC.KeepAlive(container);
                            }
                        }
                        catch (Exception exc)
                        {
                            // A failure while building, registering or instantiating is logged and
                            // shown as "ModuleName TypeName message", and the loop moves on to the
                            // next type.
                            m_logger.Error(exc);
                            PELDEBEXMessageBox.Show(string.Format("{0} {1} {2}",
                                                  customAttribute.ModuleName,
                                                  assemblyType.Name,
                                                  exc.Message));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
