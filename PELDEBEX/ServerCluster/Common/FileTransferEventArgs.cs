using System;

namespace PELDEBEX.ServerCluster.Common
{
    /// <summary>Progress of a file moving between the client and the server cluster.</summary>
    public delegate void ProgressEventDlg(object sender, FileTransferEventArgs args);

    public class FileTransferEventArgs : EventArgs
    {
        public FileTransferEventArgs(long bytesTransferred, long bytesTotal, string message)
        {
            BytesTransferred = bytesTransferred;
            BytesTotal = bytesTotal;
            Message = message;
        }

        public long BytesTransferred { get; private set; }

        public long BytesTotal { get; private set; }

        public string Message { get; private set; }

        /// <summary>Whether the file has finished moving.</summary>
        public bool IsCompleted { get; set; }
    }
}
