namespace PELDEBEX.ServerCluster.AudioVisual {
	using System;
	using System.IO;
	using System.Reflection;
	
	using log4net;
	
	using Spring.Context;
	using Spring.Context.Support;
	
	// AVManager is a singleton class used to start and stop the server and the GPII client.
	public class AVManager {
		private static readonly ILog Log;
		
		private Server server;
		
		private GPIIClient gpiiClient;
		
		private static AVManager instance;
		
		private static object syncRoot;
		
		// Private constructor; the single instance is obtained through Instance.
		private AVManager() { }
		
		// The static constructor sets up the logger and the lock object.
		static AVManager() {
			Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
			syncRoot = new object();
		}
		
		// Instance fetches the single instance of the class, calling the constructor if necessary.
		public static AVManager Instance {
			get {
				// lockTaken lets the finally block release the monitor only if it was actually
				// acquired.
				bool lockTaken = false;
				object obj = default(object);
				try {
					System.Threading.Monitor.Enter(obj = syncRoot, ref lockTaken);
					if (instance == null) {
						instance = new AVManager();
					}
					return instance;
				} finally {
					if (lockTaken) System.Threading.Monitor.Exit(obj);
				}
			}
		}
		
		// Creates the working directory, fetches the server and the GPII client from the IoC framework, configures them and starts them.
		public void Start() {
			try {
				// The working folder is built beside the executing assembly and shared by server
				// and client.
				string text = String.Format(StringHelper.DecodeBase64("ewAwAH0AewAxAH0AewAyAH0A"), Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Path.DirectorySeparatorChar, StringHelper.DecodeBase64("QQBWAFMAZQByAHYAZQByAA=="));
				if (!Directory.Exists(text)) Directory.CreateDirectory(text);
				
				IApplicationContext applicationContext = ContextRegistry.GetContext();

				this.server = (Server)applicationContext.GetObject(StringHelper.DecodeBase64("UwBlAHIAdgBlAHIA"));
				// The server must start first, because its RequestDispatcher is handed to the
				// client below.
				this.server.Start(text);
				
				this.gpiiClient = (GPIIClient)applicationContext.GetObject(StringHelper.DecodeBase64("RwBQAEkASQBDAGwAaQBlAG4AdAA="));
				this.gpiiClient.Host = Configuration.Instance.PBXServerIp;
				this.gpiiClient.Port = Configuration.Instance.PBXServerPort.ToString();
				this.gpiiClient.Prefix = Configuration.Instance.APIPathPrefix;
				// Client records are routed to the running server's dispatcher.
				this.gpiiClient.RecordsHandler = this.server.RequestDispatcher;
				this.gpiiClient.SetupWorkspace(text);
				this.gpiiClient.Start();
			} catch (Exception ex) {
				Log.Error(StringHelper.DecodeBase64("RQByAHIAbwByACAAbwBuACAAQQB1AGQAaQBvAFYAaQBzAHUAYQBsACAAUwBlAHIAdgBlAHIA"), ex);
				// The exception is logged and then rethrown, so the caller still sees the start
				// failure.
				throw;
			}
		}
		
		// Stops the server and the GPII client.
		public void Stop() {
			// Server is stopped before the client, in the same order they were started.
			this.server.Stop();
			this.gpiiClient.Stop();
		}
	}
}
