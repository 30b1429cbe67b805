using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using PELDEBEX.Library.XML;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Extension;

namespace PELDEBEX.ServerCluster.Sync.Offline
{
    /// <summary>A server's side of offline sync (remoted as /offlineSyncService.rem): one session at a time, headers and rows by table.</summary>
    public interface IOfflineSyncService
    {
        /// <summary>Queues a session; true when it may start at once, else poll IsReady.</summary>
        bool BeginSync(Guid userId, out Guid workId);
        bool IsReady(Guid workId);
        void EndSync(Guid workId);

        DateTime GetCurrentTime();
        /// <summary>Sets the server clock from the time server.</summary>
        void SyncClock();
        void SyncClock(DateTime now);

        /// <summary>Headers changed after from; a LargeQueryException names a result file instead when they are too many.</summary>
        IList<ObjectSyncHeader> GetHeaderList(string tableName, DateTime from);
        /// <summary>As above, only the rows the user may see.</summary>
        IList<ObjectSyncHeader> GetHeaderList(Guid userId, string tableName, DateTime from);

        /// <summary>Writes queue up until BatchModeObjectCount or the Done call.</summary>
        bool IsEnableBatchMode { get; set; }
        int BatchModeObjectCount { get; set; }

        IObjectBase Load(string tableName, Guid objectId);
        void Insert(string tableName, IObjectBase obj);
        void InsertDone();
        void Update(string tableName, IObjectBase obj, ObjectSyncHeader oldHeader);
        void UpdateDone();
        void Delete(string tableName, ObjectSyncHeader newHeader, ObjectSyncHeader oldHeader);
        void DeleteDone();
        void ResetExtensionCache();
    }

    /// <summary>The offline sync settings of a server (offline_sync.xml): both servers, the user, the tables, the last sync times.</summary>
    [Serializable]
    public class OfflineSyncConfig : XmlDataClass
    {
        public bool IsOfflineServer { get; set; }
        /// <summary>False: the destination's headers are only the rows UserId may see.</summary>
        public bool IsSyncAllUsers { get; set; }
        public Guid UserId { get; set; }
        public string SrcServerIP { get; set; }
        public int SrcServerTcpPort { get; set; } = -1;
        public int SrcServerHttpPort { get; set; } = -1;
        public string DestServerIP { get; set; }
        public int DestServerTcpPort { get; set; } = -1;
        public int DestServerHttpPort { get; set; } = -1;
        /// <summary>A first run starts from the earliest time that SQL takes.</summary>
        public DateTime SrcLastSync { get; set; } = SqlDateTime.MinValue.Value;
        public DateTime DestLastSync { get; set; } = SqlDateTime.MinValue.Value;
        /// <summary>Entity tables, in commit order (BinaryFile copies its files too).</summary>
        public List<string> EntityTables { get; set; } = new List<string>();
        /// <summary>Tables linking entities: added after and deleted before them.</summary>
        public List<string> RelationTables { get; set; } = new List<string>();
    }

    public static class Constants
    {
        /// <summary>The custom-field tables, read and written through ExtensionDaoFactory.</summary>
        public static readonly IList<string> ExtensionTables =
            Array.AsReadOnly(new[] { nameof(ContactExtension), nameof(CompanyExtension), nameof(ProjectExtension) });
    }
}
