using System;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.ServerCluster.Fax
{
    /// <summary>What a fax job was asked to do.</summary>
    public enum FaxRequestType
    {
        Send,
        Receive,
        Restart
    }

    /// <summary>A fax job in progress on the fax server, keyed by the fax line's job id.</summary>
    public partial class FaxJob : IDisposable
    {
        public FaxJob(string faxJobId, ItemDirection direction, Fax fax)
        {
            FaxJobId = faxJobId;
            Direction = direction;
            Fax = fax;
        }

        public FaxJob(string faxJobId, ItemDirection direction, FaxRequestType faxRequestType, Fax fax)
            : this(faxJobId, direction, fax)
        {
            FaxRequestType = faxRequestType;
        }

        public string FaxJobId { get; private set; }

        public ItemDirection Direction { get; private set; }

        public FaxRequestType FaxRequestType { get; set; }

        public Fax Fax { get; set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
