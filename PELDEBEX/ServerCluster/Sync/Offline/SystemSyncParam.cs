/*
 * Holds what one table sync needs: the source and destination services, a query-result transfer
 * for each side, the table name, a start date per side, a user id and the offline sync settings.
 * OfflineSyncEngine reads it in its hooks after SetWork, so these values must be filled before the
 * run starts. The class only stores values and checks nothing.
 */
using System;

namespace PELDEBEX.ServerCluster.Sync.Offline
{
    public class SystemSyncParam
    {
        private OfflineSyncConfig m_offlineSyncConfig;
        private IOfflineSyncService m_syncSrc;
        private IOfflineSyncService m_syncDest;
        /// <summary>
        /// Used only when the matching service throws LargeQueryException while listing headers.
        /// </summary>
        private IQueryResultTransfer m_queryResultTransferSrc;
        private IQueryResultTransfer m_queryResultTransferDest;
        private Guid m_workIdSrc;
        private Guid m_workIdDest;
        /// <summary>
        /// Restricts destination headers to this user unless OfflineSyncConfig.IsSyncAllUsers is
        /// set.
        /// </summary>
        private Guid m_userId;
        private string m_tableName;
        /// <summary>
        /// Passed as the from argument of the matching side's GetHeaderList call.
        /// </summary>
        private DateTime m_srcFrom;
        private DateTime m_destFrom;

        public OfflineSyncConfig OfflineSyncConfig
        {
            get { return m_offlineSyncConfig; }
            set { m_offlineSyncConfig = value; }
        }

        public IOfflineSyncService SyncSrc
        {
            get { return m_syncSrc; }
            set { m_syncSrc = value; }
        }

        public IOfflineSyncService SyncDest
        {
            get { return m_syncDest; }
            set { m_syncDest = value; }
        }

        public IQueryResultTransfer QueryResultTransferSrc
        {
            get { return m_queryResultTransferSrc; }
            set { m_queryResultTransferSrc = value; }
        }

        public IQueryResultTransfer QueryResultTransferDest
        {
            get { return m_queryResultTransferDest; }
            set { m_queryResultTransferDest = value; }
        }

        public Guid WorkIdSrc
        {
            get { return m_workIdSrc; }
            set { m_workIdSrc = value; }
        }

        public Guid WorkIdDest
        {
            get { return m_workIdDest; }
            set { m_workIdDest = value; }
        }

        public Guid UserId
        {
            get { return m_userId; }
            set { m_userId = value; }
        }

        public string TableName
        {
            get { return m_tableName; }
            set { m_tableName = value; }
        }

        public DateTime SrcFrom
        {
            get { return m_srcFrom; }
            set { m_srcFrom = value; }
        }

        public DateTime DestFrom
        {
            get { return m_destFrom; }
            set { m_destFrom = value; }
        }
    }
}
