using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Tests.Deploy
{
    /// <summary>
    /// Runs an installer test in an AppDomain of its own, as installutil hosts an installer: the installer's
    /// statics (log4net set-up, the database layer's Connect, Mono's registry store) start fresh and stay out of
    /// the other tests. Application data, desktop, Mono's machine registry and the current folder are moved
    /// into a new temp folder (Root), removed afterwards. Mono keeps the per-user registry in ~/.mono/registry.
    /// </summary>
    public static class InstallerDomain
    {
        public static string Root { get { return (string)AppDomain.CurrentDomain.GetData("root"); } }
        public static string AppData { get { return Path.Combine(Root, "AppData"); } }
        public static string Desktop { get { return Path.Combine(Root, "Desktop"); } }

        /// <summary>
        /// The installer's Context with the parameters that installutil's /name=value arguments give. (Mono's
        /// InstallContext does not parse them as .NET does: it keeps the slash and lowercases the values.)
        /// </summary>
        public static InstallContext Context(params string[] parameters)
        {
            var context = new InstallContext();
            foreach (string parameter in parameters)
                context.Parameters[parameter.Substring(0, parameter.IndexOf('='))] = parameter.Substring(parameter.IndexOf('=') + 1);
            return context;
        }

        public static void Run(Action test)
        {
            string root = Disk.GetTempFolder(), cwd = Environment.CurrentDirectory;
            var env = new Dictionary<string, string> { { "XDG_CONFIG_HOME", "AppData" }, { "XDG_DESKTOP_DIR", "Desktop" }, { "MONO_REGISTRY_PATH", "Machine" } };
            var saved = new Dictionary<string, string>();
            foreach (var v in env)
            {
                saved[v.Key] = Environment.GetEnvironmentVariable(v.Key);
                Environment.SetEnvironmentVariable(v.Key, Directory.CreateDirectory(Path.Combine(root, v.Value)).FullName);
            }
            Environment.CurrentDirectory = root;
            AppDomain domain = AppDomain.CreateDomain("installer", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("root", root);
                domain.SetData("test", test);
                domain.DoCallBack(RunTest);
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.CurrentDirectory = cwd;
                foreach (var v in saved)
                    Environment.SetEnvironmentVariable(v.Key, v.Value);
                Directory.Delete(root, true);
            }
        }

        private static void RunTest()
        {
            try
            {
                ((Action)AppDomain.CurrentDomain.GetData("test"))();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString()); // xunit's assert exceptions cannot cross the domain boundary
            }
        }
    }
}
