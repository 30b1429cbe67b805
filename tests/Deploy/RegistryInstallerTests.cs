/*
 * Checks that the enterprise registry action, run as a client setup, writes a user-defined place
 * and a MIME-conversion value under HKCU, and removes both on uninstall. The version comes from a
 * CurVer value that the test plants, and the finally block deletes that version's tree even if an
 * assertion fails.
 */
using System.Collections;
using Microsoft.Win32;
using PELDEBEX.Deploy.EnterpriseSetup.CustomAction.Registry;
using Xunit;

namespace PELDEBEX.Tests.Deploy
{
    public class RegistryInstallerTests
    {
        [Fact]
        public void ClientInstallWritesTheKeysAndUninstallRemovesThem()
        {
            InstallerDomain.Run(() =>
            {
                // The default value of CurVer ends in version 99, which is why the place path
                // below sits under the 99.0 key.
                using (RegistryKey curVer = Registry.ClassesRoot.CreateSubKey(@"Word.Application\CurVer"))
                    curVer.SetValue("", "Word.Application.99");
                const string place = @"Software\Microsoft\Office\99.0\Common\Open Find\Places\UserDefinedPlaces\Place0";
                // SetupCategory=Client selects the client path of the installer.
                var installer = new RegistryInstaller { Context = InstallerDomain.Context("SetupCategory=Client") };
                try
                {
                    installer.Install(new Hashtable());
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(place))
                        Assert.Equal("My Depot", key.GetValue("Name"));
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Redemption"))
                        Assert.Equal("1", key.GetValue("UseInternalMIMEConversion"));

                    installer.Uninstall(new Hashtable());
                    // Uninstall removes the place key and the second key entirely, not just their
                    // values.
                    Assert.Null(Registry.CurrentUser.OpenSubKey(place));
                    Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Redemption"));
                }
                finally
                {
                    // The false argument keeps DeleteSubKeyTree from throwing when Uninstall
                    // already removed the tree.
                    Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Office\99.0", false);
                }
            });
        }
    }
}
