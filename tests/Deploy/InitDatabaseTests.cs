using System;
using System.Collections;
using System.IO;
using System.Reflection;
using PELDEBEX.Deploy.PersonalSetup.CustomAction.InitDatabase;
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
        public void InstallCopiesTheShippedDatabaseFilesToTheServerFolder()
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
                // no company given: the install stamps none
                var installer = new InitDatabaseInstaller { Context = InstallerDomain.Context("POSCODE=", Name("RABJAFIA") + "=" + dir) };
                installer.Install(new Hashtable());
                string[] copies = { Name("SQBuAGYAbwBGAGwAbwAuAG0AZABmAA=="), Name("SQBuAGYAbwBGAGwAbwBfAGwAbwBnAC4AbABkAGYA") };
                Assert.Equal(files[0], File.ReadAllText(copies[0]));
                Assert.Equal(files[1], File.ReadAllText(copies[1]));
            });
        }
    }
}
