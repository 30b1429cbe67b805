/*
 * Starts every server cluster service in one process and runs until told to stop. The order
 * matters: logging and the working directory are set first, then the database layer is configured
 * from the running assembly's location. Both remoting channels are registered before any object is
 * published on them, and only after that do the index builder and the audio/visual manager start.
 * The main thread then blocks on one event, which either the console or a Unix signal sets.
 * Shutdown stops the audio/visual manager and disposes the offline sync service.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using log4net;
using log4net.Config;
using Mono.Unix;
using Mono.Unix.Native;
using PELDEBEX.Library.ChannelLibrary;
using PELDEBEX.ServerCluster.AudioVisual;
using PELDEBEX.ServerCluster.BinaryFile.Delegate.Impl.Main;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Depot;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Index;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Server.Config;
using PELDEBEX.ServerCluster.Sync.Offline;

namespace PELDEBEX.Server
{
    /// <summary>
    /// The server cluster's start: the database layer from the config, the .NET Remoting services on the
    /// gsync (TCP) and ghttp (HTTP) channels at the config's RemotingBindTo:RemotingTcpPort/RemotingHttpPort,
    /// the index builder and the audio/visual manager; stops on Enter, SIGTERM or SIGINT.
    /// </summary>
    public static class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void Main()
        {
            XmlConfigurator.Configure();
            // the index lives in Index/<type> under the working directory
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Connect.InstanceOf().Config(Assembly.GetExecutingAssembly().Location);

            string bindTo = ConfigurationManager.AppSettings["RemotingBindTo"];
            // int.Parse throws if a port setting is missing or not a number, so startup ends
            // before anything is published.
            ChannelServices.RegisterChannel(new GsyncChannel(bindTo, int.Parse(ConfigurationManager.AppSettings["RemotingTcpPort"])), false);
            ChannelServices.RegisterChannel(new GhttpChannel(bindTo, int.Parse(ConfigurationManager.AppSettings["RemotingHttpPort"])), false);
            var offlineSync = new OfflineSyncService();
            // Kept in a variable because it is the one published object disposed at shutdown.
            RemotingServices.Marshal(offlineSync, "offlineSyncService.rem");
            RemotingServices.Marshal(new OfflineSyncProcess(false, false), "offlineSyncProcess.rem");
            // The same server type is published twice, as separate instances under two URIs.
            RemotingServices.Marshal(new FileTransferServer(), "fileServerProxy.rem");
            RemotingServices.Marshal(new FileTransferServer(), "largequery.rem");
            RemotingServices.Marshal(new SearchService(new ContactMetaDao(), new CompanyMetaDao(), new ProjectMetaDao()), "searchService.rem");

            var depots = new DepotService();
            var permissions = new PermissionDao();
            // The index builder gets one DAO per indexed kind, and all of them share the same
            // depot service and permission DAO.
            new IndexBuilder(new IndexDaoFactory(new CategoryIndexDao(permissions), new CompanyIndexDao(permissions, new CompanyMetaDao()),
                new ContactIndexDao(permissions, new ContactMetaDao()), new ProjectIndexDao(permissions, new ProjectMetaDao()),
                new EmailIndexDao(depots, permissions), new CalendarIndexDao(depots, permissions), new NoteIndexDao(depots, permissions),
                new RecordingIndexDao(depots, permissions), new DocumentIndexDao(depots, permissions), new ScanIndexDao(depots, permissions),
                new PhoneIndexDao(depots, permissions), new FaxIndexDao(depots, permissions), new TaskIndexDao(permissions),
                new BulkEmailIndexDao(new BulkEmailSentOps(), permissions), new OpportunityIndexDao(permissions)),
                new LocalAppSettingsDao()).Start();
            AVManager.Instance.Start();
            Log.Info("Server cluster started");
            Console.WriteLine("Server cluster started; Enter, SIGTERM or SIGINT stops it");

            var stop = new ManualResetEvent(false);
            // ReadLine returns null when standard input is closed or empty. In that case this
            // thread ends without setting the event, and only a signal can stop the server.
            new Thread(() => { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();
            // Both threads are background threads, so neither keeps the process alive once Main
            // returns.
            new Thread(() => { UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) }); stop.Set(); }) { IsBackground = true }.Start();
            stop.WaitOne();

            AVManager.Instance.Stop();
            offlineSync.Dispose();
            Log.Info("Server cluster stopped");
            Console.WriteLine("Server cluster stopped");
        }
    }
}
