/*
 * Checks that ScanDao keeps scan records by file name in a file, that a new instance reads them
 * back, and that deleting every record removes the file.
 */
using System.IO;
using PELDEBEX.Client.Workstation.ScanStation;
using Xunit;

namespace PELDEBEX.Tests.Library
{
    public class ScanDaoTests
    {
        [Fact]
        public void SaveLoadAndDeleteScanRecords()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var dao = new ScanDao(file);
            dao.saveOrUpdate(new LocalScanItem("scan1.tif"));
            dao.saveOrUpdate(new LocalScanItem("scan2.tif"));

            // A new instance over the same file shows that the saved records persist, and loading
            // an unknown name returns null.
            var reloaded = new ScanDao(file);
            Assert.NotNull(reloaded.load("scan1.tif"));
            Assert.Null(reloaded.load("missing.tif"));

            reloaded.delete("scan1.tif");
            reloaded.delete("scan2.tif");
            // Once the last record is deleted, the file itself is gone and a new instance finds
            // nothing.
            Assert.False(File.Exists(file));
            Assert.Null(new ScanDao(file).load("scan2.tif"));
        }
    }
}
