/*
 * Runs as an installer custom action: Install first sets up a rolling log file in the temp
 * directory, then passes two installer context parameters (POSCODE and one read by an encoded key)
 * to an updater, asks it to set up the database, and finally completes the base install. Any
 * exception along the way is logged and not rethrown, and base.Install is skipped when the updater
 * throws.
 */
using System.IO;
using System.ComponentModel;
using System;
using System.Reflection;
using System.Collections;
using System.Configuration.Install;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net;
using log4net.Core;
using DatabaseUpdate;

namespace PELDEBEX.Deploy.PersonalSetup.CustomAction.InitDatabase
{
    #region Namespace Category: PersonalSetupServer


    #region Namespace: PersonalSetup.CustomAction.InitDatabase

    /// <summary>
    /// Custom Action InitDatabase 的安装组件类。
    /// </summary>
    [RunInstaller(true)]
    public class InitDatabaseInstaller : Installer
    {
        #region 日志
        /// <summary>
        /// Logger named after this class; its messages reach the log file only after InitLogHelper
        /// has configured log4net.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region 初始化成员变量
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region 构造函数
        public InitDatabaseInstaller()
        {
            InitializeComponent();
        }
        #endregion

        #region Install override method
        public override void Install(IDictionary stateSaver)
        {

            try
            {
                // Configured before anything else so that the catch below can write to the log
                // file.
                InitLogHelper();
                //Execute update manager.
                CompanyNameUpdater updateMangerInstaller = new CompanyNameUpdater();
                {
                    // Parameters absent from the context come back as null and are passed on
                    // unchanged.
                    updateMangerInstaller.CompanyName = Context.Parameters["POSCODE"];
                    updateMangerInstaller.InstallDirectory = Context.Parameters[StringHelper.DecodeBase64Text("RABJAFIA")];
                }
                updateMangerInstaller.SetUpDatabase();

                // Reached only when SetUpDatabase returns without throwing.
                base.Install(stateSaver);
            }
            catch (Exception ex)
            {
                // Install returns normally after logging, so the installer carries on as if this
                // step had succeeded.
                log.Error(ex.Message, ex);
            }
        }
        #endregion

        /// <summary>
        /// Called on each Install, and each call registers another appender with the root logger.
        /// </summary>
        private static void InitLogHelper()
        {
            log4net.Appender.RollingFileAppender rollingFileAppender = new log4net.Appender.RollingFileAppender();
            rollingFileAppender.Layout = new log4net.Layout.PatternLayout(StringHelper.DecodeBase64Text("JQBkAGEAdABlACAAWwAlAHQAaAByAGUAYQBkAF0AIAAlAC0ANQBsAGUAdgBlAGwAIAAlAGwAbwBnAGcAZQByACAAWwAlAHAAcgBvAHAAZQByAHQAeQB7AE4ARABDAH0AXQAgAC0AIAAlAG0AZQBzAHMAYQBnAGUAJQBuAGUAdwBsAGkAbgBlAA=="));
            rollingFileAppender.AppendToFile = true;
            // Files roll on size, keeping at most 200 numbered backups.
            rollingFileAppender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
            rollingFileAppender.MaxSizeRollBackups = 200;
            rollingFileAppender.MaximumFileSize = StringHelper.DecodeBase64Text("MgBNAEIA");
            rollingFileAppender.DatePattern = StringHelper.DecodeBase64Text("eQB5AHkAeQBNAE0AZABkAA==");
            rollingFileAppender.StaticLogFileName = true;
            rollingFileAppender.File = System.IO.Path.Combine(System.IO.Path.GetTempPath(), StringHelper.DecodeBase64Text("UABlAHIAcwBvAG4AYQBsAFMAZQByAHYAZQByAEkAbgBzAHQAYQBsAGwAZQByAC4AbABvAGcA"));
            // Applies the settings assigned above, so it must come after them.
            rollingFileAppender.ActivateOptions();
            rollingFileAppender.Threshold = Level.Debug;
            // Attaches the appender to the root logger, which the class logger inherits from.
            log4net.Config.BasicConfigurator.Configure(rollingFileAppender);
        }

        #region Component Designer generated code
        /// <summary>
        /// 必需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
        #region Clean up any resources
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false the call comes from a finalizer, so managed components are
            // left alone.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

    }

    #endregion
    #endregion
}
