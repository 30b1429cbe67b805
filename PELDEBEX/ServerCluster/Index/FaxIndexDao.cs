/*
 * Builds search index entries for faxes in the same shape as the email indexer. LoadAll opens one
 * database access for the batch and fetches the faxes that need indexing. For each fax with a
 * non-empty permission string it adds metadata fields, comment text read from a depot file,
 * relations, permission, and a Content text of subject plus comments. Faxes without a permission
 * go to UpdateIndexFields. A failure on one fax is logged at Debug level and the loop continues,
 * with Sleep called after each fax.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;
using PELDEBEX.Library.Chilkat;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Depot;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.Search;

namespace PELDEBEX.ServerCluster.Index
{
    public class FaxIndexDao : IndexDao
    {
        /// <summary>
        /// Used only by GetDepotPath to map a comment's depot id to a folder.
        /// </summary>
        private readonly IDepotService m_depotService;
        private readonly IPermissionDao m_permissionDao;

        #region Constructors

        public FaxIndexDao(IDepotService depotService, IPermissionDao permissionDao)
        {
            m_depotService = depotService;
            m_permissionDao = permissionDao;
        }

        #endregion Constructors

        protected override ResultType Type
        {
            get { return ResultType.Fax; }
        }

        #region IIndexDao Members

        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (var access = Access.NewAccess("IndexDao"))
            {
                return FaxOps.GetAllRequireIndexFaxIdsQuery(access);
            }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            // One access covers the whole loop and is disposed once the batch list is returned.
            using (var access = Access.NewAccess("IndexDao"))
            {
                var lFaxSearchItems = new List<IndexInfo>();

                foreach (var faxIndexItem in FaxOps.GetFaxesForIndex(access, indexUpdate))
                {
                    try
                    {
                        var faxIndexInfo = new IndexInfo();
                        var permission = m_permissionDao.GetPermission(ItemType.Fax, faxIndexItem.Id);
                        // A null or empty permission skips indexing and routes the fax to
                        // UpdateIndexFields.
                        if (!string.IsNullOrEmpty(permission))
                        {
                            var relations = IndexUtils.GetRelations(ItemType.Fax, faxIndexItem.Id);
                            var comments = GetComments(faxIndexItem);
                            // GetContent reads the comment file again, so comments are loaded
                            // twice per indexed fax.
                            var content = GetContent(faxIndexItem);

                            faxIndexInfo.Fields.Add(new IndexField("Id", faxIndexItem.Id, IndexFieldType.String,
                                                                   IndexType.NotAnalyzed, true));
                            faxIndexInfo.Fields.Add(new IndexField("Direction", faxIndexItem.Direction,
                                                                   IndexFieldType.String, IndexType.Analyzed, true));
                            faxIndexInfo.Fields.Add(new IndexField("Subject", faxIndexItem.Subject,
                                                                   IndexFieldType.String, IndexType.Analyzed, true));
                            faxIndexInfo.Fields.Add(new IndexField("From", faxIndexItem.From, IndexFieldType.String,
                                                                   IndexType.Analyzed, true));
                            faxIndexInfo.Fields.Add(new IndexField("To", faxIndexItem.To, IndexFieldType.String,
                                                                   IndexType.Analyzed, true));
                            // The page count is declared as an Int field and is not analyzed.
                            faxIndexInfo.Fields.Add(new IndexField("Pages", faxIndexItem.Pages,
                                                                   IndexFieldType.Int, IndexType.NotAnalyzed, true));
                            faxIndexInfo.Fields.Add(new IndexField("Date", faxIndexItem.FaxDate,
                                                                   IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            // The comment text is declared with the String field type, like
                            // the other text fields.
                            faxIndexInfo.Fields.Add(new IndexField("Comment", comments, IndexFieldType.String,
                                                                   IndexType.Analyzed, true));
                            // Relations and Permission are indexed but not stored with the entry.
                            faxIndexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String,
                                                                   IndexType.Analyzed,
                                                                   false));
                            faxIndexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String,
                                                                   IndexType.Analyzed, false));
                            faxIndexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String,
                                                                   IndexType.Analyzed, true));
                            lFaxSearchItems.Add(faxIndexInfo);
                        }
                        else
                        {
                            UpdateIndexFields(faxIndexItem.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged at Debug level; the fax gets no entry, and Sleep still runs
                        // before the next one.
                        m_logger.Debug("Read fax from database error!", ex);
                    }
                    Sleep();
                }
                return lFaxSearchItems;
            }
        }

        public override void UpdateIndexFields(Guid entityId)
        {
            using (var access = Access.NewAccess("IndexDao"))
            {
                FaxOps.UpdateIndexField(access, entityId);
            }
        }

        #endregion IIndexDao Members

        #region Helper Members

        /// <summary>
        /// Returns the text body of the fax's comment file, or null when no comment depot is set or
        /// the file does not exist. Leading backslashes are trimmed so that Path.Combine keeps the
        /// depot folder in front.
        /// </summary>
        private string GetComments(FaxIndexItem faxIndexItem)
        {
            var commentDepotId = faxIndexItem.CommentDepotId;
            if (commentDepotId != System.Guid.Empty)
            {
                var depotPath = GetDepotPath(commentDepotId);
                var commentFilePath = Path.Combine(depotPath,
                                                   faxIndexItem.CommentPath.TrimStart(new[] { '\\' }));
                if (File.Exists(commentFilePath))
                    return MhtLib.GetTextBody(commentFilePath);
            }
            return null;
        }

        /// <summary>
        /// Subject on its own line followed by the comments when present; a null subject still adds
        /// a line break.
        /// </summary>
        private string GetContent(FaxIndexItem faxIndexItem)
        {
            var content = new StringBuilder();
            content.AppendLine(faxIndexItem.Subject);
            var comments = GetComments(faxIndexItem);
            if (!string.IsNullOrEmpty(comments)) content.Append(comments);
            return content.ToString();
        }

        #region IDepot

        /// <summary>
        /// Same lookup as in the email indexer: the first depot with a matching id wins, and
        /// unknown ids are logged and give an empty string.
        /// </summary>
        private string GetDepotPath(Guid depotId)
        {
            var depots = m_depotService.listDepots();
            foreach (var depot in depots)
            {
                if (depot.Id == depotId)
                {
                    return depot.PrimaryPath;
                }
            }
            m_logger.DebugFormat("Can't find depot use depotId = {0}", depotId);
            return string.Empty;
        }

        #endregion IDepot

        #endregion Helper Members

        #region Fields

        private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Fields
    }
}
