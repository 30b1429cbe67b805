using System;
using System.Reflection;
using System.Windows.Forms;

using log4net;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Client.Framework
{
    /// <summary>
    /// ModuleInfo is a simple class that contain type information regarding a module.  It
    /// is used to instantiate modules of the type specified.
    /// </summary>
    public class ModuleInfo
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Determines whether this module supports multiple instances.
        /// </summary>
        private readonly bool m_allowMultipleInstances;

        /// <summary>
        /// A list of active module instances.
        /// </summary>
        private readonly ModuleList m_moduleList;

        /// <summary>
        /// The name of this module.
        /// </summary>
        private readonly string m_name;

        /// <summary>
        /// The .NET type of this module.
        /// </summary>
        private readonly Type m_type;

        /// <summary>
        /// Static, so one lock is shared by every ModuleInfo; work under it for one module type
        /// blocks all other types.
        /// </summary>
        private static object m_moduleListLock = new object();

        /// <summary>
        /// 表示当前模块是否做为桌面小工具.
        /// </summary>
        private bool m_isGadgetControl;

        /// <summary>
        /// 表示模块作为桌面小工具时的Title.
        /// </summary>
        private string m_gadgetTitle;

        /// <summary>
        /// 表示模块作为桌面小工具时的描述.
        /// </summary>
        private string m_gadgetDescription;

        /// <summary>
        /// 表示模块作为桌面小工具时的缩略图.
        /// </summary>
        private string m_gadgetImage;

        /// <summary>
        /// 缺省构造函数.
        /// </summary>
        /// <param name="name">模块在平台中显示的名称</param>
        /// <param name="type">模块全名</param>
        /// <param name="allowMultipleInstances">设置模块是否允许创建多个实例</param>
        public ModuleInfo(string name, Type type, bool allowMultipleInstances)
            : this(name, type, allowMultipleInstances, false, null, null, null)
        {
        }

        /// <summary>
        /// 模块初始化.
        /// </summary>
        /// <param name="name">模块在平台中显示的名称.</param>
        /// <param name="type">模块全名.</param>
        /// <param name="allowMultipleInstances">设置模块是否允许创建多个实例.</param>
        /// <param name="isGadgetControl">设置模块是否可以作为桌面小工具，只在allowMultipleInstances为true下可以设置为true.</param>
        /// <param name="gadgetTitle">模块作为桌面小工具显示时的标题.</param>
        /// <param name="gadgetDescription">模块作为桌面小工具显示时的描述.</param>
        /// <param name="gadgetImage">模块作为桌面小工具显示时的缩略图.</param>
        public ModuleInfo(string name, Type type, bool allowMultipleInstances, bool isGadgetControl,
            string gadgetTitle, string gadgetDescription, string gadgetImage)
        {
            // Only BaseForm, BaseUserControl, BaseClass or their subclasses are accepted; any
            // other type fails here before any field is set. A null type throws
            // NullReferenceException at IsSubclassOf.
            if (type != typeof(BaseForm) && !type.IsSubclassOf(typeof(BaseForm)) &&
                type != typeof(BaseUserControl) && !type.IsSubclassOf(typeof(BaseUserControl)) &&
                type != typeof(BaseClass) && !type.IsSubclassOf(typeof(BaseClass)))
                throw new ArgumentException("Incorrect module type!");

            m_name = name;
            m_type = type;
            m_allowMultipleInstances = allowMultipleInstances;
            IsGadgetControl = isGadgetControl;
            GadgetTitle = gadgetTitle;
            GadgetDescription = gadgetDescription;
            GadgetImage = gadgetImage;
            // Each ModuleInfo owns its own instance list; it starts empty and is filled only by
            // CreateModule.
            m_moduleList = new ModuleList();
        }

        /// <summary>
        /// Represents whether the current module as Gadget display on Desktop.
        /// </summary>
        public bool IsGadgetControl
        {
            get { return m_isGadgetControl; }
            set
            {
                m_isGadgetControl = value;
            }
        }

        /// <summary>
        /// Represents Gadget's Title.
        /// </summary>
        public string GadgetTitle
        {
            get { return m_gadgetTitle; }
            set { m_gadgetTitle = value; }
        }

        /// <summary>
        /// Represents Gadget's Description.
        /// </summary>
        public string GadgetDescription
        {
            get { return m_gadgetDescription; }
            set { m_gadgetDescription = value; }
        }

        /// <summary>
        /// Represents Gadget's Thumbnail.
        /// </summary>
        public string GadgetImage
        {
            get { return m_gadgetImage; }
            set { m_gadgetImage = value; }
        }

        public IModule PrimaryModule
        {
            get
            {
                // Returns the first instance flagged primary in list order, or null if none is;
                // nothing here stops several being flagged.
                using (TimedLock.Lock(m_moduleListLock))
                {
                    for (int i = 0; i < m_moduleList.Count; i++)
                    {
                        if (m_moduleList[i].IsPrimary)
                            return m_moduleList[i];
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets one of the modules by index.
        /// </summary>
        /// <param name="index">index of module to get.</param>
        /// <returns>Module at specified index (zero based).</returns>
        public IModule this[int index]
        {
            get
            {
                // Out-of-range indexes raise the ModuleList exception, not a null result.
                using (TimedLock.Lock(m_moduleListLock))
                {
                    return m_moduleList[index];
                }
            }
        }

        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        /// <value>Module name.</value>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Gets the type of the module.
        /// </summary>
        /// <value>Type of module.</value>
        public Type Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// Gets number of active module instances.
        /// </summary>
        /// <value>Number of active module instances.</value>
        public int NumItems
        {
            get
            {
                using (TimedLock.Lock(m_moduleListLock))
                {
                    return m_moduleList.Count;
                }
            }
        }

        /// <summary>
        /// Indicates whether this module supports multiple instances.
        /// </summary>
        /// <value>Returns true if multiple instances are supported.</value>
        public bool AllowMultipleInstances
        {
            get { return m_allowMultipleInstances; }
        }

        /// <summary>
        /// Gets ModuleInfo for special "Empty" module.
        /// </summary>
        /// <value>ModuleInfo for special "Empty" module.</value>
        public static ModuleInfo Empty
        {
            // A new instance on every call, so two Empty values never share a module list or
            // compare equal by reference.
            get { return new ModuleInfo("Empty", typeof(BaseClass), false); }
        }

        /// <summary>
        /// Createss the module.
        /// </summary>
        /// <returns>New module instance</returns>
        public IModule CreateModule()
        {
            // With no parent given, the new module is attached under
            // ModuleInfoCollection.DefaultModule.
            return this.CreateModule(ModuleInfoCollection.DefaultModule, false);
        }

        /// <summary>
        /// Createss the module.
        /// </summary>
        /// <returns>New module instance</returns>
        public IModule CreateModule(IModule parent)
        {
            return this.CreateModule(parent, false);
        }

        /// <summary>
        /// Create the module.
        /// </summary>
        /// <returns>New module instance</returns>
        public IModule CreateModule(bool isPrimary)
        {
            return this.CreateModule(ModuleInfoCollection.DefaultModule, null, isPrimary);
        }

        /// <summary>
        /// Create the module.
        /// </summary>
        /// <returns>New module instance</returns>
        public IModule CreateModule(IModule parent, bool isPrimary)
        {
            return this.CreateModule(parent, null, isPrimary);
        }

        /// <summary>
        /// Create the module.
        /// </summary>
        /// <param name="param".</param> 
        /// <returns>New module instance</returns>
        public IModule CreateModule(object param, bool isPrimary)
        {
            return this.CreateModule(ModuleInfoCollection.DefaultModule, param, isPrimary);
        }

        /// <summary>
        /// Create the module.
        /// </summary>
        /// <param name="moduleParent">The module parent.</param>
        /// <param name="param">The param.</param>
        /// <returns></returns>
        public IModule CreateModule(IModule parent, object param, bool isPrimary)
        {
            IModule module = null;
            using (TimedLock.Lock(m_moduleListLock))
            {
                // The single-instance check is done under the lock, but the lock is released
                // before the instance is added, so two concurrent calls can both pass it.
                if (m_moduleList.Count != 0 && !m_allowMultipleInstances)
                    throw new ApplicationException(m_type.FullName + " does not allow multiple instances");
            }
           

            try
            {
                m_logger.InfoFormat("Creating module '{0}'...", this.Name);

                object moduleObject;
                // A null param selects the parameterless constructor; any other value is wrapped
                // in a ConstructorParam, so the type must declare that exact signature.
                if (param == null)
                {
                    ConstructorInfo ci = m_type.GetConstructor(Type.EmptyTypes);
                    if (ci == null)
                        throw new ApplicationException(String.Concat(m_type.FullName, " does not have public constructor with ConstructorParam"));

                    moduleObject = ci.Invoke(new Object[] { });
                }
                else
                {
                    ConstructorInfo ci = m_type.GetConstructor(new Type[] { typeof(ConstructorParam) });
                    if (ci == null)
                        throw new ApplicationException(String.Concat(m_type.FullName, " does not have public constructor with ConstructorParam"));

                    ConstructorParam cp = new ConstructorParam(param);

                    moduleObject = ci.Invoke(new Object[] { cp });
                }

                if (moduleObject == null)
                    return null;

                // Throws InvalidCastException if the type does not implement IModule; the catch
                // below logs it and returns null.
                module = (IModule)moduleObject;

                // Initialize the module!
                module.Initialize();
                // Initialize runs before parent, primary flag and ModuleInfo are set, so
                // Initialize cannot rely on them.
                module.ParentModule = parent;
                module.IsPrimary = isPrimary;
                module.ModuleInfo = this;
                module.RegisterHandlers();

                // Add the module to both the module list and the parent child module list.
                using (TimedLock.Lock(m_moduleListLock))
                {
                    // AddItem throws on duplicates. If AddChildModule or the event fails after
                    // AddItem, the module is removed and disposed and null is returned.
                    m_moduleList.AddItem(module);
                    // A null parent throws here after the module is already in the list; the
                    // catch below unregisters it.
                    parent.AddChildModule(module);

                }

                // Raised on the default module after the lock is released, so handlers may create
                // or remove modules without blocking on the shared lock.
                ModuleInfoCollection.DefaultModule.RaiseSupportedEvent("Default.EventKeys.ModuleCreated", this,
                    new PELDEBEX.Client.Framework.Default.EventArgs.ModuleCreatedEventArgs(Name, module));
               

                return module;
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to create a new module instance!", ex);
                if (module != null && Contains(module))
                {
                    RemoveModule(module);
                    try
                    {
                        module.Dispose();
                    }
                    catch (Exception disposeEx)
                    {
                        m_logger.Error("Failed to dispose module instance!", disposeEx);
                    }
                }
                // Every failure, including the single-instance refusal, reaches the caller as
                // null, not as an exception.
                return null;
            }
        }

        /// <summary>
        /// Removes the module.
        /// </summary> 
        public void RemoveModule(IModule module)
        {
            m_logger.InfoFormat("Removing module '{0}'...", this.Name);
            using (TimedLock.Lock(m_moduleListLock))
            {
                try
                {
                    // Contains and RemoveItem run under the same lock, so the item cannot vanish
                    // between them.
                    if (m_moduleList.Contains(module))
                    {
                        m_moduleList.RemoveItem(module);

                        // The parent link is only unhooked; the module itself is not closed or
                        // disposed here.
                        if (module.ParentModule != null)
                            module.ParentModule.RemoveChildModule(module);
                    }
                    else
                        m_logger.InfoFormat(
                            "Unable to find module '{0}'!", this.Name);
                }
                catch (Exception ex)
                {
                    m_logger.Error(
                        String.Format("Failed to remove module '{0}'!", this.Name), ex);
                }
            }
        }

        /// <summary>
        /// Closes all the modules.
        /// </summary>
        public void CloseAllModules()
        {
            m_logger.InfoFormat("Closing all modules of '{0}'...", this.Name);

            using (TimedLock.Lock(m_moduleListLock))
            {
                try
                {
                    // Move backwards through the list so as to eliminate re-sorting...
                    for (int i = m_moduleList.Count - 1; i >= 0; i--)
                    {
                        // Already disposed modules are skipped but still cleared from the list
                        // below.
                        IModule module = (IModule)m_moduleList[i];
                        if (module.IsModuleDisposed)
                            continue;
                        m_logger.InfoFormat("Closing module {0} of '{1}'...", i, this.Name);

                        try
                        {
                            // CloseUI comes before Dispose so the UI closes while the module is
                            // still alive; a failure is logged and the loop goes on to the next
                            // module.
                            module.CloseUI();
                            module.Dispose();
                        }
                        catch (Exception ex)
                        {
                            m_logger.Error(
                                String.Format("Failed to close module {0} of '{1}'!", i, this.Name), ex);
                        }
                    }
                    // The list is emptied even when some modules failed to close, yet parents keep
                    // their child links because RemoveChildModule is not called.
                    m_moduleList.Clear();
                }
                catch (Exception ex)
                {
                    m_logger.Error(
                        String.Format("Failed to close all modules of '{0}'!", this.Name), ex);
                }
            }
        }

        /// <summary>
        /// 判断当前对象是否在list中存在
        /// </summary>
        /// <param name="module">Module Info</param>
        /// <returns></returns>
        public bool Contains(IModule module)
        {
            using (TimedLock.Lock(m_moduleListLock))
            {
                return m_moduleList.Contains(module);
            }
        }


    }
}
