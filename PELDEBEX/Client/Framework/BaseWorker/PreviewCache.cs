using System.Collections.Generic;
using System.Linq;

namespace PELDEBEX.Client.Framework.BaseWorker
{
    /// <summary>The local message files that previews can show without a download.</summary>
    public class PreviewCache
    {
        private static readonly PreviewCache instance = new PreviewCache();
        private readonly HashSet<string> m_files = new HashSet<string>();

        public static PreviewCache Instance { get { return instance; } }

        /// <summary>Starts the cache with the files that are already here.</summary>
        public void InitCache(IEnumerable<string> files)
        {
            lock (m_files)
            {
                m_files.Clear();
                m_files.UnionWith(files.Where(PELDEBEX.Library.CommonLibrary.Disk.IsValidFile));
            }
        }
    }
}
