/*
 * Fetches header lists too large for a direct query by downloading a result file from a remote
 * file-transfer server and deserializing it into ObjectSyncHeader items. The constructor binds to
 * the server at baseUrl plus /largequery.rem. GetCustomList then downloads and deserializes one
 * named file per call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using PELDEBEX.ServerCluster.BinaryFile.Delegate;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Library.ChannelLibrary;

namespace PELDEBEX.ServerCluster.Sync.Offline
{
    public interface IQueryResultTransfer
    {
        IList<ObjectSyncHeader> GetCustomList(string resultFile);
    }

    public class QueryResultTransfer : IQueryResultTransfer
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly FileTransferClient m_fileTransferClient;

        public QueryResultTransfer(string baseUrl)
        {
            try
            {
                var url = string.Format(@"{0}/largequery.rem", baseUrl);
                // Activator.GetObject returns a .NET Remoting proxy for the well-known object at
                // url.
                IFileTransferServer FileTransferServer = (IFileTransferServer)Activator.GetObject(typeof(IFileTransferServer), url);
                m_fileTransferClient = new FileTransferClient(FileTransferServer, "Temp");
            }
            catch (Exception ex)
            {
                // Any setup error is logged and rethrown as ApplicationException carrying the full
                // url and the original message.
                var message = string.Format("Failed to construct QueryResultTransfer. url[{0}] err[{1}]", baseUrl + @"/largequery.rem", ex.Message);
                m_logger.Error(message, ex);
                throw new ApplicationException(message);
            }
        }

        public IList<ObjectSyncHeader> GetCustomList(string resultFile)
        {
            var request = new LargeQueryParam();
            request.ResultFile = resultFile;

            // resultFile is the name OfflineSyncEngine takes from a LargeQueryException message.
            // DownloadFile returns the local file, which is then deserialized.
            string file = m_fileTransferClient.DownloadFile(request.ResultFile, true);

            return LargeQuery.CustomDeserialize<ObjectSyncHeader>(file);
        }
    }
}
