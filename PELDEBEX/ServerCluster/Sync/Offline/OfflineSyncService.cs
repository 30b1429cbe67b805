/*
 * Runs the server side of offline sync. Clients take turns through a work queue, read the change
 * headers of a table since a time, load single rows, and push inserts, updates and deletes either
 * one at a time or gathered into per-table batches. Every write is routed by table name: names in
 * Constants.ExtensionTables go to the extension DAOs after an in-memory version and timestamp
 * check, and all other names go to DataBroker. A background thread started by the constructor ends
 * the active work id after three minutes without activity, and Dispose stops that thread.
 */
namespace PELDEBEX.ServerCluster.Sync.Offline
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using PELDEBEX.Library.ChannelLibrary;
    using PELDEBEX.Library.CommonLibrary;
    using PELDEBEX.Library.CommonLibrary.Network;
    using PELDEBEX.ServerCluster.Common;
    using PELDEBEX.ServerCluster.CustomException;
    using PELDEBEX.ServerCluster.Database;
    using PELDEBEX.ServerCluster.Extension;
    using PELDEBEX.ServerCluster.Sync;

    using log4net;

    /// <summary>
    /// Serves one client at a time: BeginSync queues a work id, IsReady admits it once it is at the
    /// head of the queue, and EndSync or the clean thread removes it. Batched writes wait in per-table
    /// queues until the batch size is reached or a Done call flushes them.
    /// </summary>
    public class OfflineSyncService : MarshalByRefObject, IOfflineSyncService, IDisposable
    {
        private const string m_ntpTimeServerHost = "pool.ntp.org";
        /// <summary>
        /// The clean thread sleeps in one-second steps up to this many times, so a stop request is
        /// seen within about a second rather than after the full pause.
        /// </summary>
        private const int m_cleanThreadSleepSeconds = 5;

        private readonly SNTPClient m_sntpClient;

        /// <summary>
        /// Pending deletes per table as (new header, old header) pairs. For extension tables only
        /// the old header is used.
        /// </summary>
        private readonly Dictionary<string, List<Tuple<IObjectBase, IObjectBase>>> m_deleteQueue =
            new Dictionary<string, List<Tuple<IObjectBase, IObjectBase>>>();

        private readonly Dictionary<string, List<IObjectBase>> m_insertQueue =
            new Dictionary<string, List<IObjectBase>>();

        private readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Pending updates per table as (new object, header it replaces) pairs. The header is what
        /// the version check compares against.
        /// </summary>
        private readonly Dictionary<string, List<Tuple<IObjectBase, ObjectSyncHeader>>> m_updateQueue =
            new Dictionary<string, List<Tuple<IObjectBase, ObjectSyncHeader>>>();

        /// <summary>
        /// Guards only the stop flag read by the clean thread and set by InitQueue and Dispose.
        /// </summary>
        private readonly object m_cleanThreadLock = new object();
        private readonly TimeSpan m_workExpiredTimeSpan = TimeSpan.FromMinutes(3);
        /// <summary>
        /// The head is the id that is syncing or is next to be admitted, and the ids behind it wait
        /// in arrival order.
        /// </summary>
        private readonly Queue<Guid> m_workQueue = new Queue<Guid>();
        private readonly object m_workQueueLock = new object();

        private Thread m_cleanThread;
        private bool m_ifStopCleanThread;
        /// <summary>
        /// Guid.Empty means no session is active, and the clean thread then skips its expiry check.
        /// </summary>
        private Guid m_workId = Guid.Empty;
        /// <summary>
        /// UTC time of the last BeginSync, IsReady or PingActive. There is one value for the whole
        /// service, not one per id.
        /// </summary>
        private DateTime m_workLastActivity;

        public OfflineSyncService()
        {
            this.m_sntpClient = new SNTPClient(m_ntpTimeServerHost);
            // Each instance starts its own clean thread here, and that thread runs until Dispose
            // asks it to stop.
            this.InitQueue();
        }

        /// <summary>
        /// Both reads and writes take the lock, so the value set by Dispose on another thread is
        /// seen by the clean loop.
        /// </summary>
        private bool IfStopCleanThread
        {
            get
            {
                using (TimedLock.Lock(this.m_cleanThreadLock))
                {
                    return this.m_ifStopCleanThread;
                }
            }
            set
            {
                using (TimedLock.Lock(this.m_cleanThreadLock))
                {
                    this.m_ifStopCleanThread = value;
                }
            }
        }

        private void InitQueue()
        {
            using (TimedLock.Lock(this.m_workQueueLock))
            {
                this.m_workQueue.Clear();
            }

            this.IfStopCleanThread = false;
            this.m_cleanThread = new Thread(this.CleanThread) { Name = @"SystemSync Clean", IsBackground = true };
            this.m_cleanThread.Start();
        }

        /// <summary>
        /// A continue inside the try still runs the finally, so an idle pass still sleeps about
        /// five seconds instead of spinning.
        /// </summary>
        private void CleanThread()
        {
            while (!this.IfStopCleanThread)
            {
                try
                {
                    if (this.m_workId == Guid.Empty)
                    {
                        continue;
                    }

                    // Example: last activity at t and a check at t+3m02s give 3m02s, which is at
                    // least 3 minutes. EndSync removes the head id, and the next queued id can
                    // then be admitted through IsReady.
                    if (DateTime.UtcNow.Subtract(this.m_workLastActivity) >= this.m_workExpiredTimeSpan)
                        this.EndSync(this.m_workId);
                }
                finally
                {
                    for (int i = 0; i < m_cleanThreadSleepSeconds; i++)
                    {
                        if (this.IfStopCleanThread)
                        {
                            break;
                        }

                        Thread.Sleep(1000);
                    }
                }
            }
        }

        public void Dispose()
        {
            try
            {
                if (this.m_cleanThread != null && this.m_cleanThread.IsAlive)
                {
                    this.IfStopCleanThread = true;

                    // Ten seconds is well above one sleep step, so a responsive thread has time to
                    // leave its loop before Abort is used.
                    if (!this.m_cleanThread.Join(10000))
                        this.m_cleanThread.Abort();
                }
            }
            catch (Exception ex)
            {
                this.m_logger.Error(@"Error on dispose", ex);
            }
        }

        /// <summary>
        /// Throws for an id that is not queued, which includes an id already removed by EndSync or
        /// by expiry.
        /// </summary>
        public bool IsReady(Guid workId)
        {
            using (TimedLock.Lock(this.m_workQueueLock))
            {
                if (!this.m_workQueue.Contains(workId))
                    throw new ApplicationException(@"WorkId does not exist!");

                // The queue holds the active session too, so an id not at its head has another id
                // ahead or still running. The caller is expected to poll again.
                if (!this.m_workQueue.Peek().Equals(workId))
                {
                    // Another sync is being proceed, client should wait
                    return false;
                }

                // Admitting the id makes it the active session and restarts the inactivity clock,
                // so the three-minute window starts from here.
                this.m_workId = workId;
                this.m_workLastActivity = DateTime.UtcNow;
                return true;
            }
        }

        /// <summary>
        /// Any queued id refreshes the shared clock, not only the active one. A waiting client's
        /// ping therefore also postpones expiry of the active session.
        /// </summary>
        public void PingActive(Guid workId)
        {
            using (TimedLock.Lock(this.m_workQueueLock))
            {
                if (!this.m_workQueue.Contains(workId))
                    throw new ApplicationException(@"WorkId does not exist!");

                this.m_workLastActivity = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Returns true when the queue was empty, in which case the new id is active at once.
        /// Otherwise it returns false, and the client must poll IsReady until its id reaches the
        /// head.
        /// </summary>
        public bool BeginSync(Guid userId, out Guid workId)
        {
            using (TimedLock.Lock(this.m_workQueueLock))
            {
                if (this.m_workQueue.Count == 0)
                {
                    this.m_workId = workId = Guid.NewGuid();
                    this.m_workQueue.Enqueue(workId);
                    this.m_workLastActivity = DateTime.UtcNow;
                    return true;
                }

                // A waiting id does not touch m_workId or the activity clock, so the active
                // session's expiry is unchanged.
                workId = Guid.NewGuid();
                this.m_workQueue.Enqueue(workId);
                return false;
            }
        }

        /// <summary>
        /// Only the head id is removed, and ending an id that is still waiting does nothing. The
        /// next id becomes active only when its client calls IsReady.
        /// </summary>
        public void EndSync(Guid workId)
        {
            using (TimedLock.Lock(this.m_workQueueLock))
            {
                if (this.m_workQueue.Count != 0
                    && this.m_workQueue.Peek().Equals(workId))
                {
                    this.m_workQueue.Dequeue();
                    this.m_workId = Guid.Empty;
                }
            }
        }

        public DateTime GetCurrentTime()
        {
            return DateTime.UtcNow;
        }

        public void SyncClock()
        {
            this.m_sntpClient.Connect(true);
        }

        public void SyncClock(DateTime now)
        {
            // A value of kind Utc or Unspecified is treated as UTC and shifted to local time
            // before SetTime, while a Local value is kept as is.
            now = now.ToLocalTime();
            this.m_sntpClient.SetTime(now);
        }

        public IList<ObjectSyncHeader> GetHeaderList(string tableName, DateTime from)
        {
            using (var access = Access.NewAccess("PELDEBEXAppService"))
            {
                IList<ObjectSyncHeader> headerList;
                var customTag = $"Offline Sync LoadAll({tableName},{from})";
                using (new MeasureExecutionTime(customTag))
                {
                    headerList = OfflineSyncDao.LoadAll(
                        access, 
                        tableName, 
                        from);
                }
                
                LargeQuery.HandleCustomList(headerList);
                return headerList;
            }
        }

        public IList<ObjectSyncHeader> GetHeaderList(Guid userId, string tableName, DateTime from)
        {
            using (var access = Access.NewAccess("PELDEBEXAppService"))
            {
                IList<ObjectSyncHeader> headerList;
                var customTag = $"Offline Sync LoadAll({tableName},{userId}{from})";
                using (new MeasureExecutionTime(customTag))
                {
                    headerList = OfflineSyncDao.LoadAll(
                        access, 
                        tableName, 
                        userId, 
                        from);
                }

                LargeQuery.HandleCustomList(headerList);
                return headerList;
            }
        }

        /// <summary>
        /// When true, Insert, Update and Delete only queue their work. Rows are written when the
        /// batch size is reached or when InsertDone, UpdateDone or DeleteDone is called.
        /// </summary>
        public bool IsEnableBatchMode { get; set; }

        /// <summary>
        /// A total across all tables of one kind that triggers a flush. With 0 or less, every
        /// queued call flushes at once, because the count is at least 1 after the add.
        /// </summary>
        public int BatchModeObjectCount { get; set; }

        public IObjectBase Load(string tableName, Guid objectId)
        {
            // Extension loads do not open an Access, because their DAOs come from
            // ExtensionDaoFactory.
            if (Constants.ExtensionTables.Contains(tableName))
                return this.LoadExtension(tableName, objectId);

            using (var access = Access.NewAccess("PELDEBEXAppService"))
            {
                return DataBroker.LoadSync(access, tableName, objectId);
            }
        }

        public void Insert(string tableName, IObjectBase obj)
        {
            if (this.IsEnableBatchMode)
            {
                // Use batch mode
                List<IObjectBase> list;
                if (this.m_insertQueue.ContainsKey(tableName))
                    list = this.m_insertQueue[tableName];
                else
                {
                    list = new List<IObjectBase>();
                    this.m_insertQueue[tableName] = list;
                }

                list.Add(obj);

                // Example: with a batch size of 100 and 60 Contact plus 39 Company inserts queued,
                // one more Company insert makes 100 and flushes both tables together.
                var count = this.m_insertQueue.Values.Sum(l => l.Count);
                if (count >= this.BatchModeObjectCount)
                    this.InsertSyncBatch();
            }
            else
            {
                using (var access = Access.NewAccess("PELDEBEXAppService"))
                {
                    this.InsertSync(access, tableName, obj);
                }
            }
        }

        /// <summary>
        /// Must be called at the end of a batched insert run, or inserts below the threshold stay
        /// in memory.
        /// </summary>
        public void InsertDone()
        {
            this.InsertSyncBatch();
        }

        public void Update(string tableName, IObjectBase obj, ObjectSyncHeader oldHeader)
        {
            if (this.IsEnableBatchMode)
            {
                // Use batch mode
                List<Tuple<IObjectBase, ObjectSyncHeader>> list;
                if (this.m_updateQueue.ContainsKey(tableName))
                    list = this.m_updateQueue[tableName];
                else
                {
                    list = new List<Tuple<IObjectBase, ObjectSyncHeader>>();
                    this.m_updateQueue[tableName] = list;
                }

                list.Add(new Tuple<IObjectBase, ObjectSyncHeader>(obj, oldHeader));

                // The count covers only the update queue, so queued inserts and deletes do not
                // bring an update flush closer.
                var count = this.m_updateQueue.Values.Sum(l => l.Count);
                if (count >= this.BatchModeObjectCount)
                    this.UpdateSyncBatch();
            }
            else
            {
                using (var access = Access.NewAccess("PELDEBEXAppService"))
                {
                    this.UpdateSync(access, tableName, obj, oldHeader);
                }
            }
        }

        public void UpdateDone()
        {
            this.UpdateSyncBatch();
        }

        public void Delete(string tableName, ObjectSyncHeader newHeader, ObjectSyncHeader oldHeader)
        {
            if (this.IsEnableBatchMode)
            {
                // Use batch mode
                List<Tuple<IObjectBase, IObjectBase>> list;
                if (this.m_deleteQueue.ContainsKey(tableName))
                    list = this.m_deleteQueue[tableName];
                else
                {
                    list = new List<Tuple<IObjectBase, IObjectBase>>();
                    this.m_deleteQueue[tableName] = list;
                }

                list.Add(new Tuple<IObjectBase, IObjectBase>(newHeader, oldHeader));

                // Each delete entry counts once, whatever the table.
                var count = this.m_deleteQueue.Values.Sum(l => l.Count);
                if (count >= this.BatchModeObjectCount)
                    this.DeleteSyncBatch();
            }
            else
            {
                using (var access = Access.NewAccess("PELDEBEXAppService"))
                {
                    this.DeleteSync(access, tableName, newHeader, oldHeader);
                }
            }
        }

        public void DeleteDone()
        {
            this.DeleteSyncBatch();
        }

        public void ResetExtensionCache()
        {
            ExtensionDaoFactory.Reset();
        }

        /// <summary>
        /// One Access is shared by every table in the flush. A failing table does not stop the
        /// others, and only the last exception caught is rethrown after the loop.
        /// </summary>
        private void InsertSyncBatch()
        {
            Exception exception = null;
            try
            {
                using (var access = Access.NewAccess("PELDEBEXAppService"))
                {
                    foreach (var kvp in this.m_insertQueue)
                    {
                        try
                        {
                            this.InsertSync(access, kvp.Key, kvp.Value);
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                    }
                }
            }
            finally
            {
                // The queue is emptied even when a table failed, so its rows are not retried by a
                // later flush and must be sent again by the client.
                this.m_insertQueue.Clear();
            }

            if (exception != null)
                throw exception;
        }

        /// <summary>
        /// Follows the same pattern as InsertSyncBatch: every table is tried, the queue is always
        /// cleared, and the last error is rethrown.
        /// </summary>
        private void UpdateSyncBatch()
        {
            Exception exception = null;
            try
            {
                using (var access = Access.NewAccess("PELDEBEXAppService"))
                {
                    foreach (var kvp in this.m_updateQueue)
                    {
                        try
                        {
                            this.UpdateSync(access, kvp.Key, kvp.Value);
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                    }
                }
            }
            finally
            {
                this.m_updateQueue.Clear();
            }

            if (exception != null)
                throw exception;
        }

        /// <summary>
        /// Follows the same pattern again. Here each extension row is version-checked separately,
        /// so one stale header fails the rest of its table's list.
        /// </summary>
        private void DeleteSyncBatch()
        {
            Exception exception = null;
            try
            {
                using (var access = Access.NewAccess("PELDEBEXAppService"))
                {
                    foreach (var kvp in this.m_deleteQueue)
                    {
                        try
                        {
                            this.DeleteSync(access, kvp.Key, kvp.Value);
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                    }
                }
            }
            finally
            {
                this.m_deleteQueue.Clear();
            }

            if (exception != null)
                throw exception;
        }

        private void InsertSync(Access access, string tableName, IObjectBase obj)
        {
            if (Constants.ExtensionTables.Contains(tableName))
                this.InsertExtension(tableName, (ObjectExtension) obj);
            else
                DataBroker.InsertSync(access, tableName, obj);
        }

        private void InsertSync(Access access, string tableName, IList<IObjectBase> list)
        {
            if (Constants.ExtensionTables.Contains(tableName))
                this.InsertExtension(tableName, list);
            else
                DataBroker.InsertSync(access, tableName, list);
        }

        private void UpdateSync(Access access, string tableName, IObjectBase obj, ObjectSyncHeader oldHeader)
        {
            if (Constants.ExtensionTables.Contains(tableName))
                this.UpdateExtension(tableName, (ObjectExtension) obj, oldHeader);
            else
                DataBroker.UpdateSync(access, tableName, obj, oldHeader);
        }

        private void UpdateSync(Access access, string tableName, IList<Tuple<IObjectBase, ObjectSyncHeader>> list)
        {
            if (Constants.ExtensionTables.Contains(tableName))
                this.UpdateExtension(tableName, list);
            else
                DataBroker.UpdateSync(access, tableName, list);
        }

        private void DeleteSync(Access access, string tableName, IList<Tuple<IObjectBase, IObjectBase>> list)
        {
            if (Constants.ExtensionTables.Contains(tableName))
                this.DeleteExtension(tableName, list);
            else
                DataBroker.DeleteSync(access, tableName, list);
        }

        /// <summary>
        /// For extension tables only the old header matters, because the stored row is found by its
        /// id and checked against it.
        /// </summary>
        private void DeleteSync(Access access, string tableName, IObjectBase newHeader, IObjectBase oldHeader)
        {
            if (Constants.ExtensionTables.Contains(tableName))
                this.DeleteExtension(tableName, oldHeader);
            else
                DataBroker.DeleteSync(access, tableName, newHeader, oldHeader);
        }

        /// <summary>
        /// Matches the table name against the extension type names. Any other name throws,
        /// including a name that is in ExtensionTables but not listed here.
        /// </summary>
        private ObjectExtension LoadExtension(string tableName, Guid objectId)
        {
            switch (tableName)
            {
                case nameof(ContactExtension):
                    return ExtensionDaoFactory.ContactExtensionDao.Load(objectId);
                case nameof(CompanyExtension):
                    return ExtensionDaoFactory.CompanyExtensionDao.Load(objectId);
                case nameof(ProjectExtension):
                    return ExtensionDaoFactory.ProjectExtensionDao.Load(objectId);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void DeleteExtension(string tableName, IEnumerable<Tuple<IObjectBase, IObjectBase>> list)
        {
            foreach (var pair in list)
                this.DeleteExtension(tableName, pair.Item2);
        }

        /// <summary>
        /// Optimistic check: the stored row must still have the version and timestamp the client
        /// last saw, or ConcurrentUserError is thrown. The row is then written back with IsRemoved
        /// set, not removed.
        /// </summary>
        private void DeleteExtension(string tableName, IObjectBase oldHeader)
        {
            var objectExtension = this.LoadExtension(tableName, oldHeader.Id);
            if (objectExtension.Version != oldHeader.Version
                || objectExtension.Timestamp != oldHeader.Timestamp)
                throw new DatabaseException(ErrorCode.ConcurrentUserError);

            objectExtension.IsRemoved = true;
            this.ReplicateExtension(tableName, objectExtension);
        }

        private void UpdateExtension(string tableName, IEnumerable<Tuple<IObjectBase, ObjectSyncHeader>> list)
        {
            foreach (var pair in list)
                this.UpdateExtension(tableName, (ObjectExtension) pair.Item1, pair.Item2);
        }

        private void UpdateExtension(string tableName, ObjectExtension objectExtension, ObjectSyncHeader oldHeader)
        {
            // A different error code from the version check below, so a mismatched object and
            // header pair can be told apart from a concurrent change.
            if (objectExtension.Id != oldHeader.Id)
                throw new DatabaseException(ErrorCode.OperationConflictWithConcurrentUser);

            var temp = this.LoadExtension(tableName, oldHeader.Id);
            if (temp.Version != oldHeader.Version
                || temp.Timestamp != oldHeader.Timestamp)
                throw new DatabaseException(ErrorCode.ConcurrentUserError);

            // The client's object is written, not the loaded row. The loaded row serves only for
            // the check.
            this.ReplicateExtension(tableName, objectExtension);
        }

        public void InsertExtension(string tableName, IList<IObjectBase> list)
        {
            // The foreach casts each item to ObjectExtension, so a non-extension item throws
            // InvalidCastException before or after earlier items are already written.
            foreach (ObjectExtension category in list)
                this.InsertExtension(tableName, category);
        }

        public void InsertExtension(string tableName, ObjectExtension objectExtension)
        {
            // Insert goes straight to Replicate with no stored-version check. Only update and
            // delete compare against the stored row first.
            this.ReplicateExtension(tableName, objectExtension);
        }

        public void ReplicateExtension(string tableName, ObjectExtension objectExtension)
        {
            switch (tableName)
            {
                case nameof(ContactExtension):
                    ExtensionDaoFactory.ContactExtensionDao.Replicate((ContactExtension) objectExtension);
                    break;
                case nameof(CompanyExtension):
                    ExtensionDaoFactory.CompanyExtensionDao.Replicate((CompanyExtension) objectExtension);
                    break;
                case nameof(ProjectExtension):
                    ExtensionDaoFactory.ProjectExtensionDao.Replicate((ProjectExtension) objectExtension);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returning null gives the remoting object an infinite lease, so it is not released while
        /// clients still hold references to it.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }
}
