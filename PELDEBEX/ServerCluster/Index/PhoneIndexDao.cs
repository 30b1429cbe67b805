/*
 * Turns the phone call rows chosen by PhoneOps into IndexInfo field sets for the search index,
 * acting as the IndexDao for ResultType.Phone. LoadAll opens one Access and walks the rows, asking
 * the permission dao about each row first. A row with a permission gets its fixed fields, a
 * combined Content text and a comment text read from an MHT file in a depot. A row without one is
 * handed to UpdateIndexFields and left out of the result. Comment files are found by matching
 * CommentDepotId against IDepotService's depot list. A failing row is logged and skipped, and
 * Sleep runs after every row.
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
using PELDEBEX.ServerCluster.Phone;
using PELDEBEX.ServerCluster.Search;

namespace PELDEBEX.ServerCluster.Index
{
    public class PhoneIndexDao : IndexDao
    {
        /// <summary>
        /// Used only by GetDepotPath, to turn a comment's depot id into a folder on disk.
        /// </summary>
        private readonly IDepotService m_depotService;
        private readonly IPermissionDao m_permissionDao;
        public PhoneIndexDao(IDepotService depotService, IPermissionDao permissionDao)
        {
            m_depotService = depotService;
            m_permissionDao = permissionDao;
        }

        protected override ResultType Type
        {
            get { return ResultType.Phone; }
        }

        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                // The list is returned from inside the using block, so the Access is disposed only
                // after the query has produced it.
                return PhoneOps.GetAllRequireIndexPhoneIdsQuery(access);
            }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                var indexInfos = new List<IndexInfo>();
                // The rows are walked inside the using block, so this Access stays open for the
                // whole loop. Each UpdateIndexFields call opens a second Access of its own
                // alongside it.
                IEnumerable<PhoneIndex> phones = PhoneOps.GetPhonesForIndex(access, indexUpdate);
                foreach (PhoneIndex phoneIndex in phones)
                {
                    try
                    {
                        //Get permission list
                        IndexInfo indexInfo = new IndexInfo();
                        // The permission is looked up before any file or relation work. A null or
                        // empty string sends the row to the else branch, so no comment file is
                        // read for it.
                        string permission = m_permissionDao.GetPermission(ItemType.Phone, phoneIndex.Id);
                        if (!String.IsNullOrEmpty(permission))
                        {
                            string content = GetContent(phoneIndex);
                            string comment = GetComments(phoneIndex);
                            string relation = IndexUtils.GetRelations(ItemType.Phone, phoneIndex.Id);
                            // Id is NotAnalyzed, so the whole Guid value stays a single term
                            // rather than being split like the Analyzed text fields below.
                            indexInfo.Fields.Add(new IndexField("Id", phoneIndex.Id, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Direction", phoneIndex.Direction.ToString(), IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("LineName", phoneIndex.LineName, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("ToName", phoneIndex.DialName, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("ToNumber", phoneIndex.DialNumber, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("FromName", phoneIndex.CallerName, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("FromNumber", phoneIndex.CallerNumber, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("FromAreaCode", phoneIndex.CallerAreaCode, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("FromLocalNumber", phoneIndex.CallerLocalNumber, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("ConnectedNumber", phoneIndex.ConnectedNumber, IndexFieldType.String, IndexType.Analyzed, true));
                            // ToAreaCode and ToLocalNumber come from the Connected* values, while
                            // ToName and ToNumber come from the Dial* values.
                            indexInfo.Fields.Add(new IndexField("ToAreaCode", phoneIndex.ConnectedAreaCode, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("ToLocalNumber", phoneIndex.ConnectedLocalNumber, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("StartTime", phoneIndex.StartTime, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("EndTime", phoneIndex.EndTime, IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            // If Duration is fractional, Convert.ToInt32 rounds to the nearest
                            // whole number with ties to even, so 12.5 becomes 12 and 13.5 becomes
                            // 14.
                            indexInfo.Fields.Add(new IndexField("Duration", Convert.ToInt32(phoneIndex.Duration), IndexFieldType.Int, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Status", phoneIndex.CallState, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Comment", comment, IndexFieldType.String, IndexType.Analyzed, true));
                            // Relations and Permission are the only fields in this set whose
                            // trailing flag is false.
                            indexInfo.Fields.Add(new IndexField("Relations", relation, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfos.Add(indexInfo);
                        }
                        else
                        {
                            // A row without a permission is not returned. Its id goes to
                            // PhoneOps.UpdateIndexField instead.
                            UpdateIndexFields(phoneIndex.Id);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any exception for one row, including a failed comment read, is only
                        // logged at Debug level. The row is dropped and the loop goes on to the
                        // next one.
                        m_logger.Debug("Read phone from database error!", exception);
                    }
                    // Sleep sits outside the try, so it also runs after rows that failed or were
                    // skipped for lacking a permission.
                    Sleep();
                }

                return indexInfos;
            }
        }

        public override void UpdateIndexFields(Guid entityId)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                PhoneOps.UpdateIndexField(access, entityId);
            }
        }

        /// <summary>
        /// Returns null when the depot id is Guid.Empty or the joined file does not exist.
        /// Otherwise it returns the text body that MhtLib extracts from the file.
        /// </summary>
        private string GetComments(PhoneIndex phoneIndex)
        {
            Guid commentDepotId = phoneIndex.CommentDepotId;
            if (commentDepotId != Guid.Empty)
            {
                string depotPath = GetDepotPath(commentDepotId);
                // The leading backslashes are trimmed because Path.Combine returns the second
                // argument alone when it is rooted. For example, "\notes\a.mht" under depot folder
                // "D:\dep" gives "D:\dep\notes\a.mht" only after the trim.
                string path = Path.Combine(depotPath, phoneIndex.CommentPath.TrimStart(new[] { '\\' }));
                if (File.Exists(path))
                    return MhtLib.GetTextBody(path);
            }
            return null;
        }

        /// <summary>
        /// Writes one line per caller and connected value. A null value appends an empty line
        /// through AppendLine. The comment text goes last, with no trailing newline.
        /// </summary>
        private string GetContent(PhoneIndex phoneIndex)
        {
            var textBuilder = new StringBuilder();
            textBuilder.AppendLine(phoneIndex.CallerName);
            textBuilder.AppendLine(phoneIndex.CallerAreaCode);
            textBuilder.AppendLine(phoneIndex.CallerNumber);
            textBuilder.AppendLine(phoneIndex.ConnectedAreaCode);
            textBuilder.AppendLine(phoneIndex.ConnectedNumber);
            textBuilder.AppendLine(phoneIndex.ConnectedLocalNumber);
            var comments = GetComments(phoneIndex);
            if (!String.IsNullOrEmpty(comments))
                textBuilder.Append(comments);
            return textBuilder.ToString();
        }

        private string GetDepotPath(Guid depotId)
        {
            // The depot list is fetched anew on every call, and the search through it is linear.
            IList<Depot.Depot> depots = m_depotService.listDepots();
            foreach (Depot.Depot depot in depots)
            {
                if (depot.Id == depotId)
                {
                    return depot.PrimaryPath;
                }
            }
            m_logger.DebugFormat("Can't find depot use depotId = {0}", depotId);
            // An empty result makes Path.Combine in GetComments return the trimmed CommentPath
            // alone. File.Exists then resolves it against the process's current directory.
            return string.Empty;
        }

        /// <summary>
        /// GetCurrentMethod().DeclaringType resolves to PhoneIndexDao, so this class's log entries
        /// carry its own name.
        /// </summary>
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger
(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
