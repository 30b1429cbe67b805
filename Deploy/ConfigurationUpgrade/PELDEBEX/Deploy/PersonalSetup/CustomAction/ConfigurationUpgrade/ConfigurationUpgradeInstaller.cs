using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.Reflection;
using log4net;

namespace PELDEBEX.Deploy.PersonalSetup.CustomAction.ConfigurationUpgrade
{
    [RunInstaller(true)]
    public class ConfigurationUpgradeInstaller : Installer
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        // The name of the file that the current Personal installation's settings will be stored in during reinstalls
        private const string m_storedConfigurationFilename = "PELDEBEXStoredConfig.config";

        private System.ComponentModel.IContainer components = null;

        #region Constructor

        public ConfigurationUpgradeInstaller()
            : base()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Installer Actions

        /// <summary>
        /// Executes the Installer
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                // The backup must be taken before RestoreDBSettings rewrites the config, so
                // Rollback can put back the file as the package installed it.
                BackupConfig();
                // Retrieve the config settings
                RestoreDBSettings();

                base.Install(stateSaver);
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown so the installer framework fails the
                // install and calls Rollback.
                m_logger.Error(ex.Message, ex);
                
                throw;
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            // The config is saved to the application data folder before base.Uninstall removes the
            // install directory, so a later install can recover the Default connection string.
            StoreConfig();

            base.Uninstall(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            RollbackConfig();

            base.Rollback(savedState);
        }

        public override void Commit(IDictionary savedState)
        {
            // Both copies are removed on Commit because the install is final: the stored
            // connection string has been applied and the backup is no longer needed for rollback.
            DeleteStoredConfig();
            DeleteBackupConfig();

            base.Commit(savedState);
        }
        
        #endregion

        #region Config Backup/Restore/Delete

        /// <summary>
        /// Delete the config that was backed up during install
        /// </summary>
        private void DeleteBackupConfig()
        {
            try
            {
                // Errors here and in DeleteStoredConfig are only logged, so a locked or missing
                // file never fails the commit.
                string backupFilename = BackupConfigFilename;

                // Delete any existing backup file
                if (File.Exists(backupFilename))
                    File.Delete(backupFilename);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex.Message, ex);
            }
        }

        private void RollbackConfig()
        {
            try
            {
                string currentFilename = ConfigFilename;
                // Rollback only acts when both the current and the backup file exist; if install
                // failed before BackupConfig ran, or no config existed, the current file is left
                // as it is.
                string backupFilename = BackupConfigFilename;

                // The current file is deleted before the copy because File.Copy without the
                // overwrite flag throws when the target already exists.
                if (File.Exists(currentFilename) && File.Exists(backupFilename))
                {
                    // Replace the configuration with the backed up copy
                    File.Delete(currentFilename);
                    File.Copy(backupFilename, currentFilename);

                    // The backup is removed once restored, so a later Commit or install sees no
                    // stale backup.
                    File.Delete(backupFilename);
                }
            }
            catch (Exception ex)
            {
                m_logger.Error(ex.Message, ex);
            }
        }

        private void RestoreDBSettings()
        {
            try
            {
                // With no stored config, as on a first install, the service config is left
                // untouched.
                string storedConfigFile = StoredConfigFilename;

                // Bug 130625 test if the stored config exists
                if (!File.Exists(storedConfigFile))
                    return;

                // Bug 130625 if the stored config is /found/ then we restore the connection
                string serviceConfigFile = ConfigFilename;
                XDocument serviceConfig = XDocument.Load(serviceConfigFile);
                XDocument storedConfig = XDocument.Load(storedConfigFile);

                // Restore the connection string values.
                bool configUpdated = ModifyConnectionString(serviceConfig, storedConfig);

                // The service config is written back only when the connection string was replaced,
                // so an unchanged file keeps its original formatting.
                if (configUpdated)
                    serviceConfig.Save(serviceConfigFile);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex.Message, ex);
                throw;
            }
        }

        private void BackupConfig()
        {
            try
            {
                // Extract the file name being processed
                // NOTE: The configuration filename, which is saved for later comparison, is hard coded and matches
                // the common location where configuration is stored
                string currentFilename = ConfigFilename;
                // Any backup left from an earlier run is removed first; File.Copy would throw if
                // the target already existed.
                string backupFilename = BackupConfigFilename;

                // Delete any existing backup file
                if (File.Exists(backupFilename))
                    File.Delete(backupFilename);

                // With no current config there is nothing to back up, and RollbackConfig will then
                // skip its restore.
                if (File.Exists(currentFilename))
                    File.Copy(currentFilename, backupFilename);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex.Message, ex);
                throw;
            }
        }

        private void DeleteStoredConfig()
        {
            // The idea is to make the installation self healing so we don't worry about the return codes.
            try
            {
                // Remove any existing stored file
                if (File.Exists(StoredConfigFilename))
                    File.Delete(StoredConfigFilename);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex.Message, ex);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Copies the Default connection string from the stored configuration into the service configuration.
        /// </summary>
        /// <param name="serviceConfig">The service configuration to update</param>
        /// <param name="storedConfig">The configuration stored during a previous uninstall</param>
        /// <returns>True if the service configuration was modified</returns>
        public static bool ModifyConnectionString(XDocument serviceConfig, XDocument storedConfig)
        {
            if (serviceConfig != null
                && storedConfig != null)
            {
                // Extract the Default connection string from the stored configuration
                XElement storedConnectionString = storedConfig.Descendants().SingleOrDefault(e => e.Parent != null
                    && e.Name == "add"
                    && e.Parent.Name == "connectionStrings"
                    && e.Attribute("name") != null
                    && (string)e.Attribute("name") == "Default");

                if (storedConnectionString != null)
                {
                    // CR PELDEBEX-variant 1.4 - add a hack for V3->V4, if the stored config is for Firebird 2.1
                    // then we ignore it
                    string storedConnectionProvider = (string)storedConnectionString.Attribute("providerName");
                    // A stored config whose Default entry uses the Firebird-2.1 provider is not
                    // carried over, and the new configuration keeps its own connection string.
                    if (storedConnectionProvider == "Firebird-2.1")
                        return false;

                    // Extract the connection string data
                    string storedConnectionValue = (string)storedConnectionString.Attribute("connectionString");

                    // Locate the connection string in the service config file
                    XElement serviceConnectionString = serviceConfig.Descendants().SingleOrDefault(e => e.Parent != null
                        && e.Name == "add"
                        && e.Parent.Name == "connectionStrings"
                        && e.Attribute("name") != null
                        && (string)e.Attribute("name") == "Default");

                    // Only an existing Default entry in the service config is updated; none is
                    // added, and the method then returns false so nothing is saved.
                    if (serviceConnectionString != null)
                    {
                        // Update the value of the connection
                        serviceConnectionString.SetAttributeValue("connectionString", storedConnectionValue);

                        // Indicate the configuration has been updated
                        return true;
                    }                    
                }
            }

            // Return a value to indicated the connection string has not been modified
            return false;
        }

        private void StoreConfig()
        {
            try
            {
                // Extract the file name being processed
                // NOTE: The configuration filename, which is saved for later comparison, is hard coded and matches
                // the common location where configuration is stored
                string currentFilename = ConfigFilename;
                string savedFilename = StoredConfigFilename;

                // Remove any existing stored file
                if (File.Exists(savedFilename))
                    File.Delete(savedFilename);

                // Save a copy of the current configuration in the expected location
                XmlDocument document = new XmlDocument();

                // Loading through XmlDocument means a config that is not well-formed XML fails
                // here and no stored copy is written; the error is only logged, so uninstall still
                // goes ahead.
                document.Load(currentFilename);
                document.Save(savedFilename);
            }
            catch (Exception ex)
            {
                // The idea is to make the installation self healing so we don't worry about the return codes.
                m_logger.Error(ex.Message, ex);
            }
        }

        #endregion Private methods

        #region Private properties

        /// <summary>
        /// Returns the File name and Path of the service configuration.
        /// </summary>
        private string ConfigFilename
        {
            get
            {
                // Extract the install directory for the configuration file
                string installDirectory = Context.Parameters["DIR"];
                var IProxy = new PELDEBEX.Library.CommonLibrary.WindowsInstallerProxy();
                // The config file name follows the service executable, e.g. a service file
                // "Server.exe" gives "Server.exe.config" in DIR.
                string windowsServiceFileName = IProxy.GetWindowsServiceFileName("InfoFlo Server");

                return Path.Combine(installDirectory, string.Format("{0}.config", windowsServiceFileName));
            }
        }

        private string StoredConfigFilename
        {
            get
            {
                // ApplicationData is resolved for the account running the installer, so Uninstall
                // and a later Install must run under the same account to find the stored file.
                string applicationDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                return Path.Combine(applicationDataFolderPath, m_storedConfigurationFilename);
            }
        }

        private string BackupConfigFilename
        {
            get
            {
                string savedFilename = String.Empty;

                string applicationDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var IProxy = new PELDEBEX.Library.CommonLibrary.WindowsInstallerProxy();
                string windowsServiceFileName = IProxy.GetWindowsServiceFileName("InfoFlo Server");
                // The backup name carries the service file name with a "Backup-" prefix, so it
                // cannot collide with the fixed stored file name in the same folder.
                savedFilename = Path.Combine(applicationDataFolderPath, string.Format("Backup-{0}.config", windowsServiceFileName));

                return savedFilename;
            }
        }
        #endregion Private properties

        #region
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when called from Dispose(), not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }


        #endregion
 
    }
}
