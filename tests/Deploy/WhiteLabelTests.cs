/*
 * Tests the client and server white-label installers, which brand an install from a parameter file
 * in AppData. The client test writes company, product and resource names, then checks the
 * uninstall shortcut, the desktop shortcut and the copied icon and parameter file; Uninstall must
 * remove all of them. The server test checks four shortcuts and the activation icon, then
 * Rollback. A later install with no parameter file falls back to the default branding.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Xunit;
using ClientInstaller = EnterpriseSetup.CustomAction.WhiteLabel.WhiteLabelInstaller;
using ServerInstaller = PELDEBEX.Deploy.PersonalSetup.CustomAction.WhiteLabel.WhiteLabelInstaller;

namespace PELDEBEX.Tests.Deploy
{
    public class WhiteLabelTests
    {
        private static string Dir(params string[] parts)
        {
            // Prepends Root to the parts and creates the folder; CreateDirectory does nothing when
            // it exists, so calling Dir twice with the same parts is harmless.
            return Directory.CreateDirectory(Path.Combine(new[] { InstallerDomain.Root }.Concat(parts).ToArray())).FullName;
        }

        [Fact]
        public void ClientInstallBrandsAndUninstallRemoves()
        {
            InstallerDomain.Run(() =>
            {
                string install = Dir("Client"), resources = Dir("Branding");
                File.WriteAllText(Path.Combine(resources, "client.ico"), "icon");
                // CompanyFolder and ProductFolder name the menu folders, ProductName names the
                // shortcuts, and ResourcesPath is where client.ico is copied from.
                File.WriteAllText(Path.Combine(InstallerDomain.AppData, "ClientMSIParam.xml"), "<ClientProductInfo><CompanyFolder>Acme</CompanyFolder>"
                    + "<ProductFolder>Desk</ProductFolder><ProductName>Acme Desk</ProductName><ResourcesPath>" + resources + "</ResourcesPath></ClientProductInfo>");
                // InstallLoc ends with a slash, the form in which the installer receives the
                // folder.
                var installer = new ClientInstaller { Context = InstallerDomain.Context("InstallLoc=" + install + "/") };

                installer.Install(new Hashtable());
                // Mono gives no Programs folder (""), so the menu folder lands in the current folder, Root
                string menu = Path.Combine(InstallerDomain.Root, "Acme", "Desk");
                Assert.True(File.Exists(Path.Combine(menu, "Uninstall Acme Desk.lnk")));
                byte[] shortcut = File.ReadAllBytes(Path.Combine(InstallerDomain.Desktop, "Acme Desk.lnk"));
                // The first eight bytes of the desktop shortcut must equal the header listed, so a
                // real shortcut file was written.
                Assert.Equal(new byte[] { 0x4C, 0, 0, 0, 0x01, 0x14, 0x02, 0 }, shortcut.Take(8));
                Assert.True(File.Exists(Path.Combine(install, "client.ico")));
                // The parameter file is copied into the install folder alongside the icon.
                Assert.True(File.Exists(Path.Combine(install, "ClientMSIParam.xml")));

                installer.Uninstall(new Hashtable());
                Assert.False(File.Exists(Path.Combine(InstallerDomain.Desktop, "Acme Desk.lnk")));
                Assert.False(Directory.Exists(Path.Combine(InstallerDomain.Root, "Acme")));
                // Uninstall removes the desktop shortcut, the menu folders and the install folder
                // itself.
                Assert.False(Directory.Exists(install));
            });
        }

        [Fact]
        public void ServerInstallBrandsAndRollbackRemoves()
        {
            InstallerDomain.Run(() =>
            {
                string install = Dir("Server"), activation = Dir("Server", "Activation"), resources = Dir("Branding");
                File.WriteAllText(Path.Combine(resources, "activation.ico"), "icon");
                File.WriteAllText(Path.Combine(InstallerDomain.AppData, "ServerMSIParam.xml"), "<ServerProductInfo><CompanyFolder>Acme</CompanyFolder>"
                    + "<ProductFolder>Hub</ProductFolder><ActivationProductName>Activate Hub</ActivationProductName><BackupProductName>Back up Hub</BackupProductName>"
                    + "<ConfigProductName>Set up Hub</ConfigProductName><ActivationResourcesPath>" + resources + "</ActivationResourcesPath></ServerProductInfo>");
                var installer = new ServerInstaller { Context = InstallerDomain.Context("InstallLoc=" + install + "/") };

                installer.Install(new Hashtable());
                string menu = Path.Combine(InstallerDomain.Root, "Acme", "Hub");
                // Sorted by ordinal name, the menu holds four shortcuts: three named from the
                // parameter file and one fixed name.
                Assert.Equal(new[] { "Activate Hub.lnk", "Auto Upate.lnk", "Back up Hub.lnk", "Set up Hub.lnk" },
                    Directory.GetFiles(menu).Select(Path.GetFileName).OrderBy(f => f));
                Assert.True(File.Exists(Path.Combine(activation, "activation.ico")));

                installer.Rollback(new Hashtable());
                Assert.False(Directory.Exists(Path.Combine(InstallerDomain.Root, "Acme")));
                // Rollback removes the menu folders and the copied parameter file.
                Assert.False(File.Exists(Path.Combine(install, "ServerMSIParam.xml")));

                installer.Install(new Hashtable()); // no parameter file: the default branding
                // With no parameter file the shortcut lands under default company and product
                // folders and takes a default name.
                Assert.True(File.Exists(Path.Combine(InstallerDomain.Root, "Welvifen Vision", "InfoFlo", "Activation.lnk")));
            });
        }
    }
}
