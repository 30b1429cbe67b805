/*
 * Checks that the personal-setup configuration upgrade carries the customer's connection string
 * across an upgrade. A service entry and a config file with the customer's value are prepared,
 * then Uninstall keeps that value. The new package's file replaces the config, and Install writes
 * the kept value back; Rollback restores the package value. Install and Commit together leave the
 * customer value in place and no files in AppData.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using PELDEBEX.Deploy.PersonalSetup.CustomAction.ConfigurationUpgrade;
using Xunit;

namespace PELDEBEX.Tests.Deploy
{
    public class ConfigurationUpgradeTests
    {
        private static void WriteConfig(string path, string connectionString)
        {
            new XDocument(new XElement("configuration", new XElement("connectionStrings", new XElement("add",
                new XAttribute("name", "Default"), new XAttribute("connectionString", connectionString))))).Save(path);
        }

        private static string Default(string path)
        {
            // Expects exactly one add element and reads its connectionString attribute.
            return (string)XDocument.Load(path).Descendants("add").Single().Attribute("connectionString");
        }

        [Fact]
        public void UninstallKeepsTheConnectionForTheNextInstall()
        {
            InstallerDomain.Run(() =>
            {
                // The service's ImagePath names the server executable, quoted and followed by a
                // switch, next to the config file in Root.
                using (RegistryKey service = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\InfoFlo Server"))
                    service.SetValue("ImagePath", @"""C:\Program Files\App\PELDEBEX.Server.exe"" -service");
                string config = Path.Combine(InstallerDomain.Root, "PELDEBEX.Server.exe.config");
                WriteConfig(config, "Data Source=customer");
                var installer = new ConfigurationUpgradeInstaller { Context = InstallerDomain.Context("DIR=" + InstallerDomain.Root) };

                installer.Uninstall(new Hashtable());
                // Simulates the upgrade overwriting the config with the package's own connection
                // string.
                WriteConfig(config, "Data Source=package"); // the new version's file
                installer.Install(new Hashtable());
                Assert.Equal("Data Source=customer", Default(config));

                // Rollback puts back the package's file content, so the kept value is undone.
                installer.Rollback(new Hashtable());
                Assert.Equal("Data Source=package", Default(config));

                installer.Install(new Hashtable());
                installer.Commit(new Hashtable());
                Assert.Equal("Data Source=customer", Default(config));
                // After Commit, AppData holds neither the stored value nor a backup copy.
                Assert.Empty(Directory.GetFiles(InstallerDomain.AppData)); // stored and backup copies removed
            });
        }
    }
}
