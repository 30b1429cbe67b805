/*
 * Describes the scanned-file columns that the search index reads and the three indexing steps for
 * the Scan table, built the same way as the recording ones.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Scan
{
    /// <summary>The columns of a scanned file that the search index reads.</summary>
    [Serializable]
    [Item("ScanIndex")]
    public class ScanIndex : ItemIndexRow
    {
        [Field("CVscanFileType")] public string ScanFileType { get; set; }
        [Field("CVfileName")] public string FileName { get; set; }
        [Field("CVfileSize")] public long FileSize { get; set; }
        [Field("CVtransferTime")] public DateTime TransferTime { get; set; }
    }

    public static class ScanOps
    {
        public static IList<ScanIndex> GetScansForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // Adds ItemIndexQueries.FileColumns to every Scan column and takes the FROM clause
            // from ItemIndexQueries.From, with a null second argument.
            return ItemIndexQueries.ForIndex<ScanIndex>(access, "SELECT T.*, " + ItemIndexQueries.FileColumns + " " + ItemIndexQueries.From("Scan", null), indexUpdate);
        }

        /// <summary>
        /// ItemType.Scan.ToString() passes the member name "Scan" as the item type text.
        /// </summary>
        public static IList<Guid> GetAllRequireIndexScanIdsQuery(Access access) { return ItemIndexQueries.RequireIndexIds(access, "Scan", ItemType.Scan.ToString()); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Scan", id); }
    }
}
