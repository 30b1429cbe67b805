/*
 * NoteIndex adds a note's subject, dates and owner to the shared index row. NoteOps fetches note
 * rows with their binary file's columns, lists the ids of notes awaiting indexing and marks a note
 * indexed, always on the caller's Access.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Note
{
    /// <summary>The columns of a note that the search index reads; its body is an MHT file.</summary>
    [Serializable]
    [Item("NoteIndex")]
    public class NoteIndex : ItemIndexRow
    {
        [Field("CVsubject")] public string Subject { get; set; }
        [Field("CVcreatedOn")] public DateTime CreatedOn { get; set; }
        [Field("CVmodifiedOn")] public DateTime ModifiedOn { get; set; }
        [Field("CVownerId")] public Guid OwnerId { get; set; }
        /// <summary>
        /// Passes BinaryFileDepotId from the index row through under the name that the note's index
        /// uses.
        /// </summary>
        public Guid BinaryDepotId { get { return BinaryFileDepotId; } }
    }

    public static class NoteOps
    {
        public static IList<NoteIndex> GetNotesForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            return ItemIndexQueries.ForIndex<NoteIndex>(access, "SELECT T.*, " + ItemIndexQueries.FileColumns + " " + ItemIndexQueries.From("Note", "CVbinaryFileId"), indexUpdate);
        }

        public static IList<Guid> GetAllRequireIndexNoteIdsQuery(Access access) { return ItemIndexQueries.RequireIndexIds(access, "Note", ItemType.Note.ToString()); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Note", id); }
    }
}
