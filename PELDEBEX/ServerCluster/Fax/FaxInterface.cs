using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Fax
{
    public interface IFaxCoverPage
    {
        string getFaxServerCoverPageDirectory();
    }

    /// <summary>
    /// Interface with no implementation here; PreviewFax gives one string per request, while
    /// SendFax returns a list of Fax entries.
    /// </summary>
    public interface IFaxServer
    {
        string PreviewFax(FaxSendRequest outgoingFax);

        IList<Fax> SendFax(FaxSendRequest outgoingFax);

        /// <summary>
        /// Identifies the job only by a string id, not by a Fax object.
        /// </summary>
        void RestartFax(string jobId);

        IList<FaxCoverPage> GetCoverPageList();
    }
}
