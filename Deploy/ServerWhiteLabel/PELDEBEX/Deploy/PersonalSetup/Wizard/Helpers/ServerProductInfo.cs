/*
 * A serializable holder of strings that describe a server product install: company and product
 * folders, display names for the activation, backup and config tools, their resource paths, and
 * the server installation, installers and auto-updater paths. Init sets all eleven values in one
 * call. The properties pass values straight through with no checks, so null or empty strings are
 * stored as given.
 */
using System;

namespace PELDEBEX.Deploy.PersonalSetup.Wizard.Helpers
{
  /// <summary>
  /// Every field is a string, so serializing the object involves no other type.
  /// </summary>
  [Serializable]
  public class ServerProductInfo
  {
    #region Private Data Members
    
    private string _companyFolder;
    private string _productFolder;

    private string _activationName;
    private string _configName;
    private string _backupName;
    
    private string _activationResourcesPath;
    private string _backupResourcesPath;
    private string _configResourcesPath;

    private string _serverInstallationPath;
    private string _serverInstallersPath;
    private string _serverAutoUpdaterPath;

    #endregion Private Data Members

    #region Public Properties

    public string CompanyFolder
    {
      get { return _companyFolder; }
      set { _companyFolder = value; }
    }

    public string ProductFolder
    {
      get { return _productFolder; }
      set { _productFolder = value; }
    }

    /// <summary>
    /// The property names differ from their fields: ActivationProductName reads and writes
    /// _activationName, and the config and backup names follow the same pattern.
    /// </summary>
    public string ActivationProductName
    {
      get { return _activationName; }
      set { _activationName = value; }
    }

    public string ConfigProductName
    {
      get { return _configName; }
      set { _configName = value; }
    }

    public string BackupProductName
    {
      get { return _backupName; }
      set { _backupName = value; }
    }
    
    public string ActivationResourcesPath
    {
      get { return _activationResourcesPath; }
      set { _activationResourcesPath = value; }
    }
    
    public string BackupResourcesPath
    {
      get { return _backupResourcesPath; }
      set { _backupResourcesPath = value; }
    }

    public string ConfigResourcesPath
    {
      get { return _configResourcesPath; }
      set { _configResourcesPath = value; }
    }

    public string ServerInstallationPath
    {
      get { return _serverInstallationPath; }
      set { _serverInstallationPath = value; }
    }

    /// <summary>
    /// Init fills this property from its installersPath parameter, and ServerAutoUpdaterPath from
    /// autoUpdaterPath.
    /// </summary>
    public string ServerInstallersPath
    {
      get { return _serverInstallersPath; }
      set { _serverInstallersPath = value; }
    }

    public string ServerAutoUpdaterPath
    {
      get { return _serverAutoUpdaterPath; }
      set { _serverAutoUpdaterPath = value; }
    }

    #endregion Public Properties

    /// <summary>
    /// In the parameter list, backup comes before config for both the names and the resource paths,
    /// unlike the field order, so positional callers must follow this order.
    /// </summary>
    public void Init(string companyFolder, string productFolder, string activationProductName, string backupProductName, string configProductName
                     , string activationResourcesPath, string backupResourcesPath, string configResourcesPath
                     , string serverInstallationPath, string installersPath, string autoUpdaterPath)
    {
      // Values go through the property setters rather than straight into the fields.
      CompanyFolder = companyFolder;
      ProductFolder = productFolder;
      ActivationProductName = activationProductName;
      BackupProductName = backupProductName;
      ConfigProductName = configProductName;

      ActivationResourcesPath = activationResourcesPath;
      BackupResourcesPath = backupResourcesPath;
      ConfigResourcesPath = configResourcesPath;

      ServerInstallationPath = serverInstallationPath;
      ServerInstallersPath = installersPath;
      ServerAutoUpdaterPath = autoUpdaterPath;
    }
  }
}
