using System;
using System.Configuration;

namespace PELDEBEX.ServerCluster.Server.Config
{
    /// <summary>The server's own settings that the index builder reads each round.</summary>
    public interface ILocalAppSettingsDao
    {
        bool RunIndex { get; }

        /// <summary>Milliseconds between index rounds.</summary>
        int IndexSleepInterval { get; }
    }

    /// <summary>Reads the settings from the program's appSettings (RunIndex, IndexSleepInterval).</summary>
    public class LocalAppSettingsDao : ILocalAppSettingsDao
    {
        public bool RunIndex { get { return !"false".Equals(ConfigurationManager.AppSettings["RunIndex"], StringComparison.OrdinalIgnoreCase); } }

        public int IndexSleepInterval
        {
            get
            {
                int interval;
                return int.TryParse(ConfigurationManager.AppSettings["IndexSleepInterval"], out interval) ? interval : 60000;
            }
        }
    }
}
