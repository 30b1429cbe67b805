/*
 * Fetches a recording by id through the server's recording database, forwarding its transfer
 * progress. It then moves the fetched file into the client temp folder under a new name and
 * returns that path. Cancelling stops the database's transfer.
 */
using System;
using log4net;
using System.IO;
using System.Windows.Forms;
using PELDEBEX.Library.FormLibrary;

namespace PELDEBEX.Client.Phone {
	public class Worker : AsyncWorker<Guid, string> {
		static private readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private Access.Proxy.IRecordingDB m_openDB;
		static private Access.Proxy.IClientImpl m_server = Access.Proxy.ServerProvider.Server;

		protected override string _Run(Guid param) {
			string dataPath;
			string tempPath ;
			string retFilename;

			m_openDB = m_server.RecordingDB;
			// Progress is forwarded only during ReadPath; the finally detaches the handler even
			// when the read throws.
			m_openDB.OnProgress += new ServerCluster.Common.ProgressEventDlg(m_openDB_OnProgress);
			try {
				dataPath = m_openDB.ReadPath(param);
			} finally {
				m_openDB.OnProgress -= new ServerCluster.Common.ProgressEventDlg(m_openDB_OnProgress);
			}
			// The name is the current UTC ticks plus the source file's extension, e.g.
			// 638000000000000000.wav.
			tempPath = String.Format("{0}{1}{2}{3}", 
				PELDEBEX.Library.ClientLibrary.Disk.GetTempFolder(Global.Global.TempPath),
				Path.DirectorySeparatorChar, 
				DateTime.UtcNow.Ticks.ToString(),
				Path.GetExtension(dataPath));
			File.Move(dataPath, tempPath);
			retFilename = tempPath;
			return retFilename;
		}

		private void m_openDB_OnProgress(object sender, ServerCluster.Common.FileTransferEventArgs args) {
			OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
		}

		protected override void _Cancel() {
			// This is null until _Run starts, so an early cancel does nothing.
			if (m_openDB != null) {
				m_openDB.CancelFileUpload();
			}
		}
	}
}
