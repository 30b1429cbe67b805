/*
 * Turns calendar records into search index documents for the calendar result type. LoadAll fetches
 * the calendars due for indexing through CalendarOps and asks the permission DAO which users may
 * see each one. For each calendar with at least one permitted user, it builds an IndexInfo from
 * record fields plus text read from MHT files kept in depots. A calendar with no permitted users
 * gets no document and is passed to UpdateIndexFields instead. GetBody and GetComments resolve a
 * depot's primary path through GetDepotPath before reading, and GetContent joins subject, body and
 * comments into one searchable field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using log4net;
using PELDEBEX.ServerCluster.Calendar;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Depot;
using PELDEBEX.ServerCluster.Search;
using PELDEBEX.Library.Chilkat;
using System.Reflection;

namespace PELDEBEX.ServerCluster.Index {
    public class CalendarIndexDao : IndexDao {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Used only to list the depots, so that a depot id can be turned into a folder path.
        /// </summary>
        private readonly IDepotService m_depotService;
        private readonly IPermissionDao m_permissionDao;

        public CalendarIndexDao(IDepotService depotService, IPermissionDao permissionDao) {
            m_depotService = depotService;
            m_permissionDao = permissionDao;
        }

        protected override ResultType Type {
            get { return ResultType.Calendar; }
        }

        /// <summary>
        /// Each calendar gets its own try block, so an exception is logged and only that calendar
        /// is skipped. Sleep runs after every item, whether or not it failed. The database Access
        /// is disposed when the method returns.
        /// </summary>
        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate) {
            using ( Access access = Access.NewAccess("IndexDao") ) {
                List<IndexInfo> allIndexInfos = new List<IndexInfo>();
                IEnumerable<CalendarIndex> calendarIndexs = CalendarOps.GetCalendarsForIndex(access, indexUpdate);
                foreach ( CalendarIndex calendarIndex in calendarIndexs ) {
                    try {
                        IndexInfo indexInfo = new IndexInfo();
                        // A null or empty permission means nobody may see the calendar. It then
                        // gets no document and goes to UpdateIndexFields, the same call
                        // IndexBuilder makes after writing a document.
                        string permission = m_permissionDao.GetPermission(ItemType.Calendar, calendarIndex.Id);
                        if ( !string.IsNullOrEmpty(permission) ) {
                            string relations = IndexUtils.GetRelations(ItemType.Calendar, calendarIndex.Id);
                            string participants = GetParticipants(calendarIndex.Participants);
                            string comments = GetComments(calendarIndex);
                            string body = GetBody(calendarIndex);
                            string content = GetContent(calendarIndex);
                            // Id is stored and not analyzed, so it stays one exact term.
                            // IndexBuilder deletes old documents by Term("Id", guid.ToString()).
                            // IndexInfo.Id casts this field's value back to Guid, so it must stay
                            // a Guid.
                            indexInfo.Fields.Add(new IndexField("Id", calendarIndex.Id, IndexFieldType.String,
                                IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Type", calendarIndex.CalendarType,
                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Subject", calendarIndex.Subject, IndexFieldType.String,
                                IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Location", calendarIndex.Location,
                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("StartTime", calendarIndex.StartTime,
                                IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("EndTime", calendarIndex.EndTime, IndexFieldType.DateTime,
                                IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("DateAdded", calendarIndex.CreatedOn,
                                IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("DateModified", calendarIndex.ModifiedOn,
                                IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("Participants", participants, IndexFieldType.String,
                                IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Organizer", calendarIndex.Organizer,
                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Body", body, IndexFieldType.String, IndexType.Analyzed,
                                true));
                            indexInfo.Fields.Add(new IndexField("Status", calendarIndex.MeetingStatus,
                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Comment", comments, IndexFieldType.String,
                                IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("CreatedBy", IndexUtils.GetCreator(calendarIndex.OwnerId),
                                IndexFieldType.String, IndexType.Analyzed, true));
                            // Relations and Permission pass false for storing. GetField maps that
                            // to Field.Store.NO, so they can be searched but are not returned with
                            // hits.
                            indexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String,
                                IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String,
                                IndexType.Analyzed, false));
                            // GetContent calls GetBody and GetComments again, so the body and
                            // comment files are read a second time for this field.
                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String,
                                IndexType.Analyzed, true));
                            allIndexInfos.Add(indexInfo);
                        }
                        else {
                            UpdateIndexFields(calendarIndex.Id);
                        }
                    }
                    catch ( Exception e ) {
                        m_logger.Error("Read calender from database error!", e);
                    }
                    Sleep();
                }
                return allIndexInfos;
            }
        }

        /// <summary>
        /// Writes one line per participant in the form "email name status", each part separated by
        /// a single space. An exception here, such as a null sequence, is caught by LoadAll's
        /// per-item catch.
        /// </summary>
        private string GetParticipants(IEnumerable<Participant> participants) {
            StringBuilder builder = new StringBuilder();
            foreach ( Participant participant in participants ) {
                builder.Append(participant.Email);
                builder.Append(" ");
                builder.Append(participant.Name);
                builder.Append(" ");
                builder.AppendLine(participant.Status.ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the calendar ids that CalendarOps reports as needing indexing, read inside a
        /// separate Access scope.
        /// </summary>
        protected override IList<Guid> GetAllRequireIndexIds() {
            using ( Access access = Access.NewAccess("IndexDao") ) {
                return CalendarOps.GetAllRequireIndexCalendarIds(access);
            }
        }

        /// <summary>
        /// Returns null when there is no comment depot or the file is missing. If the depot is not
        /// found, GetDepotPath returns an empty string, and Path.Combine then yields just the
        /// relative comment path.
        /// </summary>
        private string GetComments(CalendarIndex calendarIndex) {
            Guid commentDepotId = calendarIndex.CommentDepotId;
            if ( commentDepotId != Guid.Empty ) {
                string path = GetDepotPath(commentDepotId);
                // The leading backslash is trimmed because Path.Combine returns the second
                // argument alone when it is rooted, which would discard the depot path.
                string mimeFileName = Path.Combine(path, calendarIndex.CommentPath.TrimStart('\\'));
                if ( File.Exists(mimeFileName) ) {
                    return MhtLib.GetTextBody(mimeFileName);
                }
            }
            return null;
        }

        /// <summary>
        /// Lines go in this order: subject, then body (which already ends with a newline when a
        /// file was read), then the comment if it is non-empty. A null body appends nothing.
        /// </summary>
        private string GetContent(CalendarIndex calendarIndex) {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(calendarIndex.Subject);
            builder.Append(GetBody(calendarIndex));
            string comment = GetComments(calendarIndex);
            if ( !string.IsNullOrEmpty(comment) )
                builder.AppendLine(comment);
            return builder.ToString();
        }

        /// <summary>
        /// There are three outcomes. It returns null when there is no depot id, and an empty string
        /// when the file path is blank. Otherwise it returns the file's text plus a newline, or an
        /// empty string if the file is missing. GetValue in IndexBuilder turns null into an empty
        /// string, so null and empty end up the same in the index.
        /// </summary>
        private string GetBody(CalendarIndex calendarIndex) {
            StringBuilder result = new StringBuilder();
            Guid binaryFileDepotId = calendarIndex.BinaryFileDepotId;
            if ( binaryFileDepotId != Guid.Empty ) {
                string path = GetDepotPath(binaryFileDepotId);
                // The blank-path check comes before Path.Combine, so a null BinaryFilePath never
                // reaches TrimStart.
                if ( string.IsNullOrWhiteSpace(calendarIndex.BinaryFilePath) ) return string.Empty;
                string mimeFileName = Path.Combine(path, calendarIndex.BinaryFilePath.TrimStart('\\'));
                if ( File.Exists(mimeFileName) ) {
                    result.AppendLine(MhtLib.GetTextBody(mimeFileName));
                }
                return result.ToString();
            }
            return null;
        }

        /// <summary>
        /// Runs CalendarOps.UpdateIndexField for one calendar id inside its own Access scope.
        /// </summary>
        public override void UpdateIndexFields(Guid entityId) {
            using ( Access access = Access.NewAccess("IndexDao") ) {
                CalendarOps.UpdateIndexField(access, entityId);
            }
        }

        /// <summary>
        /// Lists every depot and scans them one by one on each call, and this can happen up to four
        /// times per calendar. An unknown id is logged at debug level and gives an empty path.
        /// </summary>
        private string GetDepotPath(Guid depotId) {
            IList<Depot.Depot> allDepots = m_depotService.listDepots();
            foreach ( Depot.Depot depot in allDepots ) {
                if ( depot.Id == depotId ) {
                    return depot.PrimaryPath;
                }
            }
            m_logger.DebugFormat("Can't find depot use depotId = {0}", depotId);
            return string.Empty;
        }
    }
}
