using System;
using System.IO;

namespace PELDEBEX.Library.CommonLibrary
{
    public static class Disk
    {
        /// <summary>Whether the path names a file that exists.</summary>
        public static bool IsValidFile(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        /// <summary>A new empty folder under the system temp folder, for the caller alone (it may delete it).</summary>
        public static string GetTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Moves every file below sourceDir to the same relative place below targetDir.</summary>
        public static void MoveResources(string sourceDir, string targetDir, bool overwrite)
        {
            foreach (string file in Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(targetDir, file.Substring(sourceDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (File.Exists(target))
                {
                    if (!overwrite)
                        continue;
                    File.Delete(target);
                }
                File.Move(file, target);
            }
        }

        /// <summary>Deletes the file if it is there; a failure is ignored.</summary>
        public static void SafeDelete(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception)
            {
            }
        }
    }
}
