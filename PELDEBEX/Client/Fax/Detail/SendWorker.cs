/*
 * Sends a fax request through the server's fax database and reports upload progress as bytes sent
 * out of the combined size of all attachment files. _Run adds up the attachment sizes, subscribes
 * to the progress event, calls SendFax, and always unsubscribes afterwards. _Cancel stops the file
 * upload.
 */
using System.Collections.Generic;
using log4net;
using System.Reflection;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.Common;
using System.IO;

namespace PELDEBEX.Client.Fax.Detail
{
    // for sending fax
    internal class SendWorker : AsyncWorker<FaxSendRequest, IList<ServerCluster.Fax.Fax>>
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static IClientImpl m_server = ServerProvider.Server;

        private long m_sendCurrent;
        private long m_sendTotal;

        private IFaxDB m_faxDB;

        protected override IList<ServerCluster.Fax.Fax> _Run(FaxSendRequest param)
        {
            m_faxDB = m_server.FaxDB;
            m_faxDB.OnProgress += new ProgressEventDlg(send_OnProgress);
            m_sendCurrent = 0;
            m_sendTotal = 0;
            // The total comes from the local file sizes, so files of 100 and 200 bytes give 300.
            for (int i = 0; i < param.AttachBinaryPaths.Length; i++)
                m_sendTotal += new FileInfo(param.AttachBinaryPaths[i]).Length;
            IList<ServerCluster.Fax.Fax> result = new List<ServerCluster.Fax.Fax>();

            try
            {
                result = m_faxDB.SendFax(param);
            }
            finally
            {
                // This runs in finally so the handler is removed even if SendFax throws.
                m_faxDB.OnProgress -= new ProgressEventDlg(send_OnProgress);
            }

            return result;
        }

        private void send_OnProgress(object sender, FileTransferEventArgs args)
        {
            // Completed bytes build up one finished file at a time. If the first 100-byte file is
            // done and 50 bytes of the second are sent, progress is 150 of 300.
            if (args.IsCompleted)
                m_sendCurrent += args.BytesTotal;
            base.OnWorkerProgress(args.IsCompleted ? m_sendCurrent : m_sendCurrent + args.BytesTransferred, m_sendTotal, args.Message);
        }

        protected override void _Cancel()
        {
            // m_faxDB is null until _Run has started.
            if (m_faxDB != null)
                m_faxDB.CancelFileUpload();
        }
    }
}
