/*
 * Runs a two-way offline synchronization between a source and a destination sync service on a
 * background thread, while recording progress and writing a rolling report log. StartSync resets
 * the stop flag, opens the report and starts a thread running Sync. Sync reads the XML config,
 * connects to both services over remoting, opens a work session on each, aligns their clocks and
 * captures snapshot times. It then has FindLists build one change list per table through the
 * shared OfflineSyncEngine, sizes the run with CountTotal, and has CommitLists apply the lists,
 * first toward the destination and then toward the source. CommitBinaryFilesAdd moves file
 * archives ahead of the matching records. All progress state sits in one lock-guarded object that
 * engine events and the sync thread write and SyncProgress readers drain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Common.Item;
using PELDEBEX.ServerCluster.Sync.Engine.Shell;
using System.Reflection;
using System.Net;
using PELDEBEX.ServerCluster.BinaryFile.Delegate.Impl.Main;
using PELDEBEX.Library.CommonLibrary.Network;
using System.Threading;
using ICommon = PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Sync.Engine;
using log4net;
using PELDEBEX.Library.CommonLibrary;
using System.Runtime.Remoting.Lifetime;
using PELDEBEX.ServerCluster.BinaryFile.Delegate;
using PELDEBEX.Library.XML;

namespace PELDEBEX.ServerCluster.Sync.Offline
{
    /// <summary>
    /// Derives from MarshalByRefObject, so remoting clients call this instance by reference rather
    /// than receiving a serialized copy.
    /// </summary>
    public class OfflineSyncProcess
        : MarshalByRefObject, IOfflineSyncProcess
    {
        #region Constants

        /// <summary>
        /// Delay in milliseconds between IsReady polls, used while a service prepares a work
        /// session after BeginSync has returned false.
        /// </summary>
        private const int m_syncServiceReadyCheckInterval = 3000;
        /// <summary>
        /// Table name that gets special handling. CommitLists transfers its files before committing
        /// its rows, and CountTotal counts each non-removed added file a second time for that
        /// transfer.
        /// </summary>
        private const string m_binaryFileTableName = "BinaryFile";
        /// <summary>
        /// Once the counted total reaches this value, both services are switched to batch mode with
        /// 300 objects per batch. A total of 9999 stays in normal mode; 10000 turns batch mode on.
        /// </summary>
        private const int m_batchModeThreshold = 10000;
        /// <summary>
        /// Relative path, so the file is read from and written to the process's current working
        /// directory.
        /// </summary>
        public const string SyncConfigFile = "offline_sync.xml";
        /// <summary>
        /// OpenReport keeps this many of the newest report files and deletes older ones before
        /// creating the next one, so up to 101 files exist right after it runs.
        /// </summary>
        private const int m_maxNumberReports = 100;
        /// <summary>
        /// 20 MiB (20,971,520 bytes). WriteReport starts a new report file once the open one has
        /// reached this length.
        /// </summary>
        private const long m_maxSizePerReport = 1024 * 1024 * 20;
        /// <summary>
        /// Number of binary files per archive in CommitBinaryFilesAdd. For example, 250 eligible
        /// files are sent as batches of 100, 100 and 50.
        /// </summary>
        private const int m_commitBinaryFileBatch = 100;
        /// <summary>
        /// Length of the sleep CommitBinaryFilesAdd inserts once at least PauseAfterMilliseconds
        /// have passed since LastPause. Archive transfers therefore get a one-second break roughly
        /// every ten seconds, checked only between batches.
        /// </summary>
        public const int PauseMilliseconds = 1000;
        public const int PauseAfterMilliseconds = 10000;

        #endregion

        #region Resource

        private readonly ILog m_logger = LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reads the config from disk on every get, so each access sees the file's current
        /// contents. FindListsTable relies on this and reloads the file once per table.
        /// </summary>
        public OfflineSyncConfig OfflineSyncConfig
        {
            get
            {
                try
                {
                    // A missing file is not an error; it falls through to the null return just
                    // like a failed parse does.
                    if (File.Exists(SyncConfigFile))
                        return OfflineSyncConfig.FromXmlFile<OfflineSyncConfig>(SyncConfigFile);
                }
                catch (Exception ex)
                {
                    m_logger.Error("Failed to load Offline Sync config!", ex);
                }
                
                // Null stands for both missing and unreadable. Sync treats it as not configured
                // and stops before connecting.
                return null;
            }

            set
            {
                try
                {
                    // Assigning null throws here; the exception is only logged and the file is
                    // left as it was.
                    value.ToXmlFile(SyncConfigFile);
                }
                catch (Exception ex)
                {
                    m_logger.Error("Failed to save Offline Sync config!", ex);
                }
            }
        }

        /// <summary>
        /// One engine instance is shared by every table step. Each step calls SetWork with that
        /// table's parameters before asking the engine to find or commit, so the calls must stay in
        /// that order.
        /// </summary>
        readonly OfflineSyncEngine m_syncEngine;

        /// <summary>
        /// Remote service proxies, assigned anew by Sync on each run after a successful connection.
        /// They are handed to the engine through SetWork and used by CommitLists for cache resets.
        /// </summary>
        IOfflineSyncService m_syncSrc = null;
        IOfflineSyncService m_syncDest = null;

        /// <summary>
        /// Query result transfer helpers built from the same server URL as the matching service
        /// proxy.
        /// </summary>
        IQueryResultTransfer m_queryResultTransferSrc = null;
        IQueryResultTransfer m_queryResultTransferDest = null;

        /// <summary>
        /// Guards m_syncProgress. SyncProgress reads it from a caller's thread while the sync
        /// thread and engine event handlers write to it.
        /// </summary>
        readonly object m_syncProgressLock = new object();

        /// <summary>
        /// File transfer clients bound to each side's file server proxy. CommitBinaryFilesAdd
        /// receives them in the order of the direction being synced.
        /// </summary>
        FileTransferClient m_fileTransferSrc = null;
        FileTransferClient m_fileTransferDest = null;

        /// <summary>
        /// When a side is local, its file client is cast to ILocalFileTransferClient for archive
        /// download or upload instead of using the remote call.
        /// </summary>
        readonly bool m_isSrcLocal;
        readonly bool m_isDestLocal;

        /// <summary>
        /// Resolves to Logs/OfflineSync under the current working directory.
        /// </summary>
        readonly string m_reportFolder = Path.Combine(".", "Logs", "OfflineSync");
        readonly OfflineSyncProgress m_syncProgress;
        public OfflineSyncProgress SyncProgress
        {
            get
            {
                OfflineSyncProgress progress;

                using (TimedLock.Lock(m_syncProgressLock))
                {
                    // Readers get a copy, so later changes made by the sync thread don't alter
                    // what a caller already holds.
                    progress = m_syncProgress.Clone();
                    // Reading drains the pending messages, so each message is seen by exactly one
                    // read. Two pollers would split the messages between them.
                    m_syncProgress.Message.Clear();
                }

                return progress;
            }
        }

        void SetSyncProgressStart()
        {
            using (TimedLock.Lock(m_syncProgressLock))
            {
                // Called at the start of each Sync run, which clears the counters and messages
                // left over from the previous run.
                m_syncProgress.Status = SyncProcessStatus.Started;
                m_syncProgress.Message.Clear();
                m_syncProgress.Current = 0;
                m_syncProgress.Total = 0;
                m_syncProgress.StartTime = DateTime.UtcNow;
                m_syncProgress.Done = false;
            }
        }

        void SetSyncProgressStop()
        {
            using (TimedLock.Lock(m_syncProgressLock))
            {
                m_syncProgress.Status = SyncProcessStatus.Idle;
                // Forces Current up to Total, so the run shows as complete even when it stopped
                // early or had errors. Status and Done carry the real end state.
                m_syncProgress.Current = m_syncProgress.Total;
                m_syncProgress.EndTime = DateTime.UtcNow;
                m_syncProgress.Done = true;
            }
        }

        void SetSyncProgress(SyncProcessStatus status)
        {
            using (TimedLock.Lock(m_syncProgressLock))
            {
                m_syncProgress.Status = status;
            }
        }

        void SetSyncProgress(int total)
        {
            using (TimedLock.Lock(m_syncProgressLock))
            {
                // Each new total restarts Current at 0. Sync sets the total once, right before
                // committing.
                m_syncProgress.Current = 0;
                m_syncProgress.Total = total;
            }
        }

        void SetSyncProgress(string message)
        {
            using (TimedLock.Lock(m_syncProgressLock))
            {
                // The report line is written inside the progress lock, so the report file and the
                // message list record messages in the same order even when engine events and the
                // sync thread post at the same time.
                WriteReport(message);
                m_syncProgress.Message.Add(message);
            }
        }

        void SetSyncProgress(string message, int current)
        {
            using (TimedLock.Lock(m_syncProgressLock))
            {
                WriteReport(message);
                m_syncProgress.Message.Add(message);
                // Current is replaced, not added to. It must therefore carry the running count
                // held by CommitLists or the engine.
                m_syncProgress.Current = current;
            }
        }

        /// <summary>
        /// Called by StartSync and by WriteReport when rotating. Any failure is logged and leaves
        /// the previous writer reference in place.
        /// </summary>
        void OpenReport()
        {
            try
            {
                if (!Directory.Exists(m_reportFolder))
                    Directory.CreateDirectory(m_reportFolder);

                // Newest first by last write time. Skipping the first 100 and deleting the rest
                // leaves the 100 most recent files; with 105 files, the 5 oldest are removed.
                var currentFiles = new DirectoryInfo(m_reportFolder)
                    .GetFiles()
                    .OrderByDescending(a => a.LastWriteTime);
                int i = 0;
                foreach (var file in currentFiles)
                {
                    if (i < m_maxNumberReports)
                    {
                        ++i;
                        continue;
                    }
                    
                    Disk.SafeDelete(file.FullName);
                }

                var time = DateTime.Now;
                // The name carries the local time down to the second as yyyyMMddHHmmss, so the
                // report opened at 14:05:09 ends in 140509.log.
                string reportFile = string.Format("offline_sync_{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}.log",
                    time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
                m_reportPath = Path.Combine(m_reportFolder, reportFile);

                // A second report opened within the same second gets the same name. The earlier
                // file is deleted first, so the new writer starts with an empty file.
                Disk.SafeDelete(m_reportPath);
                m_reportWriter = new StreamWriter(m_reportPath);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to open report file!", ex);
            }
        }

        /// <summary>
        /// Stays null until OpenReport succeeds. If it never does, WriteReport's null access is
        /// caught and logged.
        /// </summary>
        private StreamWriter m_reportWriter;

        /// <summary>
        /// Closes the writer but keeps the reference. A write after closing therefore throws inside
        /// WriteReport, where it is caught and logged.
        /// </summary>
        void CloseReport()
        {
            if (m_reportWriter == null)
                return;

            try
            {
                m_reportWriter.Close();
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to close report file!", ex);
            }
        }

        void WriteReport(string message)
        {
            try
            {
                // The length check happens before each line is written. One line can push the file
                // past 20 MiB, and rotation then happens on the following write.
                if (m_reportWriter.BaseStream.Length >= m_maxSizePerReport)
                {
                    CloseReport();
                    OpenReport();
                }

                var time = DateTime.Now;
                // Each line is prefixed with the local short date and long time, so a report reads
                // as a timeline of progress messages.
                m_reportWriter.WriteLine("{0} {1}: {2}", time.ToShortDateString(), time.ToLongTimeString(), message);
            }
            catch (Exception ex)
            {
                m_logger.Error("Failed to write report file!", ex);
            }
        }

        private string m_reportPath;
        
        #endregion

        #region Ctor

        /// <summary>
        /// The two flags fix for the object's lifetime whether each side's file client is used
        /// through ILocalFileTransferClient.
        /// </summary>
        public OfflineSyncProcess(bool ifSrcLocal, bool ifDestLocal)
        {
            m_logger.DebugFormat(
                "Creating Offline SyncProcess service (ifSrcLocal={0} ifDestLocal={1})...", ifSrcLocal, ifDestLocal);

            m_isSrcLocal = ifSrcLocal;
            m_isDestLocal = ifDestLocal;

            m_syncEngine = new OfflineSyncEngine();
            // Engine events are routed into the same progress state and report file used by the
            // sync thread, so engine messages appear interleaved with this class's own messages.
            m_syncEngine.SyncStart += m_syncEngine_SyncStart;
            m_syncEngine.SyncProgress += m_syncEngine_SyncProgress;
            m_syncEngine.SyncException += m_syncEngine_SyncException;
            m_syncEngine.SyncDone += m_syncEngine_SyncDone;

            // Created after the handlers are attached; an engine event raised before this line
            // would reach a null progress object.
            m_syncProgress = new OfflineSyncProgress();
        }

        void m_syncEngine_SyncDone(object sender, string message)
        {
            SetSyncProgress(message);
        }

        /// <summary>
        /// The full exception text, stack trace included, goes to both the message list and the
        /// report.
        /// </summary>
        void m_syncEngine_SyncException(object sender, Exception ex)
        {
            SetSyncProgress(string.Format("Exception: {0}", ex.ToString()));
        }

        /// <summary>
        /// Only current is used. Total keeps the value set by SetSyncProgress(int).
        /// </summary>
        void m_syncEngine_SyncProgress(object sender, int total, int current, string message)
        {
            SetSyncProgress(message, current);
        }

        void m_syncEngine_SyncStart(object sender, string message)
        {
            SetSyncProgress(message);
        }

        /// <summary>
        /// Separate lock for the stop flag, so StopSync never waits on the progress lock.
        /// </summary>
        private readonly object m_ifStopLock = new object();

        private bool m_ifStop;

        /// <summary>
        /// Set by StopSync from a caller's thread and polled by the sync thread between tables,
        /// batches and files. A running remote call is not interrupted; the stop takes effect at
        /// the next check.
        /// </summary>
        bool IfStop
        {
            get
            {
                using (TimedLock.Lock(m_ifStopLock))
                {
                    return m_ifStop;
                }
            }

            set
            {
                using (TimedLock.Lock(m_ifStopLock))
                {
                    m_ifStop = value;
                }
            }
        }

        #endregion

        #region Sync

        private Thread m_threadSync;

        /// <summary>
        /// Order matters: the flag is cleared and the report opened before the thread starts, so an
        /// early message from Sync has a writer. A stop requested before this call is discarded.
        /// </summary>
        public void StartSync()
        {
            SetSyncProgress(SyncProcessStatus.Initializing);
            IfStop = false;
            OpenReport();
            // The engine is started in addition to this class's own thread. The meaning of the
            // false argument is defined by OfflineSyncEngine.
            if (m_syncEngine != null)
                m_syncEngine.StartSync(false);
            m_threadSync = new Thread(Sync);
            // Background thread, so a sync still running does not keep the process alive at
            // shutdown.
            m_threadSync.IsBackground = true;
            m_threadSync.Name = "System Sync";
            m_threadSync.Start();
        }

        /// <summary>
        /// Only signals. Sync returns at its next IfStop check and its finally block still ends
        /// both work sessions and closes the report.
        /// </summary>
        public void StopSync()
        {
            IfStop = true;
            if (m_syncEngine != null)
                m_syncEngine.StopSync();
        }

        /// <summary>
        /// Requires a prior StartSync; before that m_threadSync is null.
        /// </summary>
        void WaitForDone()
        {
            m_threadSync.Join();
        }

        bool WaitForDone(TimeSpan timeout)
        {
            // Returns false if the thread is still running after the timeout.
            return m_threadSync.Join(timeout);
        }

        /// <summary>
        /// Aborting raises ThreadAbortException in the sync thread, so its finally block still
        /// tries to end the work sessions and close the report. Errors from the abort call are
        /// logged only.
        /// </summary>
        void KillSync()
        {
            try
            {
                if (m_threadSync.IsAlive)
                    m_threadSync.Abort();
            }
            catch (System.Exception ex)
            {
                m_logger.Error("Error on stop outlook sync thread", ex);
            }
        }

        /// <summary>
        /// Thread body started by StartSync. Every early return still goes through the finally
        /// block, which ends any open work session, posts the final message and closes the report.
        /// </summary>
        void Sync()
        {
            SetSyncProgressStart();

            SetSyncProgress("InfoFlo Offline Sync is starting...");

            // Guid.Empty marks a work session that was never opened. The finally block uses this
            // to skip EndSync on that side.
            Guid workIdSrc = Guid.Empty;
            Guid workIdDest = Guid.Empty;
            OfflineSyncConfig config;
            IPAddress srcIpAddress;
            bool srcTryGsync, srcTryGhttp;
            string srcServerUrl, srcUrl, srcFileTransferUrl;
            IFileTransferServer srcFileTransferServer;
            IPAddress destIpAddress;
            bool destTryGsync, destTryGhttp;
            string destServerUrl, destUrl, destFileTransferUrl;
            IFileTransferServer destFileTransferServer;
            Exception ex;

            try
            {
                config = this.OfflineSyncConfig;
                // Port value -1 means unset. Any missing address, port or user id stops the run
                // here, and the finally block still posts the finished message.
                if (config == null
                    || !config.IsOfflineServer
                    || string.IsNullOrEmpty(config.SrcServerIP)
                    || config.SrcServerTcpPort == -1
                    || config.SrcServerHttpPort == -1
                    || string.IsNullOrEmpty(config.DestServerIP)
                    || config.DestServerTcpPort == -1
                    || config.DestServerHttpPort == -1
                    || config.UserId == Guid.Empty)
                {
                    SetSyncProgress("InfoFlo Offline Sync is not configured to run on this server.");
                    return;
                }

                // TryConnect reports the reachable address and which of the TCP or HTTP ports
                // answered. srcTryGsync then picks the URL scheme.
                if (!ConnectionUtil.TryConnect(
                    config.SrcServerIP, config.SrcServerTcpPort, config.SrcServerHttpPort,
                    out srcIpAddress, out srcTryGsync, out srcTryGhttp))
                {
                    m_logger.Error("Unable to connect to your local sync service agent.");
                    SetSyncProgress("Unable to contact your local sync service agent.");
                    return;
                }
                srcServerUrl = srcTryGsync
                    ? string.Format("gsync://{0}:{1}", srcIpAddress, config.SrcServerTcpPort)
                    : string.Format("ghttp://{0}:{1}", srcIpAddress, config.SrcServerHttpPort);
                srcUrl = string.Format("{0}/offlineSyncService.rem", srcServerUrl);
                m_syncSrc = (IOfflineSyncService)Activator.
                    GetObject(typeof(OfflineSyncService), srcUrl);
                srcFileTransferUrl = string.Format("{0}/fileServerProxy.rem", srcServerUrl);
                srcFileTransferServer = (IFileTransferServer)Activator.
                    GetObject(typeof(IFileTransferServer), srcFileTransferUrl);
                // Both file clients are given the same "Temp" argument for their transfers.
                m_fileTransferSrc = new FileTransferClient(srcFileTransferServer, "Temp");
                m_queryResultTransferSrc = new QueryResultTransfer(srcServerUrl);

                if (!ConnectionUtil.TryConnect(
                    config.DestServerIP, config.DestServerTcpPort, config.DestServerHttpPort,
                    out destIpAddress, out destTryGsync, out destTryGhttp))
                {
                    // Same message as the source failure, so the log does not show which side
                    // could not be reached.
                    m_logger.Error("Unable to connect to your local sync service agent.");
                    SetSyncProgress("Unable to contact your local sync service agent.");
                    return;
                }
                destServerUrl = destTryGsync
                    ? string.Format("gsync://{0}:{1}", destIpAddress, config.DestServerTcpPort)
                    : string.Format("ghttp://{0}:{1}", destIpAddress, config.DestServerHttpPort);
                destUrl = string.Format("{0}/offlineSyncService.rem", destServerUrl);
                m_syncDest = (IOfflineSyncService)Activator.
                    GetObject(typeof(IOfflineSyncService), destUrl);
                destFileTransferUrl = string.Format("{0}/fileServerProxy.rem", destServerUrl);
                destFileTransferServer = (IFileTransferServer)Activator.
                    GetObject(typeof(IFileTransferServer), destFileTransferUrl);
                m_fileTransferDest = new FileTransferClient(destFileTransferServer, "Temp");
                m_queryResultTransferDest = new QueryResultTransfer(destServerUrl);

                // A true result from BeginSync means the session can be used at once. On false,
                // the thread polls IsReady every 3 seconds until the service reports ready; this
                // wait does not check the stop flag.
                if (!m_syncSrc.BeginSync(config.UserId, out workIdSrc))
                    while (!m_syncSrc.IsReady(workIdSrc))
                        System.Threading.Thread.Sleep(m_syncServiceReadyCheckInterval);
                if (!m_syncDest.BeginSync(config.UserId, out workIdDest))
                    while (!m_syncDest.IsReady(workIdDest))
                        System.Threading.Thread.Sleep(m_syncServiceReadyCheckInterval);
                
                try
                {
                    // Both sides are asked to sync their own clocks. If either call throws, the
                    // fallback sets the source clock from the destination's current time, even
                    // when the source call had already succeeded.
                    m_syncSrc.SyncClock();
                    m_syncDest.SyncClock();
                }
                catch (Exception e)
                {
                    ex = e;
                    m_logger.Error("Failed to sync clock with NTP time server!", ex);

                    try
                    {
                        m_syncSrc.SyncClock(m_syncDest.GetCurrentTime());
                    }
                    catch (Exception ex2)
                    {
                        m_logger.Error("Failed to sync clock from dest to src!", ex2);
                    }
                }

                // Snapshots are taken after clock alignment and before any change list is read.
                // They become the next run's starting points only when this run succeeds, so the
                // next run looks for changes from just before this run began reading.
                DateTime snapshotTimeSrc = m_syncSrc.GetCurrentTime();
                DateTime snapshotTimeDest = m_syncDest.GetCurrentTime();

                Dictionary<string, ChangeList<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair>> listsByTable;
                // On a failure in any table, nothing is committed. CommitLists therefore always
                // sees a list for every configured table.
                if (!FindLists(
                    config,
                    workIdSrc, workIdDest,
                    out listsByTable))
                {
                    SetSyncProgress("An error occurred during FindLists(), terminating Offline sync...");
                    return;
                }
                // A stop during FindLists returns here without saving new snapshot times, so the
                // next run looks again from the old ones.
                if (IfStop)
                    return;

                int srcToDest, destToSrc;
                // The direction counts are not used here; only the combined total sizes the
                // progress bar and the batch-mode choice.
                int syncTotal = CountTotal(listsByTable, out srcToDest, out destToSrc);
                bool successful = true;
                // With nothing to sync, successful stays true, so the snapshot times still
                // advance.
                if (syncTotal != 0)
                {
                    SetSyncProgress(string.Format(
                        "Preparing to synchronize {0} items in total...", syncTotal));
                    SetSyncProgress(syncTotal);
                    if (syncTotal >= m_batchModeThreshold)
                    {
                        SetSyncProgress("Batch synchronization mode is on.");
                        // The services keep these batch settings on their side; this process does
                        // not switch them back after the run.
                        m_syncSrc.IsEnableBatchMode = true;
                        m_syncSrc.BatchModeObjectCount = 300;
                        m_syncDest.IsEnableBatchMode = true;
                        m_syncDest.BatchModeObjectCount = 300;
                    }
                    
                    successful = CommitLists(
                        config,
                        workIdSrc, workIdDest,
                        listsByTable, syncTotal);
                }
                else
                {
                    SetSyncProgress("All items have been synchronized.");
                }

                // Any commit error or a stop keeps the old last-sync times. The next run then
                // searches the same window again.
                if (successful)
                {
                    config.SrcLastSync = snapshotTimeSrc;
                    config.DestLastSync = snapshotTimeDest;
                    // Written through the property setter, which saves the whole config back to
                    // the XML file.
                    this.OfflineSyncConfig = config;
                }
            }
            catch (Exception ex2)
            {
                m_logger.Error("An unknown error occurred during the sync.", ex2);
                SetSyncProgress("An unknown error occurred during the sync.");
            }
            finally
            {
                // Each EndSync has its own try, so a failure on one side still lets the other
                // side's session be ended.
                try
                {
                    if (workIdSrc != Guid.Empty)
                        m_syncSrc.EndSync(workIdSrc);
                }
                catch (Exception ex2)
                {
                    m_logger.Error("An unknown error occurred when stopping the sync.", ex2);
                }

                try
                {
                    if (workIdDest != Guid.Empty)
                        m_syncDest.EndSync(workIdDest);
                }
                catch (Exception ex2)
                {
                    m_logger.Error("An unknown error occurred when stopping the sync.", ex2);
                }

                // The message depends only on the stop flag. A run that ended early for another
                // reason, or was not configured, still reports that it finished.
                SetSyncProgress(
                    IfStop
                    ? "Offline Sync is cancelled by user."
                    : "InfoFlo Offline Sync is finished.");
                SetSyncProgressStop();
                CloseReport();
            }
        }
        
        /// <summary>
        /// Builds one change list per table: entity tables, then relation tables, then the fixed
        /// extension tables. Each side is searched from its own last-sync time. A failing table is
        /// logged and skipped, the remaining tables are still searched, and the result is false if
        /// any table failed.
        /// </summary>
        bool FindLists(
            OfflineSyncConfig config, Guid workIdSrc, Guid workIdDest,
            out Dictionary<string, ChangeList<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair>> changeLists)
        {
            bool hasError = false;
            Guid userId = config.UserId;
            DateTime srcFrom = config.SrcLastSync;
            DateTime destFrom = config.DestLastSync;

            changeLists = new Dictionary<string, ChangeList<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair>>();
            // Find change lists
            SetSyncProgress("Finding change lists...");

            string tableName;
            // Returning false on stop makes Sync post the FindLists error message before the
            // cancellation message.
            foreach (var table in config.EntityTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                FindListsTable(
                    tableName,
                    workIdSrc, workIdDest,
                    srcFrom, destFrom,
                    userId,
                    ref hasError, changeLists);
            }
            foreach (var table in config.RelationTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                FindListsTable(
                    tableName,
                    workIdSrc, workIdDest,
                    srcFrom, destFrom,
                    userId,
                    ref hasError, changeLists);
            }
            // Find extension tables
            foreach (var table in Constants.ExtensionTables)
            {
                tableName = table;
                FindListsTable(
                    tableName,
                    workIdSrc, workIdDest,
                    srcFrom, destFrom,
                    userId,
                    ref hasError, changeLists);
            }

            return !hasError;
        }

        /// <summary>
        /// Points the shared engine at one table, then stores that table's change list under its
        /// name. Errors are recorded through hasError rather than thrown, so the caller can go on
        /// with the other tables.
        /// </summary>
        void FindListsTable(string tableName, Guid workIdSrc, Guid workIdDest, 
            DateTime srcFrom, DateTime destFrom, Guid userId, 
            ref bool hasError, IDictionary<string, ChangeList<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair>> changeLists)
        {
            // OfflineSyncConfig here reads the config file again rather than using the config Sync
            // already holds. Only this call passes a config to the engine; the CommitLists calls
            // do not.
            m_syncEngine.SetWork(new SystemSyncParam
            {
                OfflineSyncConfig = OfflineSyncConfig,
                SyncSrc = m_syncSrc,
                SyncDest = m_syncDest,
                QueryResultTransferSrc = m_queryResultTransferSrc,
                QueryResultTransferDest = m_queryResultTransferDest,
                WorkIdSrc = workIdSrc,
                WorkIdDest = workIdDest,
                SrcFrom = srcFrom,
                DestFrom = destFrom,
                UserId = userId,
                TableName = tableName
            }, 10, 0);

            ChangeList<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair> listByTable;
            try
            {
                listByTable = m_syncEngine.FindChangeList();
                // Dictionary.Add throws on a repeated name. A table listed twice, for example in
                // both entity and relation lists, is caught below and reported as a failed table.
                changeLists.Add(tableName, listByTable);
            }
            catch (Exception ex)
            {
                m_logger.Error(string.Format(
                    "Failed to find change lists of '{0}'.",
                    tableName), ex);
                SetSyncProgress(string.Format(
                    "Failed to find change lists of '{0}'.",
                    tableName));
                // A failed table gets no entry in changeLists. Sync stops after FindLists returns
                // false, so CommitLists never looks up a missing key.
                hasError = true;
            }
        }

        /// <summary>
        /// Adds up each table's add, delete and update counts per direction. The binary file
        /// table's non-removed adds are then counted again for their file transfer. Example: a
        /// binary file table with 5 adds to dest, one of them removed, contributes 5 + 4 = 9 toward
        /// dest.
        /// </summary>
        int CountTotal(
            Dictionary<string, ChangeList<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair>> changeLists,
            out int srcToDest, out int destToSrc)
        {
            srcToDest = 0;
            destToSrc = 0;
            foreach (var pair in changeLists)
            {
                ChangeList<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair> listsByTable = pair.Value;
                srcToDest += listsByTable.AddToDestList.Count
                    + listsByTable.DeleteFromDestList.Count
                    + listsByTable.UpdateToDestList.Count;
                destToSrc += listsByTable.AddToSrcList.Count
                    + listsByTable.DeleteFromSrcList.Count
                    + listsByTable.UpdateToSrcList.Count;
            }
            if (changeLists.ContainsKey(m_binaryFileTableName))
            {
                ChangeList<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair> binaryFileChangeList = changeLists[m_binaryFileTableName];
                // Removed items are excluded because CommitBinaryFilesAdd skips them and never
                // advances current for them.
                srcToDest += binaryFileChangeList.AddToDestList.Count(item => !item.IsRemoved);
                destToSrc += binaryFileChangeList.AddToSrcList.Count(item => !item.IsRemoved);
            }

            return srcToDest + destToSrc;
        }
        
        /// <summary>
        /// Applies the lists in a fixed order, first toward the destination and then toward the
        /// source. Within each direction the order is: entity adds and updates, relation adds and
        /// updates, relation deletes, entity deletes, then extension adds/updates and extension
        /// deletes. Errors set hasError but the remaining steps still run; a stop returns false at
        /// once.
        /// </summary>
        bool CommitLists(
            OfflineSyncConfig config,
            Guid workIdSrc, Guid workIdDest,
            Dictionary<string, ChangeList<ObjectSyncHeader, ObjectSyncHeader, ObjectSyncHeaderPair>> changeLists,
            int total)
        {
            Guid userId = config.UserId;
            DateTime srcFrom = config.SrcLastSync;
            DateTime destFrom = config.DestLastSync;

            // Running count passed by ref through every commit call, so progress keeps climbing
            // across tables and both directions up to the total from CountTotal.
            int current = 0;
            bool hasError = false;

            SetSyncProgress("Committing change lists...");

            string tableName;
            IList<ObjectSyncHeader> errorList;
            foreach (var table in config.EntityTables)
            {
                tableName = table;
                if (IfStop)
                    return false;

                // Files move before their rows are added. Items whose file path was not found are
                // dropped from the add list, so no row is added for them.
                if (tableName == m_binaryFileTableName)
                {
                    if (!CommitBinaryFilesAdd(
                        changeLists[tableName].AddToDestList,
                        workIdSrc, workIdDest,
                        m_syncSrc, m_syncDest,
                        m_fileTransferSrc, m_fileTransferDest,
                        m_isSrcLocal, m_isDestLocal,
                        out errorList, total, ref current))
                    {
                        hasError = true;
                        // errorList only holds items with no file path. A batch whose transfer
                        // throws leaves its items in the list, and their rows are still added.
                        foreach (ObjectSyncHeader error in errorList)
                            changeLists[tableName].AddToDestList.Remove(error);
                    }
                }

                // Adding operations
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                // SetWork above received the current count, and this call advances it by ref for
                // the next step.
                if (!m_syncEngine.CommitDestListAdd(
                    changeLists[tableName].AddToDestList, total, ref current))
                    hasError = true;

                if (!m_syncEngine.CommitDestListUpdate(
                    changeLists[tableName].UpdateToDestList, total, ref current))
                    hasError = true;
            }
            foreach (var table in config.RelationTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                // Relation adding operations
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                // Relation rows are added only after all entity rows for this direction have been
                // added.
                if (!m_syncEngine.CommitDestListAdd(
                    changeLists[tableName].AddToDestList, total, ref current))
                    hasError = true;

                if (!m_syncEngine.CommitDestListUpdate(
                    changeLists[tableName].UpdateToDestList, total, ref current))
                    hasError = true;
            }

            // Deleting operations
            foreach (var table in config.RelationTables)
            {
                // Deletes run only after every add and update toward this side has finished,
                // relation rows first and entity rows second.
                tableName = table;
                if (IfStop)
                    return false;
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitDestListDelete(
                    changeLists[tableName].DeleteFromDestList, total, ref current))
                    hasError = true;
            }
            foreach (var table in config.EntityTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitDestListDelete(
                    changeLists[tableName].DeleteFromDestList, total, ref current))
                    hasError = true;
            };

            // Sync extension tables (dest <== src)
            m_syncDest.ResetExtensionCache();
            // The destination's extension cache is reset just before the extension tables are
            // written to it.
            foreach (var table in Constants.ExtensionTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitDestListAdd(
                    changeLists[tableName].AddToDestList, total, ref current))
                    hasError = true;

                if (!m_syncEngine.CommitDestListUpdate(
                    changeLists[tableName].UpdateToDestList, total, ref current))
                    hasError = true;
            }
            foreach (var table in Constants.ExtensionTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitDestListDelete(
                    changeLists[tableName].DeleteFromDestList, total, ref current))
                    hasError = true;
            }

            // Second pass in the other direction. From and to arguments are swapped, so files move
            // from destination to source before the rows are added to the source.
            foreach (var table in config.EntityTables)
            {
                tableName = table;
                if (IfStop)
                    return false;

                if (tableName == m_binaryFileTableName)
                {
                    if (!CommitBinaryFilesAdd(
                        changeLists[tableName].AddToSrcList,
                        workIdDest, workIdSrc,
                        m_syncDest, m_syncSrc,
                        m_fileTransferDest, m_fileTransferSrc, 
                        m_isDestLocal, m_isSrcLocal,
                        out errorList, total, ref current))
                    {
                        hasError = true;
                        foreach (ObjectSyncHeader error in errorList)
                            changeLists[tableName].AddToSrcList.Remove(error);
                    }
                }

                // Adding operations
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitSrcListAdd(
                    changeLists[tableName].AddToSrcList, total, ref current))
                    hasError = true;

                if (!m_syncEngine.CommitSrcListUpdate(
                    changeLists[tableName].UpdateToSrcList, total, ref current))
                    hasError = true;
            }
            // Same order as the destination pass: relation adds and updates, then deletes of
            // relations before entities.
            foreach (var table in config.RelationTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitSrcListAdd(
                    changeLists[tableName].AddToSrcList, total, ref current))
                    hasError = true;

                if (!m_syncEngine.CommitSrcListUpdate(
                    changeLists[tableName].UpdateToSrcList, total, ref current))
                    hasError = true;
            }

            // Deleting operations
            foreach (var table in config.RelationTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitSrcListDelete(
                    changeLists[tableName].DeleteFromSrcList, total, ref current))
                    hasError = true;
            }
            foreach (var table in config.EntityTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitSrcListDelete(
                    changeLists[tableName].DeleteFromSrcList, total, ref current))
                    hasError = true;
            };

            // Sync extension tables (dest ==> src)
            m_syncSrc.ResetExtensionCache();
            // The source's extension cache is reset just before extension tables are written to
            // the source.
            foreach (var table in Constants.ExtensionTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitSrcListAdd(
                    changeLists[tableName].AddToSrcList, total, ref current))
                    hasError = true;

                if (!m_syncEngine.CommitSrcListUpdate(
                    changeLists[tableName].UpdateToSrcList, total, ref current))
                    hasError = true;
            }
            foreach (var table in Constants.ExtensionTables)
            {
                tableName = table;
                if (IfStop)
                    return false;
                m_syncEngine.SetWork(new SystemSyncParam
                {
                    SyncSrc = m_syncSrc,
                    SyncDest = m_syncDest,
                    QueryResultTransferSrc = m_queryResultTransferSrc,
                    QueryResultTransferDest = m_queryResultTransferDest,
                    WorkIdSrc = workIdSrc,
                    WorkIdDest = workIdDest,
                    SrcFrom = srcFrom,
                    DestFrom = destFrom,
                    UserId = userId,
                    TableName = tableName
                }, total, current);
                if (!m_syncEngine.CommitSrcListDelete(
                    changeLists[tableName].DeleteFromSrcList, total, ref current))
                    hasError = true;
            }

            // True only if no step in either direction reported an error.
            return !hasError;
        }

        /// <summary>
        /// Time of the last throttle pause. It is reset at the start of each CommitBinaryFilesAdd
        /// call, so the first pause comes at least ten seconds into each call.
        /// </summary>
        public DateTime LastPause { get; set; }

        /// <summary>
        /// Moves the files for added binary file items from one side to the other in archives of up
        /// to 100. For each batch it resolves paths, downloads one archive from the sending side,
        /// uploads it to the receiving side and deletes the local archive. Items without a path go
        /// to errorList; a batch that throws marks the call failed but later batches still run.
        /// </summary>
        bool CommitBinaryFilesAdd(
            IList<ICommon.ObjectSyncHeader> list,
            Guid workIdFrom, Guid workIdTo,
            IOfflineSyncService syncServiceFrom,
            IOfflineSyncService syncServiceTo,
            IFileTransferClient fileTransferFrom,
            IFileTransferClient fileTransferTo, 
            bool isFromLocal, bool isToLocal,
            out IList<ICommon.ObjectSyncHeader> errorList,
            int total, ref int current)
        {
            bool hasError = false;
            List<List<ObjectSyncHeader>> listsOfLists = new List<List<ICommon.ObjectSyncHeader>>();
            errorList = new List<ObjectSyncHeader>();

            LastPause = DateTime.UtcNow;

            List<ICommon.ObjectSyncHeader> currentList = new List<ObjectSyncHeader>();
            foreach (var obj in list)
            {
                if (IfStop)
                    return false;

                // Removed items carry no file to send and are not batched, matching CountTotal,
                // which leaves them out.
                if (obj.IsRemoved)
                    continue;

                currentList.Add(obj);
                // A batch is closed at exactly 100 items; the last partial batch is added after
                // the loop. For 240 eligible items this yields 100, 100 and 40.
                if (currentList.Count == m_commitBinaryFileBatch)
                {
                    listsOfLists.Add(currentList);
                    currentList = new List<ObjectSyncHeader>();
                }
            }
            if (currentList.Count != 0)
                listsOfLists.Add(currentList);

            foreach (var subList in listsOfLists)
            {
                if (IfStop)
                    return false;

                // Checked once per batch. After ten or more seconds since the last pause, the
                // thread sleeps one second and restarts the clock.
                if ((DateTime.UtcNow - LastPause).TotalMilliseconds >= PauseAfterMilliseconds)
                {
                    Thread.Sleep(PauseMilliseconds);
                    LastPause = DateTime.UtcNow;
                }
                
                try
                {
                    SetSyncProgress(string.Format(
                        "Adding {0} binary files to batch sync...", subList.Count));

                    List<string> batchList = new List<string>();
                    // Paths are looked up for the whole batch in one call and matched to the batch
                    // items by index, so the i-th path belongs to subList[i].
                    IList<string> fromPathList =
                        fileTransferFrom.GetPath(
                        subList.Select(item => item.Id).ToList());
                    for (int i = 0; i < fromPathList.Count; i++)
                    {
                        if (IfStop)
                            return false;

                        string fromPath = fromPathList[i];
                        // An empty path means the file could not be found. The item is left out of
                        // the archive and later removed from the caller's add list.
                        if (string.IsNullOrEmpty(fromPath))
                        {
                            SetSyncProgress(string.Format(
                                "Failed to find binary file of '{0}'...", subList[i].Id));
                            errorList.Add(subList[i]);
                        }
                        else
                        {
                            batchList.Add(fromPath);
                        }
                    }

                    SetSyncProgress(string.Format(
                        "Downloading {0} binary files...", batchList.Count), current);

                    string archivePath;
                    // The local client's DownloadSyncFile is reached through the
                    // ILocalFileTransferClient cast; the remote path uses IFileTransferClient.
                    // Both return the path of the archive that is then uploaded.
                    if (!isFromLocal)
                        archivePath = fileTransferFrom.DownloadSyncFile(batchList.ToArray());
                    else
                        archivePath = ((ILocalFileTransferClient)fileTransferFrom).DownloadSyncFile(batchList.ToArray());

                    SetSyncProgress(string.Format(
                        "Uploading {0} binary files...", batchList.Count), current);
                    if (isToLocal)
                        ((ILocalFileTransferClient)fileTransferTo).UploadSyncFile(archivePath);
                    else
                        fileTransferTo.UploadSyncFile(archivePath);

                    // The archive is deleted only after a successful upload; if an earlier call
                    // throws, this line is skipped.
                    Disk.SafeDelete(archivePath);
                }
                catch (Exception ex)
                {
                    m_logger.Error(string.Format(
                        "Failed to sync archive file!",
                        subList.Count), ex);
                    SetSyncProgress(string.Format(
                        "Failed to sync archive file!", subList.Count));
                    hasError = true;
                }
                finally
                {
                    // Advanced by the full batch size whether the batch succeeded or not, and also
                    // when a stop returns from inside the try, so progress still reaches the
                    // counted total.
                    current += subList.Count;
                }
            }

            return !hasError;
        }

        #endregion

        #region Lifetime Service

        //disables lifetime service
        public override object InitializeLifetimeService()
        {
            // In .NET Remoting a null lease means the object never expires, so clients keep
            // reaching this instance however long it sits idle.
            return null;
        }

        #endregion
    }
}
