using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using Xunit;

namespace PELDEBEX.Tests.ServerCluster
{
    public class FaxJobListTests
    {
        [Fact]
        public void AddFindListAndRemoveFaxJobs()
        {
            FaxJobList list = FaxJobList.instanceOf();
            Fax fax = new Fax();
            FaxJob job = list.addFaxJob("job-a", ItemDirection.Outgoing, FaxRequestType.Send, fax);
            list.addFaxJob("job-b", ItemDirection.Incoming, null);

            Assert.Same(job, list.findFaxJob("job-a"));
            Assert.Same(fax, job.Fax);
            Assert.Contains("job-b", list.findAllFaxJobIds());

            // adding the same id again keeps the job, takes the new request type and keeps the fax when none is given
            FaxJob again = list.addFaxJob("job-a", ItemDirection.Outgoing, FaxRequestType.Restart, null);
            Assert.Same(job, again);
            Assert.Equal(FaxRequestType.Restart, again.FaxRequestType);
            Assert.Same(fax, again.Fax);

            list.removeFaxJob("job-a");
            Assert.Null(list.findFaxJob("job-a"));
            Assert.True(job.IsDisposed);
            Assert.DoesNotContain(list.findAllFaxJobs(), j => j.FaxJobId == "job-a");
            list.removeFaxJob("job-b");
        }
    }
}
