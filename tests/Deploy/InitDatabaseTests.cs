using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using PELDEBEX.Deploy.PersonalSetup.CustomAction.InitDatabase;
using PELDEBEX.ServerCluster.Database;
using Xunit;

namespace PELDEBEX.Tests.Deploy
{
    public class InitDatabaseTests
    {
        /// <summary>The installer's names, through the installer's own StringHelper, as its code reads them.</summary>
        private static string Name(string text)
        {
            return (string)typeof(InitDatabaseInstaller).Assembly.GetType("StringHelper")
                .GetMethod("DecodeBase64Text", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { text });
        }

        [Fact]
        public void InstallCopiesTheDatabaseAndGoesOnToStampTheCompany()
        {
            InstallerDomain.Run(() =>
            {
                string dir = InstallerDomain.Root;
                string[] files = { Name("RABhAHQAYQBiAGEAcwBlAFwASQBuAGYAbwBGAGwAbwAuAG0AZABmAA=="), Name("RABhAHQAYQBiAGEAcwBlAFwASQBuAGYAbwBGAGwAbwBfAGwAbwBnAC4AbABkAGYA") };
                // Mono 6.8 applies MONO_IOMAP (backslash as separator) when it opens a file, as File.Copy does, but not
                // in File.Exists, which looks for the name as written: each file goes under both names, the written one
                // first (a rename keeps the backslash while no folder matches)
                foreach (string file in files)
                {
                    File.WriteAllText("shipped", file);
                    File.Move("shipped", file);
                }
                foreach (string file in files)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file.Replace('\\', '/')));
                    File.WriteAllText(file.Replace('\\', '/'), file);
                }
                var installer = new InitDatabaseInstaller { Context = InstallerDomain.Context("POSCODE=Acme Ltd", Name("RABJAFIA") + "=" + dir) };
                var worker = new Thread(() => installer.Install(new Hashtable()));
                worker.Start();
                string[] copies = { Name("SQBuAGYAbwBGAGwAbwAuAG0AZABmAA=="), Name("SQBuAGYAbwBGAGwAbwBfAGwAbwBnAC4AbABkAGYA") };
                // the company update retries every 10 s while its connection fails: wait for its first wait, then stop it
                Assert.True(SpinWait.SpinUntil(() => File.Exists(copies[1]) && (worker.ThreadState & ThreadState.WaitSleepJoin) != 0, 10000));
                worker.Abort();
                worker.Join();
                Assert.Equal(files[0], File.ReadAllText(copies[0]));
                Assert.Equal(files[1], File.ReadAllText(copies[1]));
                // the update's connection, as the install configured it: found by the name the update asks for and
                // handed to SqlClient, which cannot run this LocalDB connection here
                Exception refused = Record.Exception(() => Access.NewAccess("installer", ""));
                Assert.Equal("System.Data.SqlClient", refused.TargetSite.DeclaringType.Namespace);
            });
        }
    }
}
