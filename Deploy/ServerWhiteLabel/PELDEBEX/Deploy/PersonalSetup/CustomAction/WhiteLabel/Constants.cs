/*
 * Names shared by the white-label setup: server subfolders for each tool, the tool executables,
 * their icons, the parameter file and the log file. The class has no access modifier, so it is
 * visible only inside its assembly.
 */
namespace PELDEBEX.Deploy.PersonalSetup.CustomAction.WhiteLabel
{
  class Constants
  {
    #region Constants

    /// <summary>
    /// These folder names are static fields, not constants, so any code can reassign them at
    /// runtime.
    /// </summary>
    public static string ServerActivationAppPath = "Activation";
    public static string ServerBackupAppPath = "BackupApp";
    public static string ServerConfigAppPath = "StartConfig";
    public static string ServerInstallersPath = "Installers";
    public static string ServerAutoUpdatePath = "AutoUpdate";

    public const string TargetBackupApp = "Personal.Backup.App.exe";
    public const string TargetActivationApp = "Personal.Activation.exe";
    public const string TargetConfigApp = "Personal.StartConfig.exe";
    public const string TargetAutoUpdateApp = "AutoUpdate.exe";

    public const string BackupIcon = "backup.ico";
    public const string ActivationIcon = "activation.ico";
    public const string ConfigIcon = "configuration.ico";
    public const string AutoUpdateIcon = "server_update.ico";

    public const string MSIParamFilename = "ServerMSIParam.xml";

    public const string LogFile = "InstallServerWhiteLabelLog.txt";

    #endregion Constants
  }
}
