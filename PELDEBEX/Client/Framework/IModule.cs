using System;
using System.Windows.Forms;

namespace PELDEBEX.Client.Framework
{
    /// <summary>
    /// 模块操作接口的代理.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    /// <returns></returns>
    public delegate EventArgs ActionModuleHandler(string key, object sender, EventArgs e);

    /// <summary>
    /// 表示组件的接口
    /// </summary>
    public interface IModule : IDisposable
    {
        /// <summary>
        /// 获取或设置当前组件唯一标识ID
        /// </summary>
        string InstanceId { get; set; }

        /// <summary>
        /// 获取或设置当前组件的基本信息
        /// </summary>
        ModuleInfo ModuleInfo { get; set; }

        /// <summary>
        /// 获取或设置父组件对象
        /// </summary>
        IModule ParentModule { get; set; }

        /// <summary>
        /// 获取或设置当前组件是否是主组件
        /// </summary>
        bool IsPrimary { get; set; }

        /// <summary>
        /// add the specified module into the child module list.
        /// </summary>
        /// <param name="module">IModule</param>
        void AddChildModule(IModule module);

        /// <summary>
        /// remove the speicified module from the child module list.
        /// </summary>
        /// <param name="module">IModule</param>
        void RemoveChildModule(IModule module);

        /// <summary>
        /// 获取当前组件下的所有子组件.
        /// </summary>
        /// <returns></returns>
        System.Collections.Generic.IList<IModule> GetAllChildModules();

        /// <summary>
        /// Clears all child modules.
        /// </summary>
        void ClearAllChildModules();

        /// <summary>
        /// Governs the ability to add supported actions.
        /// </summary>
        /// <param name="key"> string key which wires action to a specific implementation.</param>
        /// <param name="actionHandler"></param>
        void AddSupportedAction(string key, ActionModuleHandler actionHandler);
        /// <summary>
        /// Generic form naming the action by a command value instead of a string key.
        /// </summary>
        void AddSupportedAction<TItem, TCommand>(TCommand command, ActionModuleHandler actionHandler);

        /// <summary>
        ///  Governs the ability to remove supported actions.
        /// </summary>
        /// <param name="key"></param>
        void RemoveSupportedActions(string key);
        /// <summary>
        /// Generic form of removal by command value.
        /// </summary>
        void RemoveSupportedActions<TItem, TCommand>(TCommand command);

        /// <summary>
        /// Determins whether or not the action is supported.
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>return a bool whether or not the action is supported.</returns>
        bool IsActionSupported(string key);
        /// <summary>
        /// Generic form of the support check by command value.
        /// </summary>
        bool IsActionSupported<TItem, TCommand>(TCommand command);

        /// <summary>
        /// Performs the specified action.
        /// </summary>
        /// <param name="key">string  key.</param>
        /// <param name="data">data object.</param>
        /// <returns>EventArgs object.</returns>
        EventArgs PerformAction(string key, object sender, EventArgs e);
        /// <summary>
        /// Generic form of PerformAction by command value.
        /// </summary>
        EventArgs PerformAction<TItem, TCommand>(TCommand command, object sender, EventArgs e);

        /// <summary>
        /// Governs the ability to add an event to a specific key.
        /// </summary>
        /// <param name="key"> string key.</param>
        /// <param name="handler"> Event module handler.</param>
        void AddSupportedEvent(string key, EventModuleHandler handler);
        /// <summary>
        /// Generic form of adding an event handler by command value.
        /// </summary>
        void AddSupportedEvent<TItem, TCommand>(TCommand command, EventModuleHandler handler);

        /// <summary>
        ///  Governs the ability to remove an event handler from a specific key.
        /// </summary>
        /// <param name="key"> string key.</param>
        /// <param name="handler"> Event module handler.</param>
        void RemoveSupportedEvent(string key, EventModuleHandler handler);
        /// <summary>
        /// Generic form of removing one handler by command value.
        /// </summary>
        void RemoveSupportedEvent<TItem, TCommand>(TCommand command, EventModuleHandler handler);

        /// <summary>
        ///  Governs the ability to remove an event handler from a specific key.
        /// </summary>
        /// <param name="key">string key</param>
        void RemoveSupportedEvent(string key);
        /// <summary>
        /// Generic form that removes all handlers for a command value.
        /// </summary>
        void RemoveSupportedEvent<TItem, TCommand>(TCommand command);

        /// <summary>
        /// Determins whether or not the event is supported.
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>Whether or not the event is sup</returns>
        bool IsEventSupported(string key);
        /// <summary>
        /// Generic form of the event support check by command value.
        /// </summary>
        bool IsEventSupported<TItem, TCommand>(TCommand command);

        /// <summary>
        /// Raises the specified events on the IModule.
        /// </summary>
        /// <param name="key">string key</param>
        /// <param name="sender">sender object.</param>
        /// <param name="e">EventArgs. the message will pass though.</param>
        void RaiseSupportedEvent(string key, object sender, EventArgs e);
        /// <summary>
        /// Generic form of raising by command value. ModuleInfo raises ModuleCreated through the
        /// string form on the default module.
        /// </summary>
        void RaiseSupportedEvent<TItem, TCommand>(TCommand command, object sender, EventArgs e);
        
        /// <summary>
        /// Register all the Handler in Module
        /// </summary>
        void RegisterHandlers();

        /// <summary>
        /// 显示窗体.
        /// </summary>
        /// <param name="ifShowDlg"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        DialogResult ShowUI(bool ifShowDlg, Control owner);
        /// <summary>
        /// Hides the UI without closing it.
        /// </summary>
        void HideUI();
        /// <summary>
        /// Called by CloseAllModules before Dispose; a failure here is logged, and Dispose for that
        /// module is skipped.
        /// </summary>
        void CloseUI();

        /// <summary>
        /// 初始化当前组件.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Gets whether the module is dispsed.
        /// </summary>
        bool IsModuleDisposed { get; }

        /// <summary>
        /// Gets whether the module is disposing.
        /// </summary>
        bool IsModuleDisposing { get; }
    }
}
