/*
 * Contract for storing, fetching and removing scan records keyed by scan file name.
 */
namespace PELDEBEX.Client.Workstation.ScanStation
{
    public interface IScanDao
    {
        void saveOrUpdate(LocalScanItem localScanItem);
        LocalScanItem load(string scanFilename);
        void delete(string scanFilename);
    }
}
