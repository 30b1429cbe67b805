using PELDEBEX.ServerCluster.Sync.Offline;
using Common.Item;

namespace PELDEBEX.ServerCluster.Sync.Engine.Shell
{
    public enum SyncProcessStatus
    {
        Idle,
        Initializing,
        Started
    }

    /// <summary>The offline sync run of a server, as its client drives it.</summary>
    public interface IOfflineSyncProcess
    {
        /// <summary>Read from and saved to the server's offline_sync.xml; null when there is none.</summary>
        OfflineSyncConfig OfflineSyncConfig { get; set; }

        /// <summary>A snapshot; the messages in it are handed out once.</summary>
        OfflineSyncProgress SyncProgress { get; }

        void StartSync();
        void StopSync();
    }
}
