using System;
using System.Configuration;
using System.Reflection;
using log4net;

namespace PELDEBEX.ServerCluster.AudioVisual
{
    /// <summary>The audio/visual server: owns the dispatcher that the GPII client hands its records to.</summary>
    public class Server
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public RequestDispatcher RequestDispatcher { get; private set; }

        public void Start(string workFolder)
        {
            RequestDispatcher = new RequestDispatcher(workFolder);
            Log.InfoFormat("Audio/visual server started in {0}", workFolder);
        }

        public void Stop()
        {
            RequestDispatcher = null;
            Log.Info("Audio/visual server stopped");
        }
    }

    /// <summary>Receives the records of the GPII client (only handed on by the callers).</summary>
    public class RequestDispatcher
    {
        public RequestDispatcher(string workFolder) { WorkFolder = workFolder; }

        public string WorkFolder { get; private set; }
    }

    /// <summary>The PBX's address, from appSettings PBXServerIp, PBXServerPort and APIPathPrefix.</summary>
    public class Configuration
    {
        public static readonly Configuration Instance = new Configuration();

        public string PBXServerIp { get { return ConfigurationManager.AppSettings["PBXServerIp"]; } }
        public int PBXServerPort { get { return int.Parse(ConfigurationManager.AppSettings["PBXServerPort"]); } }
        public string APIPathPrefix { get { return ConfigurationManager.AppSettings["APIPathPrefix"]; } }
    }
}
