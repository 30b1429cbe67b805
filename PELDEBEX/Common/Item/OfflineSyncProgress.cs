using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Sync.Engine.Shell;

namespace Common.Item
{
    /// <summary>How far an offline sync run is, with the messages it reported since the last look.</summary>
    [Serializable]
    public class OfflineSyncProgress
    {
        public SyncProcessStatus Status { get; set; }
        public List<string> Message { get; private set; } = new List<string>();
        public int Current { get; set; }
        public int Total { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool Done { get; set; }

        public OfflineSyncProgress Clone()
        {
            OfflineSyncProgress copy = (OfflineSyncProgress)MemberwiseClone();
            copy.Message = new List<string>(Message);
            return copy;
        }
    }
}
