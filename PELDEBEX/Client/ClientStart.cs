using System;
using System.Configuration;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.Client
{
    /// <summary>
    /// How the client starts: the database layer (the server cluster runs in the same process), the
    /// login user from the configuration (no sign-in service here), the modules of the plug-ins that
    /// Plugins.xml names, and the main window as Global.FrmMain.
    /// </summary>
    public static class ClientStart
    {
        public static Form Start()
        {
            log4net.Config.XmlConfigurator.Configure();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Environment.CurrentDirectory = folder;
            Connect.InstanceOf().Config(folder);

            string userId = ConfigurationManager.AppSettings["LoginUserId"];
            Global.Global.LoginUserId = string.IsNullOrEmpty(userId) ? Guid.Empty : new Guid(userId);
            Global.Global.IfLineEnabled = "true".Equals(ConfigurationManager.AppSettings["LineEnabled"], StringComparison.OrdinalIgnoreCase);
            Config.Settings.Read();

            ModuleInfoCollection.Init();
            ModuleInfoCollection.RegisterPlugins();
            Global.Global.FrmMain = (Form)ModuleInfoCollection.InstanceOf()["Main.Shell.Modules.frmMain"].CreateModule(true);
            Global.Global.IsFinishedLoading = true;
            return Global.Global.FrmMain;
        }

        /// <summary>Runs the main window until it closes, then closes every module.</summary>
        public static void Run()
        {
            Application.EnableVisualStyles();
            Form main = Start();
            try
            {
                Application.Run(main);
            }
            finally
            {
                ModuleInfoCollection.CloseAllModules();
            }
        }
    }
}
