/*
 * Reads documents for the search index and looks up their versions. GetDocumentsForIndex hands the
 * Document table to the shared ItemIndexQueries helpers, as the calendar code does for its own
 * table. The two one-line methods pass the Document table and item type to the same helpers.
 * GetFirstVersionId finds a document's earliest checked-in version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Document
{
    /// <summary>One checked-in version of a document (CVdocumentId).</summary>
    [Serializable]
    [Item("Version")]
    public class Version : ObjectBase<Version>
    {
        /// <summary>
        /// Links the version to its document; GetFirstVersionId filters on this column.
        /// </summary>
        [Field("CVdocumentId")] public Guid DocumentId { get; set; }
        [Field("CVcheckInUserId")] public Guid CheckInUserId { get; set; }
        [Field("CVcheckInTime")] public DateTime CheckInTime { get; set; }
    }

    /// <summary>The columns of a document (its current version) that the search index reads.</summary>
    [Serializable]
    [Item("DocumentIndex")]
    public class DocumentIndex : ItemIndexRow
    {
        [Field("CVname")] public string Name { get; set; }
        [Field("CVversionLabel")] public string VersionLabel { get; set; }
        [Field("CVsize")] public long Size { get; set; }
        [Field("CVcreatedOn")] public DateTime CreatedOn { get; set; }
        [Field("CVmodifiedOn")] public DateTime ModifiedOn { get; set; }
        [Field("CVcheckInUserId")] public Guid CheckInUserId { get; set; }
    }

    public static class DocumentOps
    {
        public static IList<DocumentIndex> GetDocumentsForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // Passes null where the calendar query names CVbinaryFileId, so From gets no file-id
            // column for documents.
            return ItemIndexQueries.ForIndex<DocumentIndex>(access, "SELECT T.*, " + ItemIndexQueries.FileColumns + " " + ItemIndexQueries.From("Document", null), indexUpdate);
        }

        /// <summary>The id of a document's first version.</summary>
        public static Guid GetFirstVersionId(Access access, Guid documentId)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@documentId", documentId);
            // Ascending CVcheckInTime puts the earliest check-in first. A document with no
            // versions yields Guid.Empty from FirstOrDefault.
            return EntityDao.LoadAll<Guid>(access, "SELECT CVid FROM [Version] WHERE CVdocumentId=@documentId ORDER BY CVcheckInTime", parameters).FirstOrDefault();
        }

        public static IList<Guid> GetAllRequireIndexDocumentIdsQuery(Access access) { return ItemIndexQueries.RequireIndexIds(access, "Document", ItemType.Document.ToString()); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Document", id); }
    }
}
