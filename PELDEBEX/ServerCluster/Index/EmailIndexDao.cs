/*
 * Builds search index entries for stored emails. LoadAll opens one database access for the whole
 * batch and fetches the emails that need indexing. For each email with a non-empty permission
 * string it reads the message file from its depot for body, recipients and attachment names, reads
 * an optional comment file, and assembles an IndexInfo; emails without a permission are passed to
 * UpdateIndexFields. Depot ids are resolved to folders through the depot service on every file
 * lookup. A failure on one email is logged at Debug level and the loop continues, calling Sleep
 * after each email.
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
using PELDEBEX.ServerCluster.Email;
using PELDEBEX.ServerCluster.Search;

namespace PELDEBEX.ServerCluster.Index
{
    public class EmailIndexDao : IndexDao
    {
        /// <summary>
        /// Used only by GetDepotPath to turn depot ids into folder paths.
        /// </summary>
        private readonly IDepotService m_depotService;
        private readonly IPermissionDao m_permissionDao;

        #region Constructors

        public EmailIndexDao(IDepotService depotService, IPermissionDao permissionDao)
        {
            m_depotService = depotService;
            m_permissionDao = permissionDao;
        }

        #endregion Constructors

        protected override ResultType Type
        {
            get { return ResultType.Email; }
        }

        #region IIndexDao Members

        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (var access = Access.NewAccess("IndexDao"))
            {
                return EmailOps.GetAllRequireIndexEmailIdsQuery(access);
            }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            // This access stays open for the whole loop, including the file reads and permission
            // lookups for every email.
            using (var access = Access.NewAccess("IndexDao"))
            {
                var lEmailIndexInfos = new List<IndexInfo>();

                foreach (var emailIndex in EmailOps.GetEmailsForIndex(access, indexUpdate))
                {
                    try
                    {
                        var emailIndexInfo = new IndexInfo();
                        var permission = m_permissionDao.GetPermission(ItemType.Email, emailIndex.Id);

                        // Without a permission the email is not indexed; it is handed to
                        // UpdateIndexFields instead.
                        if (!string.IsNullOrEmpty(permission))
                        {
                            string recipientFriendlyString;
                            string attachmentFilenames;

                            // Relations here come from IndexUtils keyed by item type and id, not
                            // from a local builder.
                            var relations = IndexUtils.GetRelations(ItemType.Email, emailIndex.Id);
                            var comments = GetComments(emailIndex);
                            // GetContent calls GetBody and GetComments again, so each indexed
                            // email's message and comment files are read twice.
                            var body = GetBody(emailIndex, out recipientFriendlyString, out attachmentFilenames);
                            var content = GetContent(emailIndex);

                            emailIndexInfo.Fields.Add(new IndexField("Id", emailIndex.Id, IndexFieldType.String,
                                                                     IndexType.NotAnalyzed, true));
                            emailIndexInfo.Fields.Add(new IndexField("Subject", emailIndex.Subject,
                                                                     IndexFieldType.String, IndexType.Analyzed, true));
                            emailIndexInfo.Fields.Add(new IndexField("From", emailIndex.FromName,
                                                                     IndexFieldType.String, IndexType.Analyzed, true));
                            // Raw addresses are indexed but not stored, while the display names in
                            // From and To are stored.
                            emailIndexInfo.Fields.Add(new IndexField("FromEmailAddress", emailIndex.From,
                                                                     IndexFieldType.String, IndexType.Analyzed, false));
                            emailIndexInfo.Fields.Add(new IndexField("To", emailIndex.ToName,
                                                                     IndexFieldType.String, IndexType.Analyzed, true));
                            emailIndexInfo.Fields.Add(new IndexField("ToEmailAddress", emailIndex.To,
                                                                     IndexFieldType.String, IndexType.Analyzed, false));
                            emailIndexInfo.Fields.Add(new IndexField("Date", emailIndex.SentOn,
                                                                     IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            // The field name is used exactly as spelled here, so any query on it
                            // must use the same spelling.
                            emailIndexInfo.Fields.Add(new IndexField("Importantce", emailIndex.Importance,
                                                                     IndexFieldType.String, IndexType.Analyzed, true));
                            emailIndexInfo.Fields.Add(new IndexField("Size", emailIndex.Size,
                                                                     IndexFieldType.Long, IndexType.NotAnalyzed, true));
                            emailIndexInfo.Fields.Add(new IndexField("HasAttachment", emailIndex.HasAttachment,
                                                                     IndexFieldType.String, IndexType.NotAnalyzed, true));
                            // May be an empty string or null, depending on which branch of GetBody
                            // ran.
                            emailIndexInfo.Fields.Add(new IndexField("Attachments", attachmentFilenames,
                                                                     IndexFieldType.String,
                                                                     IndexType.Analyzed, true));
                            emailIndexInfo.Fields.Add(new IndexField("Body", body, IndexFieldType.String,
                                                                     IndexType.Analyzed, true));
                            emailIndexInfo.Fields.Add(new IndexField("Comment", comments, IndexFieldType.String,
                                                                     IndexType.Analyzed, true));
                            emailIndexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String,
                                                                     IndexType.Analyzed,
                                                                     false));
                            emailIndexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String,
                                                                     IndexType.Analyzed, false));
                            emailIndexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String,
                                                                     IndexType.Analyzed, true));
                            lEmailIndexInfos.Add(emailIndexInfo);
                        }
                        else
                        {
                            UpdateIndexFields(emailIndex.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged at Debug rather than Error; the email gets no entry and the loop
                        // continues.
                        m_logger.Debug("Read email from database error!", ex);
                    }
                    Sleep();
                }
                return lEmailIndexInfos;
            }
        }

        /// <summary>
        /// Returns the plain-text body and, through out parameters, the message's recipient string
        /// and attachment file names. A blank BinaryFilePath gives empty strings for all three. A
        /// path whose file does not exist gives an empty body and null for both outs. An existing
        /// file is parsed as an EmailMsg.
        /// </summary>
        private string GetBody(EmailIndex emailIndex, out string recipientFriendlyString, out string attachmentFilenames)
        {
            var binaryDepotId = emailIndex.BinaryFileDepotId;
            // Resolved before the blank-path check, so the depot list is fetched even when the
            // email has no file.
            var depotPath = GetDepotPath(binaryDepotId);
            if (string.IsNullOrWhiteSpace(emailIndex.BinaryFilePath))
            {
                recipientFriendlyString = string.Empty;
                attachmentFilenames = string.Empty;
                return string.Empty;
            }
            // Leading backslashes are trimmed because Path.Combine returns its second argument
            // alone when that argument is rooted. "\\mail\\a.eml" would drop the depot folder,
            // while "mail\\a.eml" is joined to it. If the depot was not found, depotPath is empty
            // and the result stays relative.
            var emailFilePath = Path.Combine(depotPath,
                                             emailIndex.BinaryFilePath.TrimStart(new[] { '\\' }));
            var body = new StringBuilder();
            if (File.Exists(emailFilePath))
            {
                var emailMsg = new EmailMsg(emailFilePath);

                recipientFriendlyString = emailMsg.RecipientFriendlyString;

                var htmlBody = emailMsg.HtmlBody;
                // Only the HTML body is used, reduced to its inner text and trimmed.
                body.AppendLine(HtmlLib.GetInnerText(htmlBody).Trim());

                var attachmentFilenamesSbr = new StringBuilder();

                // File attachments and then attached messages are listed one name per line; null
                // or empty names are skipped.
                for (var i = 0; i < emailMsg.NumAttachments; i++)
                {
                    var filename = emailMsg.GetAttachmentFilename(i);
                    if (!string.IsNullOrEmpty(filename))
                    {
                        attachmentFilenamesSbr.AppendLine(filename);
                    }
                }

                for (var i = 0; i < emailMsg.NumAttachedMessages; i++)
                {
                    var filename = emailMsg.GetAttachedMessageFilename(i);
                    if (!string.IsNullOrEmpty(filename))
                    {
                        attachmentFilenamesSbr.AppendLine(filename);
                    }
                }
                attachmentFilenames = attachmentFilenamesSbr.ToString();
            }
            else
            {
                recipientFriendlyString = null;
                attachmentFilenames = null;
            }
            return body.ToString();
        }

        /// <summary>
        /// Returns the text body of the comment file in its depot, or null when no comment depot is
        /// set or the file is missing.
        /// </summary>
        private string GetComments(EmailIndex emailIndex)
        {
            var commentDepotId = emailIndex.CommentDepotId;
            if (commentDepotId != Guid.Empty)
            {
                var depotPath = GetDepotPath(commentDepotId);
                var commentFilePath = Path.Combine(depotPath,
                                                   emailIndex.CommentPath.TrimStart(new[] { '\\' }));
                if (File.Exists(commentFilePath))
                    return MhtLib.GetTextBody(commentFilePath);
            }
            return null;
        }

        /// <summary>
        /// Builds the catch-all text in a fixed order: subject, sender address, sender name, body,
        /// attachment names, recipients, and comments. An empty body or empty attachment list is
        /// skipped, and a null subject or sender still adds a line break.
        /// </summary>
        private string GetContent(EmailIndex emailIndex)
        {
            var content = new StringBuilder();
            content.AppendLine(emailIndex.Subject);
            content.AppendLine(emailIndex.From);
            content.AppendLine(emailIndex.FromName);

            string recipientFriendlyString;
            string attachmentFilenames;
            var body = GetBody(emailIndex, out recipientFriendlyString, out attachmentFilenames);
            if (!string.IsNullOrEmpty(body)) content.AppendLine(body);
            if (!string.IsNullOrEmpty(attachmentFilenames)) content.AppendLine(attachmentFilenames);
            // The recipient string from the message file is preferred; only when it is null or
            // empty are the stored To address and name used.
            if (!string.IsNullOrEmpty(recipientFriendlyString))
            {
                content.AppendLine(recipientFriendlyString);
            }
            else
            {
                content.AppendLine(emailIndex.To);
                content.AppendLine(emailIndex.ToName);
            }

            var comments = GetComments(emailIndex);
            // Appended without a trailing line break, as the last part of the text.
            if (!string.IsNullOrEmpty(comments)) content.Append(comments);

            return content.ToString();
        }

        public override void UpdateIndexFields(Guid entityId)
        {
            using (var access = Access.NewAccess("IndexDao"))
            {
                EmailOps.UpdateIndexField(access, entityId);
            }
        }

        #endregion IIndexDao Members

        #region Helper Members

        #region IDepot

        /// <summary>
        /// Scans every depot returned by the service on each call and returns the PrimaryPath of
        /// the first depot with a matching id. An unknown id is logged at Debug level and yields an
        /// empty string, which leaves callers combining a relative path.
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
