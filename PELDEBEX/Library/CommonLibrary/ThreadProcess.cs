using System.Diagnostics;

namespace PELDEBEX.Library.CommonLibrary
{
    public static class ThreadProcess
    {
        /// <summary>Opens the file in the program that the desktop links to its type.</summary>
        public static void launchShell(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
    }
}
