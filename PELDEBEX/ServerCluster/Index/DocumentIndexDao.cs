/*
 * Builds search-index records for documents that the database lists as needing index work. LoadAll
 * reads prepared DocumentIndex rows and, for each one, builds its Content text and looks up its
 * permission. Documents with a permission get a record whose Author is the system contact of the
 * first version's check-in user and whose LastCheckIn comes from the current row. Documents
 * without a permission go to UpdateIndexFields. Comment text is read from an MHT file under the
 * primary path of a depot found through the depot service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Depot;
using PELDEBEX.ServerCluster.Document;
using PELDEBEX.ServerCluster.Search;
using log4net;
using PELDEBEX.Library.Chilkat;

namespace PELDEBEX.ServerCluster.Index
{
    /// <summary>
    /// Document implementation of IndexDao; it needs the depot service only to find where comment
    /// files are stored.
    /// </summary>
    public class DocumentIndexDao : IndexDao
    {
        private readonly IDepotService m_depotService;
        private readonly IPermissionDao m_permissionDao;

        public DocumentIndexDao(IDepotService depotService, IPermissionDao permissionDao)
        {
            m_depotService = depotService;
            m_permissionDao = permissionDao;
        }

        #region IndexDao members

        protected override ResultType Type { get { return ResultType.Document; } }

        /// <summary>
        /// Each document is handled in its own try, so one failure leaves only that document out;
        /// Sleep runs after every document.
        /// </summary>
        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                var list = new List<IndexInfo>();
                IEnumerable<DocumentIndex> documentIndexs = DocumentOps.GetDocumentsForIndex(source, indexUpdate);
                foreach (DocumentIndex documentIndex in documentIndexs)
                {
                    try
                    {
                        var indexInfo = new IndexInfo();
                        // Built before the permission check, so the comment file is read even for
                        // documents that end up not indexed.
                        string content = GetContent(documentIndex);
                        string permission = m_permissionDao.GetPermission(ItemType.Document, documentIndex.Id);
                        if (!string.IsNullOrEmpty(permission))
                        {
                            string relations = IndexUtils.GetRelations(ItemType.Document, documentIndex.Id);
                            
                            // Null when no system contact exists for the check-in user, and the
                            // LastCheckIn field is then null.
                            var author = PELDEBEX.ServerCluster.Entity.ContactOps.ReadSystemContactByUserId(source, documentIndex.CheckInUserId);
                            var lastCheckIn = author == null ? null : author.ToString();

                            //最早版本的creater认为是author
                            Guid firstVersionId = DocumentOps.GetFirstVersionId(source, documentIndex.Id);
                            // Reads the first version entity so that its check-in user, not the
                            // current row's, decides the Author field.
                            var firstVersion = EntityDao<PELDEBEX.ServerCluster.Document.Version>.Read(source, firstVersionId);

                            var author1 = PELDEBEX.ServerCluster.Entity.ContactOps.ReadSystemContactByUserId(source, firstVersion.CheckInUserId);
                            var creater = author1 == null ? null : author1.ToString();

                            // Path.GetExtension keeps the leading dot, so "report.pdf" gives
                            // ".pdf"; a name without an extension gives an empty string.
                            string extension = Path.GetExtension(documentIndex.Name);
                            // Reads the comment file a second time, since GetContent above read it
                            // already.
                            string comments = GetComments(documentIndex);

                            indexInfo.Fields.Add(new IndexField("Id", documentIndex.Id, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Name", documentIndex.Name, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Extension", extension, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("VersionLabel", documentIndex.VersionLabel, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Size", documentIndex.Size, IndexFieldType.Long, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("DateAdded", documentIndex.CreatedOn, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("DateModified", documentIndex.ModifiedOn, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField(FieldNames.DocumentFields.Author, creater, IndexFieldType.String, IndexType.Analyzed, true));
                            // LastCheckIn is not analyzed, so it matches only as the whole contact
                            // string.
                            indexInfo.Fields.Add(new IndexField(FieldNames.DocumentFields.LastCheckIn, lastCheckIn, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Comment", comments, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String, IndexType.Analyzed, true));

                            list.Add(indexInfo);

                        }
                        else
                        {
                            // Documents without a permission are marked in the database instead of
                            // being indexed.
                            UpdateIndexFields(documentIndex.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_logger.Debug("Read document from database error!", ex);
                    }
                    Sleep();
                }
                return list;
            }
        }

        /// <summary>
        /// Returns the ids of every document that needs indexing, with one access opened and
        /// disposed for the query.
        /// </summary>
        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                return DocumentOps.GetAllRequireIndexDocumentIdsQuery(source);
            }
        }

        /// <summary>
        /// Returns the text body of the document's MHT comment file, or null when there is no
        /// comment depot or no file at the built path.
        /// </summary>
        private string GetComments(DocumentIndex documentIndex)
        {
            Guid commentDepotId = documentIndex.CommentDepotId;
            if (commentDepotId != Guid.Empty)
            {
                string depotPath = GetDepotPath(commentDepotId);
                // Leading backslashes are stripped because Path.Combine returns a rooted second
                // path unchanged; depot path "D:\depot" and "\c\1.mht" give "D:\depot\c\1.mht". If
                // the depot was not found the path is left relative.
                string path = Path.Combine(depotPath, documentIndex.CommentPath.TrimStart('\\'));

                if (File.Exists(path)) return MhtLib.GetTextBody(path);

            }
            return null;
        }

        /// <summary>
        /// Content is the document name on one line, followed by the comment text when it is
        /// non-empty.
        /// </summary>
        private string GetContent(DocumentIndex documentIndex)
        {
            var content = new StringBuilder();
            content.AppendLine(documentIndex.Name);
            string comments = GetComments(documentIndex);
            if (!string.IsNullOrEmpty(comments))
                content.AppendLine(comments);
            return content.ToString();
        }

        /// <summary>
        /// Marks the document in the database through DocumentOps with its own access.
        /// </summary>
        public override void UpdateIndexFields(Guid entityId)
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                DocumentOps.UpdateIndexField(source, entityId);
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Goes through the full depot list on every call and returns the first depot whose id
        /// matches.
        /// </summary>
        private string GetDepotPath(Guid depotId)
        {
            IList<PELDEBEX.ServerCluster.Depot.Depot> depots = m_depotService.listDepots();
            foreach (var depot in depots)
            {
                if(depot.Id==depotId)
                {
                    return depot.PrimaryPath;
                }
            }
            // A missing depot is only logged; the empty string makes GetComments look up the file
            // relative to the current directory.
            m_logger.DebugFormat("Can't find depot use depotId = {0}", depotId);
            return string.Empty;
        }

        #endregion

        

        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
