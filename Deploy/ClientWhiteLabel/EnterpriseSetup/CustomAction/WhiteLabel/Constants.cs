/*
 * File names and a name prefix shared by the white-label install custom action; UninstallName
 * keeps a trailing space so it joins a product name directly.
 */
namespace EnterpriseSetup.CustomAction.WhiteLabel
{
    public class Constants
    {
        public const string TargetApp = "Client.WinApp.exe";
        public const string UninstallName = "Uninstall ";
        public const string ClientIcon = "client.ico";
        public const string UninstallIcon = "uninstall.ico";
        public const string UninstallApp = "UninstallClient.bat";
        public const string MSIParamFilename = "ClientMSIParam.xml";
        public const string LogFile = "InstallWhiteLabelLog.txt";
    }
}
