/*
 * Describes the recording columns that the search index reads and the three indexing steps for the
 * Recording table, all routed through ItemIndexQueries.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Recording
{
    /// <summary>
    /// Recording stores the member name of this enum in its CVtype column, and RecordingIndex reads
    /// that column back as plain text.
    /// </summary>
    public enum RecordingType { Recording, Voicemail, Voice }

    /// <summary>The columns of a recording that the search index reads.</summary>
    [Serializable]
    [Item("RecordingIndex")]
    public class RecordingIndex : ItemIndexRow
    {
        [Field("CVtype")] public string Type { get; set; }
        [Field("CVname")] public string Name { get; set; }
        [Field("CVstartTime")] public DateTime StartTime { get; set; }
        [Field("CVendTime")] public DateTime EndTime { get; set; }
        [Field("CVduration")] public int Duration { get; set; }
    }

    public static partial class RecordingOps
    {
        public static IList<RecordingIndex> GetRecordingsForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // Unlike the opportunity and task queries, this one adds ItemIndexQueries.FileColumns
            // to every Recording column and takes its FROM clause from ItemIndexQueries.From, with
            // a null second argument.
            return ItemIndexQueries.ForIndex<RecordingIndex>(access, "SELECT T.*, " + ItemIndexQueries.FileColumns + " " + ItemIndexQueries.From("Recording", null), indexUpdate);
        }

        public static IList<Guid> GetAllRequireIndexRecordingIdsQuery(Access access) { return ItemIndexQueries.RequireIndexIds(access, "Recording", ItemType.Recording.ToString()); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Recording", id); }
    }
}
