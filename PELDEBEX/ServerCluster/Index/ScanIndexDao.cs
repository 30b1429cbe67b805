/*
 * Builds search-index records for scans that the database lists as needing index work. LoadAll
 * reads prepared ScanIndex rows and checks each one's permission. Scans with a permission get
 * relations, a Content text made of the file name and comment text, and file fields. Scans without
 * one go to UpdateIndexFields. Comment text is read from an MHT file under a depot's primary path,
 * found through the depot service just as for documents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Depot;
using PELDEBEX.ServerCluster.Scan;
using PELDEBEX.ServerCluster.Search;
using log4net;
using PELDEBEX.Library.Chilkat;

namespace PELDEBEX.ServerCluster.Index
{
    /// <summary>
    /// Scan implementation of IndexDao; it needs the depot service only to find where comment files
    /// are stored.
    /// </summary>
    public class ScanIndexDao : IndexDao
    {
        private readonly IDepotService m_depotService;
        private readonly IPermissionDao m_permissionDao;

        public ScanIndexDao(IDepotService depotService, IPermissionDao permissionDao)
        {
            m_depotService = depotService;
            m_permissionDao = permissionDao;
        }

        #region IndexDao members

        /// <summary>
        /// Marks the records built here as scan results for the IndexDao base type.
        /// </summary>
        protected override ResultType Type { get { return ResultType.Scan; } }

        /// <summary>
        /// Returns the ids of every scan that needs indexing, with one access opened and disposed
        /// for the query.
        /// </summary>
        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                return ScanOps.GetAllRequireIndexScanIdsQuery(source);
            }
        }

        /// <summary>
        /// Each scan is handled in its own try, so one failure leaves only that scan out; Sleep
        /// runs after every scan.
        /// </summary>
        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                var list = new List<IndexInfo>();
                IEnumerable<ScanIndex> scanIndexs = ScanOps.GetScansForIndex(source, indexUpdate);
                foreach (ScanIndex scanIndex in scanIndexs)
                {
                    try
                    {
                        var indexInfo = new IndexInfo();
                        // Checked before content is built, so the comment file is read only for
                        // scans that will be indexed.
                        string permission = m_permissionDao.GetPermission(ItemType.Scan, scanIndex.Id);
                        if (!string.IsNullOrEmpty(permission))
                        {
                            string relations = IndexUtils.GetRelations(ItemType.Scan, scanIndex.Id);
                            string content = GetContent(scanIndex);
                            string extension = Path.GetExtension(scanIndex.FileName);
                            // Reads the comment file a second time, since GetContent above read it
                            // already.
                            string comments = GetComments(scanIndex);

                            indexInfo.Fields.Add(new IndexField("Id", scanIndex.Id, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            // The scan file type is stored analyzed, unlike the Type field of
                            // opportunities.
                            indexInfo.Fields.Add(new IndexField("Type", scanIndex.ScanFileType, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Name", scanIndex.FileName, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Extension", extension, IndexFieldType.String, IndexType.Analyzed, true));
                            // Size is not analyzed here, so it matches only as an exact value.
                            indexInfo.Fields.Add(new IndexField("Size", scanIndex.FileSize, IndexFieldType.Long, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Comment", comments, IndexFieldType.String, IndexType.Analyzed, true));
                            // DateAdded is taken from the transfer time of the scan.
                            indexInfo.Fields.Add(new IndexField("DateAdded", scanIndex.TransferTime, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String, IndexType.Analyzed, false));
                            // This field is named "Content", so queries on Content match scans as
                            // they do recordings.
                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String, IndexType.Analyzed, true));

                            list.Add(indexInfo);
                        }
                        else
                        {
                            // Scans without a permission are marked in the database instead of
                            // being indexed.
                            UpdateIndexFields(scanIndex.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged at debug level; the scan is left out and the loop continues.
                        m_logger.Debug("Read scan from database error!", ex);
                    }
                    Sleep();
                }
                return list;
            }
        }

        /// <summary>
        /// Returns the text body of the scan's MHT comment file, or null when there is no comment
        /// depot or no file at the built path.
        /// </summary>
        private string GetComments(ScanIndex scanIndex)
        {
            Guid commentDepotId = scanIndex.CommentDepotId;
            if (commentDepotId != Guid.Empty)
            {
                string depotPath = GetDepotPath(commentDepotId);
                // Leading backslashes are stripped so Path.Combine joins the path under the depot
                // instead of returning the comment path alone; a missing depot leaves the path
                // relative.
                string path = Path.Combine(depotPath, scanIndex.CommentPath.TrimStart('\\'));

                if (File.Exists(path)) return MhtLib.GetTextBody(path);

            }
            return null;
        }

        /// <summary>
        /// Content is the file name on one line, followed by the comment text when it is non-empty.
        /// </summary>
        private string GetContent(ScanIndex scanIndex)
        {
            var content = new StringBuilder();
            content.AppendLine(scanIndex.FileName);
            string comments = GetComments(scanIndex);
            if (!string.IsNullOrEmpty(comments))
                content.AppendLine(comments);
            return content.ToString();
        }

        /// <summary>
        /// Marks the scan in the database through ScanOps with its own access.
        /// </summary>
        public override void UpdateIndexFields(Guid entityId)
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                ScanOps.UpdateIndexField(source, entityId);
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Goes through the full depot list on every call and returns the first depot whose id
        /// matches, or logs and returns an empty string.
        /// </summary>
        private string GetDepotPath(Guid depotId)
        {
            IList<PELDEBEX.ServerCluster.Depot.Depot> depots = m_depotService.listDepots();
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

        #endregion



        /// <summary>
        /// One logger per class, named after ScanIndexDao and shared by all instances.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
