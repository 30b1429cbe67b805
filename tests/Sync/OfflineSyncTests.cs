/*
 * Runs the offline sync end to end between database-backed servers reached over the gsync remoting
 * channel, and checks how the sync service queues waiting clients. StartServer hosts each server
 * in an AppDomain of its own. Seed puts a contact row and a depot file on one server. Run starts a
 * sync process and polls its progress until a run that began after the call reports done. The
 * first and third tests hold an SNTP stub open and register a client gsync channel before any
 * remote call; the second uses the service in-process and needs neither.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using Common.Item;
using PELDEBEX.Library.ChannelLibrary;
using PELDEBEX.ServerCluster.BinaryFile;
using PELDEBEX.ServerCluster.BinaryFile.Delegate.Impl.Main;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Sync.Engine.Shell;
using PELDEBEX.ServerCluster.Sync.Offline;
using PELDEBEX.Tests.ServerCluster;
using PELDEBEX.Tests.Database;
using Stubs.Sntp;
using Xunit;
using DepotItem = PELDEBEX.ServerCluster.Depot.Depot;

namespace PELDEBEX.Tests.Sync
{
    public class OfflineSyncTests
    {
        /// <summary>A server of the cluster in an AppDomain of its own: its database and its remoted sync and file services.</summary>
        public class Server : MarshalByRefObject
        {
            public void Start(string connectionName, int port)
            {
                ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[connectionName];
                // The entry is always named "Default", whatever connection name the test passed
                // in.
                Connect.InstanceOf().Config(typeof(Server).Assembly.Location,
                    new ConnectionStringSettingsCollection { new ConnectionStringSettings("Default", cs.ConnectionString, cs.ProviderName) });
                // This runs inside the server's own AppDomain, where channel registrations stay
                // apart from the test's client channel and from the other server's.
                ChannelServices.RegisterChannel(new GsyncChannel("127.0.0.1", port), false);
                RemotingServices.Marshal(new OfflineSyncService(), "offlineSyncService.rem");
                // Two separate FileTransferServer objects are published, one under each URI.
                RemotingServices.Marshal(new FileTransferServer(), "fileServerProxy.rem");
                RemotingServices.Marshal(new FileTransferServer(), "largequery.rem");
            }
        }

        /// <summary>
        /// Activator.GetObject makes no connection, so an unreachable server first shows up on the
        /// first call through the returned proxy.
        /// </summary>
        private static IOfflineSyncService StartServer(string connectionName, int port)
        {
            // The new domain copies the current setup, so it reads the same configuration file and
            // connection strings. Start, called through the cross-domain proxy of the
            // MarshalByRefObject, runs inside that domain.
            AppDomain domain = AppDomain.CreateDomain(connectionName, null, AppDomain.CurrentDomain.SetupInformation);
            ((Server)domain.CreateInstanceAndUnwrap(typeof(Server).Assembly.FullName, typeof(Server).FullName)).Start(connectionName, port);
            return (IOfflineSyncService)Activator.GetObject(typeof(IOfflineSyncService), "gsync://127.0.0.1:" + port + "/offlineSyncService.rem");
        }

        /// <summary>A contact of the user and a file in the depot, on one server.</summary>
        private static Guid[] Seed(IOfflineSyncService server, Guid userId, Guid depotId, string depot, string name)
        {
            Contact contact = new Contact { Id = Guid.NewGuid(), OwnerId = userId, FirstName = name, Timestamp = DateTime.UtcNow, DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now };
            server.Insert("Contact", contact);
            // The file goes into the depot folder as name + ".txt" with "from " + name as its
            // text; for example "ann.txt" holds "from ann", which the first test later reads back
            // on the other server.
            File.WriteAllText(Path.Combine(depot, name + ".txt"), "from " + name);
            // ObjectPath is relative, so one row points at a different folder on each server
            // through that server's depot path.
            BinaryFileItem file = new BinaryFileItem { Id = Guid.NewGuid(), DepotId = depotId, ObjectPath = name + ".txt", Timestamp = DateTime.UtcNow };
            server.Insert("BinaryFile", file);
            // Index 0 is the contact id and index 1 the binary-file id; the tests pick them by
            // position.
            return new[] { contact.Id, file.Id };
        }

        /// <summary>
        /// Returns every progress message seen while polling. With stop set, StopSync is asked for
        /// right after StartSync. Polling runs at most 600 times, 100 ms apart, so a run that never
        /// finishes ends the loop after about a minute and leaves the asserts to fail.
        /// </summary>
        private static List<string> Run(IOfflineSyncProcess process, bool stop)
        {
            List<string> messages = new List<string>();
            // Taken before StartSync so that a Done left over from an earlier run, whose StartTime
            // comes before this value, isn't taken for the end of this run.
            DateTime start = DateTime.UtcNow;
            process.StartSync();
            if (stop)
                process.StopSync();
            for (int i = 0; i < 600; i++)
            {
                OfflineSyncProgress progress = process.SyncProgress;
                messages.AddRange(progress.Message);
                if (progress.Done && progress.StartTime >= start)
                    break;
                Thread.Sleep(100);
            }
            return messages;
        }

        [Fact]
        public void RowsAndFilesGoBothWaysAndStopEndsARun()
        {
            string oldFolder = Environment.CurrentDirectory;
            // A fresh folder under the temp path, named by a GUID, holds both depots and is the
            // current directory during the test.
            string work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string offlineDepot = Directory.CreateDirectory(Path.Combine(work, "offline")).FullName;
            string centralDepot = Directory.CreateDirectory(Path.Combine(work, "central")).FullName;
            // made before the folder changes: a failed look-up of pre-built serializers puts the client's start folder back
            new System.Xml.Serialization.XmlSerializer(typeof(OfflineSyncConfig));
            Environment.CurrentDirectory = work;
            try
            {
                using (new SntpServer(12323))
                {
                    // The client channel goes into the test's own domain once; a later test in the
                    // same domain finds it registered and skips the call.
                    if (ChannelServices.GetChannel("gsync") == null)
                        ChannelServices.RegisterChannel(new GsyncChannel(), false);
                    // The "Offline" connection backs the source server and "Default" backs the
                    // central one, each on its own port.
                    IOfflineSyncService offline = StartServer("Offline", 17110);
                    IOfflineSyncService central = StartServer("Default", 17120);
                    Guid userId = Guid.NewGuid(), depotId = Guid.NewGuid();
                    // Both depot rows share one id but point at different folders, so a file row
                    // synced under that id resolves into the receiving server's folder.
                    offline.Insert("Depot", new DepotItem { Id = depotId, PrimaryPath = offlineDepot, Timestamp = DateTime.UtcNow });
                    central.Insert("Depot", new DepotItem { Id = depotId, PrimaryPath = centralDepot, Timestamp = DateTime.UtcNow });
                    // ann starts only on the offline server and bob only on the central one, so
                    // each must cross in its own direction for the asserts below to pass.
                    Guid[] ann = Seed(offline, userId, depotId, offlineDepot, "ann");
                    Guid[] bob = Seed(central, userId, depotId, centralDepot, "bob");
                    // the central server gives the offline one only what the user may see: here, bob's file as the user's signature
                    using (Access access = Db.Open())
                    {
                        Parameters ps = new Parameters();
                        // The row ties the user to bob's file as version 1, not marked removed.
                        ps.Add("@id", Guid.NewGuid()); ps.Add("@user", userId); ps.Add("@file", bob[1]); ps.Add("@now", DateTime.UtcNow);
                        access.ExecuteCommand("INSERT INTO UserSignature (CVid, CVversion, CVtimestamp, CVisRemoved, CVuserId, CVbinaryFileId) VALUES (@id, 1, @now, 0, @user, @file)", ps);
                    }

                    OfflineSyncProcess process = new OfflineSyncProcess(false, false);
                    // The offline server is the source and the central one the destination, at the
                    // TCP ports the two servers listen on. Both last-sync marks start at the same
                    // early value, before any seeded timestamp.
                    process.OfflineSyncConfig = new OfflineSyncConfig
                    {
                        IsOfflineServer = true, UserId = userId,
                        SrcServerIP = "127.0.0.1", SrcServerTcpPort = 17110, SrcServerHttpPort = 17111,
                        DestServerIP = "127.0.0.1", DestServerTcpPort = 17120, DestServerHttpPort = 17121,
                        SrcLastSync = new DateTime(2000, 1, 1), DestLastSync = new DateTime(2000, 1, 1),
                        EntityTables = { "BinaryFile", "Contact" }
                    };
                    List<string> messages = Run(process, false);

                    Assert.Contains(messages, m => m.EndsWith("Offline Sync is finished."));
                    Assert.Contains(messages, m => m.StartsWith("Preparing to synchronize"));
                    // Rows went both ways: ann's contact is now on central and bob's on offline.
                    Assert.NotNull(central.Load("Contact", ann[0]));
                    Assert.NotNull(offline.Load("Contact", bob[0]));
                    // Files went both ways too, with their text unchanged.
                    Assert.Equal("from ann", File.ReadAllText(Path.Combine(centralDepot, "ann.txt")));
                    Assert.Equal("from bob", File.ReadAllText(Path.Combine(offlineDepot, "bob.txt")));
                    // The run moves the source's last-sync mark past its starting value.
                    Assert.True(process.OfflineSyncConfig.SrcLastSync > new DateTime(2000, 1, 1));

                    // a stop asked for at once ends the next run before it copies anything
                    Guid[] cid = Seed(offline, userId, depotId, offlineDepot, "cid");
                    // StopSync follows StartSync at once, so the run ends with the cancel message
                    // and cid's contact never reaches the central server.
                    messages = Run(process, true);
                    Assert.Contains("Offline Sync is cancelled by user.", messages);
                    Assert.Null(central.Load("Contact", cid[0]));
                }
            }
            finally
            {
                // The current directory is put back before the delete, because Windows won't
                // remove a folder that is a process's current directory.
                Environment.CurrentDirectory = oldFolder;
                Directory.Delete(work, true);
            }
        }

        /// <summary>
        /// The service admits one client at a time and makes the rest wait in arrival order.
        /// </summary>
        [Fact]
        public void ClientsWaitingForARunAreAdmittedInTurn()
        {
            // Used in-process, with no channel or SNTP stub.
            using (OfflineSyncService service = new OfflineSyncService())
            {
                Guid active, second, third;
                // Only the first caller is admitted; its out ticket is the one EndSync later
                // takes.
                Assert.True(service.BeginSync(Guid.NewGuid(), out active));
                // Later callers are refused but still get a ticket that IsReady checks.
                Assert.False(service.BeginSync(Guid.NewGuid(), out second));
                Assert.False(service.BeginSync(Guid.NewGuid(), out third));
                Assert.False(service.IsReady(second));
                // Ending the active run makes only the next ticket ready: second becomes ready
                // while third waits until second ends.
                service.EndSync(active);
                Assert.True(service.IsReady(second));
                Assert.False(service.IsReady(third));
                service.EndSync(second);
                Assert.True(service.IsReady(third));
            }
        }

        [Fact]
        public void TheServerProgramSyncsWithASecondServerAndASecondRunFindsNothing()
        {
            // ServerProgram hosts the first server in this process; its sync service and sync
            // process are reached over gsync at port 18090.
            using (new SntpServer(12323))
            using (new ServerProgram())
            {
                if (ChannelServices.GetChannel("gsync") == null)
                    ChannelServices.RegisterChannel(new GsyncChannel(), false);
                // The second server uses the "Offline" connection on port 17130.
                IOfflineSyncService second = StartServer("Offline", 17130);
                IOfflineSyncService first = (IOfflineSyncService)Activator.GetObject(typeof(IOfflineSyncService), "gsync://127.0.0.1:18090/offlineSyncService.rem");
                Guid userId = Guid.NewGuid();
                // ids[0] starts on the second server and ids[1] on the first.
                Guid[] ids = { Guid.NewGuid(), Guid.NewGuid() };
                second.Insert("Contact", new Contact { Id = ids[0], OwnerId = userId, FirstName = "ann", Timestamp = DateTime.UtcNow, DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now });
                first.Insert("Contact", new Contact { Id = ids[1], OwnerId = userId, FirstName = "bob", Timestamp = DateTime.UtcNow, DateAdded = DateTime.Now, LastModifiedDate = DateTime.Now });

                // The process object lives in the server program, so Run polls it over the channel
                // rather than in-process.
                IOfflineSyncProcess process = (IOfflineSyncProcess)Activator.GetObject(typeof(IOfflineSyncProcess), "gsync://127.0.0.1:18090/offlineSyncProcess.rem");
                // Unlike the first test, no last-sync marks are set, and only the Contact table is
                // synced.
                process.OfflineSyncConfig = new OfflineSyncConfig
                {
                    IsOfflineServer = true, UserId = userId,
                    SrcServerIP = "127.0.0.1", SrcServerTcpPort = 17130, SrcServerHttpPort = 17131,
                    DestServerIP = "127.0.0.1", DestServerTcpPort = 18090, DestServerHttpPort = 18091,
                    EntityTables = { "Contact" }
                };
                List<string> messages = Run(process, false);
                Assert.Contains("InfoFlo Offline Sync is finished.", messages);
                // No message may mention "error", even one that didn't stop the run.
                Assert.DoesNotContain(messages, m => m.Contains("error"));

                // Lists a server's contact ids for the user from an early cut-off, sorted so that
                // two sets compare regardless of order.
                Func<IOfflineSyncService, IEnumerable<Guid>> contacts = server => server.GetHeaderList(userId, "Contact", new DateTime(2000, 1, 1)).Select(h => h.Id).OrderBy(id => id);
                // Both contacts end up on the first server, and the second server holds exactly
                // the same set.
                Assert.Equal(ids.OrderBy(id => id), contacts(first));
                Assert.Equal(contacts(first), contacts(second));
                // A second run straight after finds nothing left to send.
                Assert.Contains("All items have been synchronized.", Run(process, false));
                // the report holds the run's lines from the first on
                FileInfo report = new DirectoryInfo(Path.Combine(ServerProgram.Folder, "Logs", "OfflineSync")).GetFiles().OrderBy(f => f.LastWriteTime).Last();
                // Files are ordered by last write time, so the last one is the report the second
                // run wrote.
                Assert.Contains("Synchronizing", File.ReadLines(report.FullName).First());
            }
        }
    }
}
