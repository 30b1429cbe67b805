/*
 * Turns notes returned by NoteOps.GetNotesForIndex into IndexInfo records. For each note with a
 * non-empty permission string, it gathers linked entities through IndexUtils.GetRelations and
 * reads the note body and comments as text from MHT files stored under depot paths. It copies
 * name, email, phone, address and company details from the first readable linked contact, and a
 * readable linked company's name then takes over the company field. Notes without a permission go
 * to UpdateIndexFields instead, and any failure for one note is logged and that note is left out.
 */
namespace PELDEBEX.ServerCluster.Index
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;

    using Common;
    using Database;
    using Depot;
    using Library.Chilkat;

    using log4net;

    using Note;
    using Search;

    public class NoteIndexDao : IndexDao
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Lists the depots so that stored relative file paths can be resolved against a depot's
        /// PrimaryPath.
        /// </summary>
        private readonly IDepotService m_depotService;
        private readonly IPermissionDao m_permissionDao;

        public NoteIndexDao(IDepotService depotService, IPermissionDao permissionDao)
        {
            m_depotService = depotService;
            m_permissionDao = permissionDao;
        }
        protected override ResultType Type
        {
            get
            {
                return ResultType.Note;
            }
        }

        /// <summary>
        /// Supplies note ids from NoteOps.GetAllRequireIndexNoteIdsQuery to the base class, using
        /// its own short-lived Access.
        /// </summary>
        protected override IList<Guid> GetAllRequireIndexIds()
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                return NoteOps.GetAllRequireIndexNoteIdsQuery(access);
            }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                var result = new List<IndexInfo>();
                IEnumerable<NoteIndex> notes = NoteOps.GetNotesForIndex(access, indexUpdate);
                foreach (NoteIndex note in notes)
                {
                    try
                    {
                        var indexInfo = new IndexInfo();
                        string permission = m_permissionDao.GetPermission(ItemType.Note, note.Id);
                        if (!string.IsNullOrEmpty(permission))
                        {
                            IList<EntityBase> entityBases;
                            // entityBases receives the linked entities that the two loops below
                            // search for a contact and a company.
                            string relations = IndexUtils.GetRelations(ItemType.Note, note.Id, out entityBases);
                            string body = GetBody(note);
                            string comments = GetComments(note);
                            string content = GetContent(note);

                            // These stay empty when no readable contact is linked.
                            string firstName = string.Empty;
                            string lastName = string.Empty;
                            string phoneNumber = string.Empty;
                            string emailAddress = string.Empty;
                            string postAddress = string.Empty;
                            string company = string.Empty;

                            // Only the first contact whose Contact record loads is used, because
                            // of the break; a contact with a null record is passed over.
                            foreach (EntityBase entityBase in entityBases)
                            {
                                EntityBase entity = entityBase;
                                if (entity.EntityType == EntityType.Contact)
                                {
                                    Client.ContactLong contact = Client.ContactOps.Read(access, entity.Id);
                                    if (contact.Contact == null)
                                    {
                                        continue;
                                    }
                                    firstName = contact.Contact.FirstName;
                                    lastName = contact.Contact.LastName;

                                    var sb = new StringBuilder();
                                    foreach (var emailAddressX in contact.EmailAddresses)
                                    {
                                        sb.AppendFormat("{0}; ", emailAddressX.Address);
                                    }
                                    // Each address is followed by "; ", so the last two characters
                                    // are cut off: addresses a and b give "a; b; " and then "a;
                                    // b".
                                    emailAddress = sb.Length > 0 ? sb.ToString(0, sb.Length - 2) : string.Empty;

                                    // Setting Length to zero lets the same builder collect the
                                    // next list.
                                    sb.Length = 0;
                                    foreach (var phoneNumberX in contact.PhoneNumbers)
                                    {
                                        // Runs of five commas inside FullNumber are replaced by a
                                        // space.
                                        sb.AppendFormat("{0}; ", phoneNumberX.FullNumber.Replace(",,,,,", " "));
                                    }
                                    phoneNumber = sb.Length > 0 ? sb.ToString(0, sb.Length - 2) : string.Empty;

                                    sb.Length = 0;
                                    foreach (var postAddressX in contact.PostAddresses)
                                    {
                                        sb.AppendFormat("{0}; ", postAddressX);
                                    }
                                    postAddress = sb.Length > 0 ? sb.ToString(0, sb.Length - 2) : string.Empty;

                                    // The contact's company name, which the company loop below may
                                    // replace.
                                    company = Entity.CompanyOps.ReadCompanyNameFromContactId(access, entity.Id);
                                    break;
                                }
                            }

                            // The first linked Company with a readable row sets the company name,
                            // overriding one already taken from a contact.
                            foreach (EntityBase entityBase in entityBases)
                            {
                                EntityBase entity = entityBase;
                                if (entity.EntityType == EntityType.Company)
                                {
                                    var compay = EntityDao<Entity.Company>.Read(access, entity.Id);
                                    if (compay == null)
                                    {
                                        continue;
                                    }

                                    company = compay.CompanyName;
                                    break;
                                }
                            }

                            indexInfo.Fields.Add(new IndexField("Id", note.Id, IndexFieldType.String, IndexType.NotAnalyzed));
                            indexInfo.Fields.Add(new IndexField("Subject", note.Subject, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("DateAdded", note.CreatedOn, IndexFieldType.DateTime, IndexType.NotAnalyzed));
                            indexInfo.Fields.Add(new IndexField("DateModified", note.ModifiedOn, IndexFieldType.DateTime, IndexType.NotAnalyzed));
                            indexInfo.Fields.Add(new IndexField("Body", body, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("Comment", comments, IndexFieldType.String, IndexType.Analyzed));

                            indexInfo.Fields.Add(new IndexField("FirstName", firstName, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("LastName", lastName, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("PhoneNumber", phoneNumber, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("EmailAddress", emailAddress, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("PostAddress", postAddress, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("Company", company, IndexFieldType.String, IndexType.Analyzed));

                            indexInfo.Fields.Add(new IndexField("CreatedBy", IndexUtils.GetCreator(note.OwnerId), IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String, IndexType.Analyzed));

                            result.Add(indexInfo);
                        }
                        else
                        {
                            // No IndexInfo is added for this note, so it is absent from the
                            // result.
                            UpdateIndexFields(note.Id);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Logged at debug level only and not rethrown, so the loop moves on to the
                        // next note.
                        m_logger.Debug("Read note from database error!", exception);
                    }

                    // Called once per note whatever the outcome.
                    Sleep();
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the comments MHT text only when the note has a comments depot and the file
        /// exists; otherwise it returns null, which GetContent leaves out.
        /// </summary>
        private string GetComments(NoteIndex noteIndex)
        {
            Guid commentsDepotId = noteIndex.CommentDepotId;
            if (commentsDepotId != Guid.Empty)
            {
                string depotPath = GetDepotPath(commentsDepotId);
                // Leading backslashes are trimmed because Path.Combine returns the second path
                // alone when that path is rooted, which would drop the depot path.
                string commentsPath = Path.Combine(depotPath, noteIndex.CommentPath.TrimStart('\\'));
                if (File.Exists(commentsPath))
                    return MhtLib.GetTextBody(commentsPath);
            }

            return null;
        }

        /// <summary>
        /// Returns empty when no binary file path is set; otherwise it returns the MHT text plus a
        /// newline if the file exists, or empty if it does not.
        /// </summary>
        private string GetBody(NoteIndex noteIndex)
        {
            var bodies = new StringBuilder();

            Guid binaryDepotId = noteIndex.BinaryDepotId;
            string depotPath = GetDepotPath(binaryDepotId);
            if (string.IsNullOrWhiteSpace(noteIndex.BinaryFilePath))
                return string.Empty;

            string filePath = Path.Combine(depotPath, noteIndex.BinaryFilePath.TrimStart('\\'));
            if (File.Exists(filePath))
                bodies.AppendLine(MhtLib.GetTextBody(filePath));

            return bodies.ToString();
        }

        /// <summary>
        /// Subject, body and non-empty comments, each on its own line; GetBody and GetComments run
        /// again here, so each note's files are read twice per LoadAll.
        /// </summary>
        private string GetContent(NoteIndex noteIndex)
        {
            var sb = new StringBuilder();
            sb.AppendLine(noteIndex.Subject);
            sb.AppendLine(GetBody(noteIndex));
            string comments = GetComments(noteIndex);
            if (!string.IsNullOrEmpty(comments))
                sb.AppendLine(comments);

            return sb.ToString();
        }

        public override void UpdateIndexFields(Guid entityId)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                NoteOps.UpdateIndexField(access, entityId);
            }
        }

        /// <summary>
        /// Linear search over the full depot list, which is fetched again on every call. An unknown
        /// id is logged and gives an empty string, so the later Path.Combine yields just the stored
        /// relative path.
        /// </summary>
        private string GetDepotPath(Guid depotId)
        {
            IList<Depot> depots = m_depotService.listDepots();
            foreach (Depot depotX in depots)
            {
                if (depotX.Id == depotId)
                {
                    return depotX.PrimaryPath;
                }
            }
            m_logger.DebugFormat("Can't find depot use depotId = {0}", depotId);

            return string.Empty;

        }
    }
}
