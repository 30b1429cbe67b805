/*
 * Windows Installer custom action that brands the installed client. On install it reads product
 * names from a parameter XML in the user's ApplicationData folder, or falls back to default names,
 * creates Start menu and desktop shortcuts, moves resources into the install folder and copies the
 * parameter file there. Uninstall and Rollback rebuild the same names from the copied file and
 * delete the shortcuts, their folders, the copied file and the install folder. Every path is based
 * on the InstallLoc context parameter, and each override logs exceptions instead of rethrowing, so
 * a failure here does not stop the installation.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using PELDEBEX.Deploy.PersonalSetup.Wizard;
using PELDEBEX.Library.XML;
using PELDEBEX.Library.CommonLibrary;
using log4net;
using EnterpriseSetup.CustomAction.WhiteLabel;

namespace EnterpriseSetup.CustomAction.WhiteLabel
{
    [RunInstaller(true)]
    public class WhiteLabelInstaller : Installer
    {
        /// <summary>
        /// The logger name is built from the ApplicationData folder and the log file name; where
        /// messages go depends on the log4net configuration.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.LogFile));

        private IContainer components = null;
        
        public WhiteLabelInstaller()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            // The base installer runs first; the branding steps below run after it, and their
            // errors are only logged.
            base.Install(stateSaver);

            try
            {
                string installLocation = Context.Parameters["InstallLoc"];

                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string paramPath = Path.Combine(appDataPath, Constants.MSIParamFilename);

                // The parameter file must be read here, before MoveResources copies it away and
                // deletes it from ApplicationData.
                ClientProductInfo pi = LoadProductInfo(paramPath);
                
                string companyFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs).Trim(), pi.CompanyFolder);
                string ProductFolder = Path.Combine(companyFolder, pi.ProductFolder);
                string shortcutName = pi.ProductName;
                // For example, ProductName "X" gives an uninstall shortcut named "Uninstall X".
                string uninstallshortcutName = Constants.UninstallName + pi.ProductName;

                string runEXEPath = Path.Combine(installLocation, Constants.TargetApp);
                string iconPath = Path.Combine(installLocation, Constants.ClientIcon);
                string uninstallIconPath = Path.Combine(installLocation, Constants.UninstallIcon);
                string uninstallEXE = Path.Combine(installLocation, Constants.UninstallApp);


                Link.CreateDirectory(companyFolder);
                Link.CreateDirectory(ProductFolder);
                Link.Create(ProductFolder, shortcutName, iconPath, runEXEPath, shortcutName);
                Link.Create(ProductFolder, uninstallshortcutName, uninstallIconPath, uninstallEXE, uninstallshortcutName);

                //desktopshortcut
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop).Trim();
                InstallHelper.WindowsOS windowsVersion = InstallHelper.GetOSInfo();
                // On Windows XP the shortcut goes to DesktopDirectory instead of Desktop;
                // DeleteAllShortcuts repeats this choice so it finds the same file.
                if (windowsVersion == InstallHelper.WindowsOS.WindowsXP)
                {
                    desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory).Trim();
                }

                Link.Create(desktopPath, shortcutName, iconPath, runEXEPath, shortcutName);

                // With the default branding ResourcesPath is null, so no resources are moved, but
                // the parameter file step still runs.
                MoveResources(pi.ResourcesPath, installLocation);
            }
            catch (Exception ex)
            {
                m_logger.Error("Error in White Label Custom Action Install", ex);
            }
        }

        private void MoveResources(string sourceDir, string targetDir)
        {
            InstallHelper.MoveResources(sourceDir, targetDir);

            //move the xml file for uninstall out of appdata
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string paramPath = Path.Combine(appDataPath, Constants.MSIParamFilename);

            if (File.Exists(paramPath))
            {
                // A parameter file left by an earlier install is replaced.
                File.Copy(paramPath, Path.Combine(targetDir, Constants.MSIParamFilename), true);
                // Removing the ApplicationData copy leaves the install-folder copy as the one
                // Uninstall and Rollback read.
                Disk.SafeDelete(paramPath);
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            // The base uninstall runs before the shortcuts are removed; an exception from
            // DeleteAllShortcuts is logged and does not fail the uninstall.
            base.Uninstall(savedState);
            try
            {
                DeleteAllShortcuts();
            }
            catch (Exception ex)
            {
                m_logger.Error("Error in White Label Custom Action Uninstall", ex);
            }
        }

        /// <summary>
        /// Rollback reads the parameter file in the install folder; if it is not there, the default
        /// branding names are used.
        /// </summary>
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            try
            {
                DeleteAllShortcuts();
            }
            catch (Exception ex)
            {
                m_logger.Error("Error in White Label Custom Action Rollback", ex);
            }
        }

        /// <summary>
        /// Names are rebuilt from the copied parameter file, or from the default branding when none
        /// was copied, so they match the ones Install used.
        /// Shortcuts are deleted before their folders because Directory.Delete without recursion
        /// fails on a folder that is not empty.
        /// </summary>
        private void DeleteAllShortcuts()
        {
            // InstallLoc must hold the same value as during Install, or the parameter file and
            // install folder are not found.
            string installLocation = Context.Parameters["InstallLoc"];
            ClientProductInfo pi = LoadProductInfo(Path.Combine(installLocation, Constants.MSIParamFilename));

            string companyFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs).Trim(), pi.CompanyFolder);
            string ProductFolder = Path.Combine(companyFolder, pi.ProductFolder);
            string shortcutName = pi.ProductName;
            string uninstallshortcutName = Constants.UninstallName + pi.ProductName;

            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop).Trim();
            InstallHelper.WindowsOS windowsVersion = InstallHelper.GetOSInfo();
            if (windowsVersion == InstallHelper.WindowsOS.WindowsXP)
            {
                desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory).Trim();
            }

            // The desktop shortcut is looked up by ProductName, the same name Install gave it.
            Link.Delete(desktopPath, pi.ProductName);

            //delete start menu shortcut/folder
            Link.Delete(ProductFolder, uninstallshortcutName);
            Link.Delete(ProductFolder, shortcutName);
            Link.DeleteDirectory(ProductFolder);
            // The company folder is removed only if it is empty, so other shortcuts left in it
            // stay and the call returns false.
            Link.DeleteDirectory(companyFolder);

            //delete the MSIParam xml file
            InstallHelper.DeleteFile(Path.Combine(installLocation, Constants.MSIParamFilename));

            //delete installation path
            InstallHelper.DeleteDirectory(installLocation.Remove(installLocation.Length - 1, 1));
        }

        /// <summary>
        /// The branding of the parameter file, or the default branding when there is none.
        /// </summary>
        private static ClientProductInfo LoadProductInfo(string paramPath)
        {
            // A present file is deserialized as is, with no fallback for missing names; only a
            // missing file yields the defaults below.
            if (File.Exists(paramPath))
                return XmlDataClass.FromXmlFile<ClientProductInfo>(paramPath);

            ClientProductInfo pi = new ClientProductInfo();
            pi.CompanyFolder = "Northwind Works";
            pi.ProductFolder = "InfoFlo";
            pi.ProductName = "InfoFlo Client";
            return pi;
        }

        protected override void Dispose(bool disposing)
        {
            // components is created by InitializeComponent in the constructor and is disposed only
            // on an explicit dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
