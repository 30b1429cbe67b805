/*
 * Turns bulk-email sent records into search index entries. LoadAll pulls the records that need
 * indexing from the injected bulk-email ops object and asks the permission DAO for each record's
 * permission string. Only when that string is non-empty does it build an IndexInfo of metadata
 * fields plus derived Content and Relations text; other records are passed to UpdateIndexFields.
 * GetAllRequireIndexIds lists pending ids through the static BulkEmailSentOps with a short-lived
 * database access. Each record is handled in its own try block, so one failure is logged and the
 * loop moves on.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using log4net;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Search;

namespace PELDEBEX.ServerCluster.Index
{
    public class BulkEmailIndexDao : IndexDao
    {
        /// <summary>
        /// Source of the records to index and target of UpdateIndexFields; assigned once by the
        /// constructor.
        /// </summary>
        private readonly IBulkEmailSentOps m_bulkEmailSentOps;
        /// <summary>
        /// Supplies the permission string that decides whether a record gets an index entry at all.
        /// </summary>
        private readonly IPermissionDao m_permissionDao;

        #region Constructors

        public BulkEmailIndexDao(IBulkEmailSentOps bulkEmailSentOps, IPermissionDao permissionDao)
        {
            m_bulkEmailSentOps = bulkEmailSentOps;
            m_permissionDao = permissionDao;
        }

        #endregion Constructors

        /// <summary>
        /// Bulk emails are reported under the same result type as ordinary emails.
        /// </summary>
        protected override ResultType Type
        {
            get { return ResultType.Email; }
        }

        #region IIndexDao Members

        protected override IList<Guid> GetAllRequireIndexIds()
        {
            // The access is disposed when the using block exits, after the id list has been
            // obtained from the query.
            using (var access = Access.NewAccess("IndexDao"))
            {
                return BulkEmailSentOps.GetAllRequireBulkEmailSentIds(access);
            }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            var lEmailIndexInfos = new List<IndexInfo>();

            // Unlike the email and fax indexers, this loop opens no Access of its own; the ops
            // object fetches the records for the given update method.
            foreach (var bulkEmailSentIndex in m_bulkEmailSentOps.GetBulkEmailSentsForIndex(indexUpdate))
            {
                try
                {
                    var emailIndexInfo = new IndexInfo();
                    var permission = m_permissionDao.GetPermission(bulkEmailSentIndex);

                    // A null or empty permission means no entry is built; the record goes to
                    // UpdateIndexFields and is left out of the returned list.
                    if (!string.IsNullOrEmpty(permission))
                    {
                        var relations = GetRelations(bulkEmailSentIndex);

                        emailIndexInfo.Fields.Add(new IndexField("Id", bulkEmailSentIndex.Id,
                                                                 IndexFieldType.String, IndexType.NotAnalyzed, true));

                        emailIndexInfo.Fields.Add(new IndexField("BulkEmailLabel",
                                                                 bulkEmailSentIndex.BulkEmailLabel,
                                                                 IndexFieldType.String, IndexType.Analyzed, true));
                        // Lower-cased copy of the label, not analyzed and not stored, so sorting
                        // on the whole label ignores case. A null label stays null instead of
                        // throwing, and "Spring Offer" is kept as the single term "spring offer".
                        emailIndexInfo.Fields.Add(new IndexField("LabelSort",
                                                                 bulkEmailSentIndex.BulkEmailLabel == null ? null : bulkEmailSentIndex.BulkEmailLabel.ToLower(),
                                                                 IndexFieldType.String, IndexType.NotAnalyzed, false));
                        emailIndexInfo.Fields.Add(new IndexField("BulkEmailEntityType",
                                                                 bulkEmailSentIndex.BulkEmailEntityType,
                                                                 IndexFieldType.String, IndexType.Analyzed, true));
                        emailIndexInfo.Fields.Add(new IndexField("BulkEmailEntityId",
                                                                 bulkEmailSentIndex.BulkEmailEntityId,
                                                                 IndexFieldType.String, IndexType.NotAnalyzed, true));
                        emailIndexInfo.Fields.Add(new IndexField("EntityType",
                                                                 bulkEmailSentIndex.EntityType,
                                                                 IndexFieldType.String, IndexType.Analyzed, true));
                        emailIndexInfo.Fields.Add(new IndexField("EntityId",
                                                                 bulkEmailSentIndex.EntityId,
                                                                 IndexFieldType.String, IndexType.NotAnalyzed, true));
                        emailIndexInfo.Fields.Add(new IndexField("IsSendOut",
                                                                 bulkEmailSentIndex.IsSendOut,
                                                                 IndexFieldType.String, IndexType.NotAnalyzed, true));
                        emailIndexInfo.Fields.Add(new IndexField("IsRead",
                                                                 bulkEmailSentIndex.IsRead,
                                                                 IndexFieldType.String, IndexType.NotAnalyzed, true));
                        emailIndexInfo.Fields.Add(new IndexField("IsReply",
                                                                 bulkEmailSentIndex.IsReply,
                                                                 IndexFieldType.String, IndexType.NotAnalyzed, true));
                        emailIndexInfo.Fields.Add(new IndexField("Timestamp",
                                                                 bulkEmailSentIndex.Timestamp,
                                                                 IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                        emailIndexInfo.Fields.Add(new IndexField("EmailId",
                                                                 bulkEmailSentIndex.EmailId,
                                                                 IndexFieldType.String, IndexType.NotAnalyzed, true));

                        var content = GetContent(bulkEmailSentIndex);

                        emailIndexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String,
                                                                 IndexType.Analyzed, true));
                        // Relations and Permission are indexed but not stored, so queries can
                        // match on them without the values being kept with the entry.
                        emailIndexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String,
                                                                 IndexType.Analyzed,
                                                                 false));
                        emailIndexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String,
                                                                 IndexType.Analyzed, false));
                        lEmailIndexInfos.Add(emailIndexInfo);
                    }
                    else
                    {
                        UpdateIndexFields(bulkEmailSentIndex.Id);
                    }
                }
                catch (Exception ex)
                {
                    // Logged at Error level; the record gets no entry and processing continues
                    // with the next one.
                    m_logger.Error("Read bulk email from database error!", ex);
                }
                // Runs after every record, whether it was indexed, passed to UpdateIndexFields, or
                // failed.
                Sleep();
            }
            return lEmailIndexInfos;
        }

        /// <summary>
        /// Content is only the label followed by a line break; a null label yields just the line
        /// break.
        /// </summary>
        private string GetContent(BulkEmailSentIndex item)
        {
            var content = new StringBuilder();
            content.AppendLine(item.BulkEmailLabel);
            return content.ToString();
        }

        /// <summary>
        /// Builds two lines, each an entity type joined directly to its id with no separator, so
        /// type "Task" with id "7" gives "Task7". The first line uses the BulkEmailEntity pair, the
        /// second the EntityType/EntityId pair.
        /// </summary>
        private string GetRelations(BulkEmailSentIndex bulkEmailSentIndex)
        {
            var relations = new StringBuilder();

            relations.AppendLine(string.Format("{0}{1}", bulkEmailSentIndex.BulkEmailEntityType,
                                                bulkEmailSentIndex.BulkEmailEntityId));
            relations.AppendLine(string.Format("{0}{1}", bulkEmailSentIndex.EntityType, bulkEmailSentIndex.EntityId));
            return relations.ToString();
        }

        /// <summary>
        /// Delegates straight to the injected ops object; no database access is opened here.
        /// </summary>
        public override void UpdateIndexFields(Guid id)
        {
            m_bulkEmailSentOps.UpdateIndexField(id);
        }

        #endregion IIndexDao Members

        #region Fields

        /// <summary>
        /// One logger shared by all instances, named after the declaring class.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Fields
    }
}
