/*
 * Builds search-index records for contacts that the database lists as needing index work, and
 * returns the ids of contacts listed for deletion. LoadAll opens one database access and reads the
 * custom-field definitions once. For each pending contact it reads the full contact, its related
 * company names and a permission string. A contact with a permission becomes an IndexInfo holding
 * fixed fields, a combined Content text from GetContent, a Relations text from GetRelations and
 * one field per non-null custom value. A contact with an empty permission gets no record and goes
 * to UpdateIndexFields instead. A failure on one contact is logged and skipped, and Sleep runs
 * after every contact.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using PELDEBEX.ServerCluster.Client;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.ServerCluster.Search;
using log4net;
namespace PELDEBEX.ServerCluster.Index
{
    /// <summary>
    /// Contact implementation of IndexDao; it works on contact ids and reads each contact in full,
    /// while the other DAOs work on prepared index rows.
    /// </summary>
    public class ContactIndexDao : IndexDao
    {
        /// <summary>
        /// Source of the custom-field definitions; LoadAll reads them once per call and shares them
        /// with GetContent and the per-field loop.
        /// </summary>
        private readonly IContactMetaDao m_contactMetaDao;
        /// <summary>
        /// Gives the permission string stored in each record; an empty result keeps the contact out
        /// of the index.
        /// </summary>
        private readonly IPermissionDao m_permissionDao;

        public ContactIndexDao(IPermissionDao permissionDao, IContactMetaDao contactMetaDao)
        {
            m_permissionDao = permissionDao;
            m_contactMetaDao = contactMetaDao;
        }

        #region IndexDao members

        /// <summary>
        /// Marks the records built here as contact results for the IndexDao base type.
        /// </summary>
        protected override ResultType Type
        {
            get { return ResultType.Contact; }
        }

        /// <summary>
        /// Runs the same id query as LoadAll with the Deleting method and returns only ids, so no
        /// contact is read or indexed here.
        /// </summary>
        public override IList<Guid> LoadAllDeleteIds()
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                return PELDEBEX.ServerCluster.Entity.ContactOps.LoadAllRequiredIndexContactIds(source, DBIndexUpdateMethod.Deleting);
            }
        }

        /// <summary>
        /// Returns one IndexInfo per pending contact that has a permission; the access opened here
        /// serves every read in the loop except GetRelations and UpdateIndexFields, which open
        /// their own.
        /// </summary>
        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                var list = new List<IndexInfo>();
                // Loaded before the loop so every contact in the batch is matched against the same
                // set of custom fields.
                var contactMetas = m_contactMetaDao.LoadAll(false);
                // The indexUpdate value chooses which pending contacts are returned, the same way
                // LoadAllDeleteIds passes Deleting.
                IEnumerable<Guid> contactIds = PELDEBEX.ServerCluster.Entity.ContactOps.LoadAllRequiredIndexContactIds(source, indexUpdate);
                foreach (Guid contactId in contactIds)
                {
                    // The try covers one contact, so a failed read, permission lookup or field
                    // build drops only that contact and the loop goes on.
                    try
                    {
                        ContactLong contactLong = PELDEBEX.ServerCluster.Client.ContactOps.Read(source, contactId);
                        IList<string> relatedCompanyNames = PELDEBEX.ServerCluster.Client.ContactOps.ReadRelatedCompanyNames(source, contactId);
                        // The permission is looked up with the contact's owner id as well as its
                        // own id; null or empty means the contact must not be searchable.
                        string permission = m_permissionDao.GetPermission(EntityType.Contact, contactId,
                                                                          contactLong.Contact.OwnerId);
                        if (!string.IsNullOrEmpty(permission))
                        {
                            var indexInfo = new IndexInfo();
                            // The IndexUtils helpers each reduce the contact's email, phone or
                            // address lists to one string per field.
                            string emailAddress = IndexUtils.GetEmailAddress(contactLong.EmailAddresses);
                            string phoneNumber = IndexUtils.GetPhoneNumbers(contactLong.PhoneNumbers);
                            string postAddress = IndexUtils.GetPostAddresses(contactLong.PostAddresses);
                            string countryCode = IndexUtils.GetCountryCode(contactLong.PhoneNumbers);
                            string areaCode = IndexUtils.GetAreaCode(contactLong.PhoneNumbers);
                            string localNumber = IndexUtils.GetNumber(contactLong.PhoneNumbers);
                            string extension = IndexUtils.GetExtension(contactLong.PhoneNumbers);
                            string street = IndexUtils.GetStreet(contactLong.PostAddresses);
                            string city = IndexUtils.GetCity(contactLong.PostAddresses);
                            string state = IndexUtils.GetState(contactLong.PostAddresses);
                            string country = IndexUtils.GetCountry(contactLong.PostAddresses);
                            string zipcode = IndexUtils.GetZipCode(contactLong.PostAddresses);
                            // Computed before any field is added; a cast failure inside it ends
                            // this contact in the catch below.
                            string content = GetContent(contactLong, contactMetas);
                            // Uses a separate database access inside GetRelations, not the one
                            // opened above.
                            string relations = GetRelations(contactId);
                            string companies = IndexUtils.GetCompanies(relatedCompanyNames);
                            // Id is not analyzed so it matches only as one exact token; the final
                            // flag is false only for FirstNameSort, Relations, Permission and
                            // Content.
                            indexInfo.Fields.Add(new IndexField("Id", contactId, IndexFieldType.String, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("FirstName", contactLong.Contact.FirstName,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            // A lower-cased, not analyzed copy of the first name gives a
                            // single-token sort key, so "Anna" and "anna" sort together; a null
                            // first name stays null.
                            indexInfo.Fields.Add(new IndexField("FirstNameSort",
                                                                contactLong.Contact.FirstName == null
                                                                    ? null
                                                                    : contactLong.Contact.FirstName.ToLower(),
                                                                IndexFieldType.String, IndexType.NotAnalyzed, false));
                            indexInfo.Fields.Add(new IndexField("LastName", contactLong.Contact.LastName,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("MiddleName", contactLong.Contact.MiddleName,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("JobTitle", contactLong.Contact.JobTitle,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("EmailAddress", emailAddress,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("PhoneNumber", phoneNumber,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("PostAddress", postAddress,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("CountryCode", countryCode,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("AreaCode", areaCode,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("LocalNumber", localNumber,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Extension", extension,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Street", street,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("City", city,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("State", state, IndexFieldType.String,
                                                                IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Country", country, IndexFieldType.String,
                                                                IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("ZipCode", zipcode, IndexFieldType.String,
                                                                IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("HomePage", contactLong.Contact.Homepage,
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            // The comment is trimmed of outer whitespace before indexing; a null
                            // comment stays null.
                            indexInfo.Fields.Add(new IndexField("Comment",
                                                                contactLong.Contact.Comment == null
                                                                    ? null
                                                                    : contactLong.Contact.Comment.Trim(),
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Company", companies, IndexFieldType.String,
                                                                IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("DateAdded", contactLong.Contact.DateAdded,
                                                                IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            indexInfo.Fields.Add(new IndexField("DateModified", contactLong.Contact.LastModifiedDate,
                                                                IndexFieldType.DateTime, IndexType.NotAnalyzed, true));
                            // The creator text is derived from the owner id by IndexUtils, not
                            // read from the contact.
                            indexInfo.Fields.Add(new IndexField("CreatedBy",
                                                                IndexUtils.GetCreator(contactLong.Contact.OwnerId),
                                                                IndexFieldType.String, IndexType.Analyzed, true));
                            indexInfo.Fields.Add(new IndexField("Relations", relations,
                                                                IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Permission", permission,
                                                                IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String,
                                                                IndexType.Analyzed, false));
                            // Custom fields exist only when the contact has an Extension; without
                            // one the record has just the fixed fields above.
                            if (contactLong.Extension != null)
                            {
                                foreach (ContactMeta contactMeta in contactMetas)
                                {
                                    // The index type comes from the metadata's declared data type,
                                    // not from the stored value.
                                    IndexFieldType fileType = IndexUtils.GetIndexFieldType(contactMeta.DataType);
                                    // A null value adds no field for that custom field.
                                    object value = contactLong.Extension.Extensions[contactMeta.Name];
                                    if (value != null)
                                    {
                                        switch (fileType)
                                        {
                                            // Numeric and temporal custom values are stored as
                                            // their raw value and not analyzed, so they match as
                                            // single tokens.
                                            case IndexFieldType.Int:
                                            case IndexFieldType.Long:
                                            case IndexFieldType.Float:
                                            case IndexFieldType.Double:
                                            case IndexFieldType.Date:
                                            case IndexFieldType.Time:
                                            case IndexFieldType.DateTime:
                                                indexInfo.Fields.Add(new IndexField(contactMeta.Name, value, fileType,
                                                                                    IndexType.NotAnalyzed, true));
                                                break;

                                            // String custom values are analyzed like the fixed
                                            // text fields.
                                            case IndexFieldType.String:
                                                indexInfo.Fields.Add(new IndexField(contactMeta.Name, value, fileType,
                                                                                    IndexType.Analyzed, true));
                                                break;

                                            // Any other field type throws; the catch below logs it
                                            // and the whole contact is left out of this batch, and
                                            // UpdateIndexFields is not called for it.
                                            default:
                                                throw new ArgumentOutOfRangeException();
                                        }
                                    }
                                }
                            }
                            

                            // The record is added only after every field, custom ones included,
                            // has been built.
                            list.Add(indexInfo);
                            
                        }
                        else
                        {
                            // Contacts without a permission are sent to the database update
                            // instead of the index.
                            UpdateIndexFields(contactId);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged at debug level only, so a skipped contact leaves no record at
                        // higher log levels.
                        m_logger.Debug("Read contact from database error!", ex);
                    }
                    // Sleep runs after every contact, whether it was indexed, skipped or failed.
                    Sleep();
                }
                // The list holds only contacts that were fully built; the access is disposed when
                // the method returns.
                return list;
            }
        }

        /// <summary>
        /// Builds one line per related entity, written as the entity type followed directly by its
        /// id with no separator; Associate relations come first, then Primary ones.
        /// </summary>
        private string GetRelations(Guid contactId)
        {
            var stringBuilder = new StringBuilder();
            // Opens its own access, so each indexed contact costs an extra connection besides the
            // one in LoadAll.
            using (var db = Access.NewAccess("ContactIndexDao"))
            {
                var entityBases = EntityRelationOps.LoadAllEntities(db,
                                                                             EntityType.Contact,
                                                                             contactId,
                                                                             EntityRelationType.Associate);
                foreach (EntityBase entityBase in entityBases)
                {
                    EntityBase entity = entityBase;
                    // With the enum's name formatting, a related company gives a line such as
                    // "Company" followed at once by its Guid, then a newline.
                    stringBuilder.AppendLine(string.Format("{0}{1}", (object)entity.EntityType, (object)entity.Id));
                }
                // An entity linked both ways is written twice, once per relation type.
                var entityBases_Primary = EntityRelationOps.LoadAllEntities(db,
                                                                                              EntityType.Contact,
                                                                                              contactId,
                                                                                              EntityRelationType.Primary);
                foreach (EntityBase entityBase in entityBases_Primary)
                {
                    EntityBase entity = entityBase;
                    stringBuilder.AppendLine(string.Format("{0}{1}", (object)entity.EntityType, (object)entity.Id));
                }
            }
            // With no relations the result is an empty string, not null.
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Marks the entity in the database through ContactOps with a fresh access; LoadAll calls
        /// it for contacts that have no permission.
        /// </summary>
        public override void UpdateIndexFields(Guid entityId)
        {
            using (var source = Access.NewAccess("IndexDao"))
            {
                PELDEBEX.ServerCluster.Entity.ContactOps.UpdateIndexField(source, entityId);
            }
        }

        #endregion

        #region Content Define
        /// <summary>
        /// Joins the contact's free text into one block, one value per line, for the Content field;
        /// a null value from AppendLine adds only a newline, so missing values leave blank lines.
        /// </summary>
        private static string GetContent(ContactLong contactLong, IEnumerable<ContactMeta> contactMetas)
        {
            var stringBuilder= new StringBuilder();
            var contact = contactLong.Contact;
            stringBuilder.AppendLine(contact.FirstName);
            stringBuilder.AppendLine(contact.LastName);
            stringBuilder.AppendLine(contact.JobTitle);
            stringBuilder.AppendLine(contact.Comment);
            stringBuilder.AppendLine(contact.Homepage);
            // IM accounts are optional; without them none of their lines are written.
            if (contactLong.IMAccount != null)
            {
                stringBuilder.AppendLine(contactLong.IMAccount.Icq);
                stringBuilder.AppendLine(contactLong.IMAccount.Msn);
                stringBuilder.AppendLine(contactLong.IMAccount.Yahoo);
                stringBuilder.AppendLine(contactLong.IMAccount.Skype);
                stringBuilder.AppendLine(contactLong.IMAccount.Facebook);
                stringBuilder.AppendLine(contactLong.IMAccount.Twitter);
                stringBuilder.AppendLine(contactLong.IMAccount.LinkedIn);
                stringBuilder.AppendLine(contactLong.IMAccount.GooglePlus);
            }
            var emailAddressList = contactLong.EmailAddresses;
            // A null or empty email list adds nothing.
            if(emailAddressList!=null && emailAddressList.Count>0)
            {
                foreach (var emailAddress in emailAddressList)
                {
                    stringBuilder.AppendLine(emailAddress.Address);
                }
            }

            var postAddressList = contactLong.PostAddresses;
            // Each address adds five lines in the order country, province, city, street, postal
            // code.
            if (postAddressList != null && postAddressList.Count > 0)
            {
                foreach (var postAddress in postAddressList)
                {
                    stringBuilder.AppendLine(postAddress.Country);
                    stringBuilder.AppendLine(postAddress.Province);
                    stringBuilder.AppendLine(postAddress.City);
                    stringBuilder.AppendLine(postAddress.Street);
                    stringBuilder.AppendLine(postAddress.PostalCode);
                }
            }

            var phoneList = contactLong.PhoneNumbers;
            if (phoneList != null && phoneList.Count > 0)
            {
                // Each phone is written on one line: country code, a space, then area code and
                // number run together, and " x " plus the extension when there is one; for example
                // codes "1" and "555", number "1234567" and extension "89" give "1 5551234567 x 89
                // ".
                foreach (var phone in phoneList)
                {
                    stringBuilder.Append(phone.CountryCode);
                    stringBuilder.Append(" ");
                    stringBuilder.Append(phone.AreaCode);
                    stringBuilder.Append(phone.Number);
                    // A null, empty or whitespace-only extension is left out.
                    if(!String.IsNullOrWhiteSpace(phone.Extension))
                    {
                        stringBuilder.Append(" x ");
                        stringBuilder.Append(phone.Extension);
                        stringBuilder.Append(" ");
                    }
                    stringBuilder.AppendLine();
                }
            }

            // Custom values are added under the same null rules as the fields in LoadAll, but
            // every type is turned into text here instead of throwing.
            if (contactLong.Extension != null)
           {
                foreach (ContactMeta contactMeta in contactMetas)
               {
                   IndexFieldType fileType = IndexUtils.GetIndexFieldType(contactMeta.DataType);
                   object value = contactLong.Extension.Extensions[contactMeta.Name];
                   if (value != null)
                   {
                       // Date-like values are cast to DateTime, so a value of another runtime type
                       // throws and LoadAll drops the contact; Date and Time kinds keep only the
                       // date part or only the time part.
                       if (fileType == IndexFieldType.DateTime)
                            stringBuilder.AppendLine(Library.CommonLibrary.Format.formatISODateTime((DateTime)value));//generic for search
                       else if (fileType == IndexFieldType.Date)
                           stringBuilder.AppendLine(((DateTime)value).ToString("yyyy-MM-dd"));
                       else if (fileType == IndexFieldType.Time)
                           stringBuilder.AppendLine(((DateTime)value).ToString("HH:mm:ss"));
                       else
                         stringBuilder.AppendLine(value.ToString());//fields of int/long/float/double/file/boolean/string
                    }
               }
            }
            // The returned text always ends with a newline when at least one line was written.
            return stringBuilder.ToString();
        }

        /// <summary>
        /// One logger per class, named after ContactIndexDao and shared by all instances.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
