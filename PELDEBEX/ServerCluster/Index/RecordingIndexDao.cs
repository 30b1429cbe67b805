/*
 * Turns the recording rows chosen by RecordingOps into search-index field sets, acting as the
 * IndexDao for ResultType.Recording. LoadAll checks each row's permission first. A row with a
 * permission gets its fixed fields, its relations, a comment read from an MHT file in a depot, and
 * a Content text made of the name plus that comment. A row without one goes to UpdateIndexFields
 * and is left out. Comment files are found by matching the comment depot id against
 * IDepotService's depot list. Failures are logged per row, and Sleep follows every row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Depot;
using PELDEBEX.Library.Chilkat;
using PELDEBEX.ServerCluster.Recording;
using PELDEBEX.ServerCluster.Search;

namespace PELDEBEX.ServerCluster.Index
{
    public class RecordingIndexDao : IndexDao
    {
        /// <summary>
        /// Read only in GetDepotPath, which turns a comment's depot id into a folder.
        /// </summary>
        private readonly IDepotService m_depotService;
        private readonly IPermissionDao m_permissionDao;
        public RecordingIndexDao(IDepotService depotService, IPermissionDao permissionDao)
        {
            m_depotService = depotService;
            m_permissionDao = permissionDao;
        }

        protected override ResultType Type
        {
            get { return ResultType.Recording; }
        }

        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                // The id list is produced before the Access is disposed at the end of the using
                // block.
                return RecordingOps.GetAllRequireIndexRecordingIdsQuery(access);
            }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                var indexInfos = new List<IndexInfo>();
                // The rows are walked while this Access is still open. UpdateIndexFields opens its
                // own Access for each row it handles.
                IEnumerable<RecordingIndex> recordings = RecordingOps.GetRecordingsForIndex(access, indexUpdate);
                foreach (RecordingIndex recordingIndex in recordings)
                {
                    try
                    {
                        //Get permission list
                        IndexInfo indexInfo = new IndexInfo();
                        string permission = m_permissionDao.GetPermission(ItemType.Recording, recordingIndex.Id);
                        // A null or empty permission skips relations, comments and content for the
                        // row, and sends it to the else branch.
                        if (!String.IsNullOrEmpty(permission))
                        {
                            string relation = IndexUtils.GetRelations(ItemType.Recording, recordingIndex.Id);
                            string comment = GetComments(recordingIndex);
                            string content = GetContent(recordingIndex);

                            indexInfo.Fields.Add(new IndexField("Id", recordingIndex.Id, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Type", recordingIndex.Type, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Name", recordingIndex.Name, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("StartTime", recordingIndex.StartTime, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("EndTime", recordingIndex.EndTime, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            // Duration is passed as it is, with no conversion, even though the
                            // phone dao converts its own Duration first.
                            indexInfo.Fields.Add(new IndexField("Duration", recordingIndex.Duration, IndexFieldType.Int, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Comment", comment, IndexFieldType.String, IndexType.Analyzed, true));
                            // Relations and Permission carry false as the trailing flag, while
                            // every other field here carries true.
                            indexInfo.Fields.Add(new IndexField("Relations", relation, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfos.Add(indexInfo);
                        }
                        else
                        {
                            // The row is not returned. Its id goes to
                            // RecordingOps.UpdateIndexField instead.
                            UpdateIndexFields(recordingIndex.Id);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception is logged at Debug level, and the row is dropped from the
                        // result.
                        m_logger.Debug("Read recording from database error!", exception);
                    }
                    // Sleep runs after every row, whether it succeeded, failed or lacked a
                    // permission.
                    Sleep();
                }

                return indexInfos;
            }
        }

        public override void UpdateIndexFields(Guid entityId)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                RecordingOps.UpdateIndexField(access, entityId);
            }
        }

        /// <summary>
        /// Returns null unless the depot id is set and the joined file exists. In that case it
        /// returns MhtLib's text body of the file.
        /// </summary>
        private string GetComments(RecordingIndex recordingIndex)
        {
            Guid commentDepotId = recordingIndex.CommentDepotId;
            if (commentDepotId != Guid.Empty)
            {
                string depotPath = GetDepotPath(commentDepotId);
                // The leading backslashes are trimmed so that Path.Combine does not treat
                // CommentPath as rooted and discard the depot folder.
                string path = Path.Combine(depotPath, recordingIndex.CommentPath.TrimStart(new[] { '\\' }));
                if (File.Exists(path))
                    return MhtLib.GetTextBody(path);
            }
            return null;
        }

        /// <summary>
        /// Content is the name on one line followed by the comment text. A null name leaves an
        /// empty first line.
        /// </summary>
        private string GetContent(RecordingIndex recordingIndex)
        {
            var textBuilder = new StringBuilder();
            textBuilder.AppendLine(recordingIndex.Name);
            var comments = GetComments(recordingIndex);
            if (!String.IsNullOrEmpty(comments))
                textBuilder.Append(comments);
            return textBuilder.ToString();
        }

        private string GetDepotPath(Guid depotId)
        {
            IList<Depot.Depot> depots = m_depotService.listDepots();
            foreach (Depot.Depot depot in depots)
            {
                if (depot.Id == depotId)
                {
                    return depot.PrimaryPath;
                }
            }
            m_logger.DebugFormat("Can't find depot use depotId = {0}", depotId);
            // With no match, GetComments ends up checking CommentPath relative to the current
            // directory.
            return string.Empty;
        }

        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger
(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
