using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using log4net;

namespace PELDEBEX.ServerCluster.AudioVisual
{
    /// <summary>
    /// The client of the phone system's (PBX) GPII interface: its workers fetch the recordings and
    /// voicemails into the workspace and import them. Created and wired by the IoC config
    /// (StorageManager, PollInterval); AVManager sets the PBX address.
    /// </summary>
    public class GPIIClient
    {
        private readonly List<GPIIClientWorker> m_workers = new List<GPIIClientWorker>();

        public GPIIClient()
        {
            Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            PollInterval = 60000;
        }

        public ILog Logger { get; private set; }
        public string Host { get; set; }
        public string Port { get; set; }
        public string Prefix { get; set; }
        public RequestDispatcher RecordsHandler { get; set; }
        public StorageManager StorageManager { get; set; }

        /// <summary>Milliseconds between two passes of a worker.</summary>
        public int PollInterval { get; set; }

        public string RecDirPath { get; private set; }
        public string VmDirPath { get; private set; }

        public void SetupWorkspace(string folder)
        {
            RecDirPath = Directory.CreateDirectory(Path.Combine(folder, "Recordings")).FullName;
            VmDirPath = Directory.CreateDirectory(Path.Combine(folder, "Voicemails")).FullName;
        }

        public void Start()
        {
            GPIIRequest.BaseUrl = string.Format("http://{0}:{1}/{2}", Host, Port, Prefix);
            m_workers.Add(new RecordingWorker(this));
            m_workers.Add(new VoicemailWorker(this));
            m_workers.ForEach(w => w.Start());
        }

        public void Stop()
        {
            m_workers.ForEach(w => w.Stop());
            m_workers.Clear();
        }
    }

    /// <summary>A thread that resumes after the last handled id and runs one pass every PollInterval until stopped.</summary>
    internal abstract class GPIIClientWorker
    {
        protected readonly GPIIClient m_client;
        protected readonly Thread m_workerThread;
        protected int m_limit;
        protected string m_lastId;
        protected GPIIRequest m_request;
        private readonly ManualResetEvent m_stop = new ManualResetEvent(false);

        protected GPIIClientWorker(GPIIClient client)
        {
            m_client = client;
            m_workerThread = new Thread(Run) { IsBackground = true };
        }

        protected abstract void _Process();
        protected abstract string GetLastId();

        public void Start() { m_workerThread.Start(); }

        public void Stop()
        {
            m_stop.Set();
            m_workerThread.Join();
        }

        private void Run()
        {
            do
            {
                try
                {
                    if (m_lastId == null)
                        m_lastId = GetLastId();
                    _Process();
                }
                catch (Exception ex)
                {
                    m_client.Logger.Error(m_workerThread.Name + " pass failed", ex);
                }
            } while (!m_stop.WaitOne(m_client.PollInterval));
        }
    }
}
