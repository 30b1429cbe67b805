/*
 * Turns company rows that the database flags for indexing into IndexInfo records made of named
 * search fields. LoadAll opens one Access and loads the company metadata definitions once. For
 * each flagged id it reads the full company and asks IPermissionDao for a permission string. With
 * a permission it builds the record from contact details, GetContent text, GetRelations links and
 * custom extension values; with none it calls UpdateIndexFields instead. GetRelations and
 * UpdateIndexFields each open their own Access, and any failure while handling one company is
 * logged at debug level and leaves that company out of the result.
 */
namespace PELDEBEX.ServerCluster.Index
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text;

    using Client;

    using Common;

    using Database;

    using Entity;

    using Extension;

    using log4net;

    using MetaData;

    using Search;

    public class CompanyIndexDao : IndexDao
    {
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Supplies the custom field definitions whose values are read from each company's
        /// Extension, both as separate fields and as part of the Content text.
        /// </summary>
        private readonly ICompanyMetaDao m_companyMetaDao;
        private readonly IPermissionDao m_permissionDao;
        public CompanyIndexDao(IPermissionDao permissionDao, ICompanyMetaDao companyMetaDao)
        {
            m_permissionDao = permissionDao;
            m_companyMetaDao = companyMetaDao;
        }
        protected override ResultType Type
        {
            get
            {
                return ResultType.Company;
            }
        }

        /// <summary>
        /// Ids of companies flagged with DBIndexUpdateMethod.Deleted; unlike LoadAll it reads no
        /// company data and builds no fields.
        /// </summary>
        public override IList<Guid> LoadAllDeleteIds()
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                return Entity.CompanyOps.LoadAllRequiredIndexCompanyIds(access, DBIndexUpdateMethod.Deleted);
            }
        }

        public override IList<IndexInfo> LoadAll(DBIndexUpdateMethod indexUpdate)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                var result = new List<IndexInfo>();
                // Loaded once per call and shared by every company in the loop below, for the
                // extension fields and for GetContent alike.
                IList<CompanyMeta> companyMetas = m_companyMetaDao.LoadAll(false);
                // The indexUpdate argument picks which flagged ids come back, just as
                // LoadAllDeleteIds passes Deleted.
                IEnumerable<Guid> companyIds = Entity.CompanyOps.LoadAllRequiredIndexCompanyIds(access, indexUpdate);
                foreach (Guid companyId in companyIds)
                {
                    // The try covers a single company, so a failed read, permission lookup,
                    // DateTime cast or unknown field type drops only that company and the loop
                    // continues.
                    try
                    {
                        CompanyLong companyLong = Client.CompanyOps.Read(access, companyId);
                        // A null or empty permission means the company gets no IndexInfo; the else
                        // branch calls UpdateIndexFields for it instead.
                        string permission = m_permissionDao.GetPermission(EntityType.Company, companyId, companyLong.Company.OwnerId);
                        if (!string.IsNullOrEmpty(permission))
                        {
                            var indexInfo = new IndexInfo();

                            string emailAddress = IndexUtils.GetEmailAddress(companyLong.EmailAddresses);
                            string phoneNumber = IndexUtils.GetPhoneNumbers(companyLong.PhoneNumbers);
                            string postAddress = IndexUtils.GetPostAddresses(companyLong.PostAddresses);

                            // Besides the combined phone and address strings above, the individual
                            // parts are indexed as separate fields, taken through IndexUtils from
                            // the same lists.
                            string countryCode = IndexUtils.GetCountryCode(companyLong.PhoneNumbers);
                            string areaCode = IndexUtils.GetAreaCode(companyLong.PhoneNumbers);
                            string localNumber = IndexUtils.GetNumber(companyLong.PhoneNumbers);
                            string extension = IndexUtils.GetExtension(companyLong.PhoneNumbers);
                            string street = IndexUtils.GetStreet(companyLong.PostAddresses);
                            string city = IndexUtils.GetCity(companyLong.PostAddresses);
                            string state = IndexUtils.GetState(companyLong.PostAddresses);
                            string country = IndexUtils.GetCountry(companyLong.PostAddresses);
                            string zipCode = IndexUtils.GetZipCode(companyLong.PostAddresses);

                            string content = GetContent(companyLong, companyMetas);
                            string relations = GetRelations(companyId);
                            
                            indexInfo.Fields.Add(new IndexField("Id", companyId, IndexFieldType.String, IndexType.NotAnalyzed));
                            indexInfo.Fields.Add(new IndexField("Name", companyLong.Company.CompanyName, IndexFieldType.String, IndexType.Analyzed));
                            // Lower-cased copy of the name used for sorting; a null name stays
                            // null rather than throwing on ToLower.
                            indexInfo.Fields.Add(new IndexField("NameSort", companyLong.Company.CompanyName == null ? null : companyLong.Company.CompanyName.ToLower(), IndexFieldType.String, IndexType.NotAnalyzed, false));

                            indexInfo.Fields.Add(new IndexField("EmailAddress", emailAddress, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("PhoneNumber", phoneNumber, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("PostAddress", postAddress, IndexFieldType.String, IndexType.Analyzed));

                            indexInfo.Fields.Add(new IndexField("CountryCode", countryCode, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("AreaCode", areaCode, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("LocalNumber", localNumber, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("Extension", extension, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("Street", street, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("City", city, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("State", state, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("Country", country, IndexFieldType.String, IndexType.Analyzed));
                            indexInfo.Fields.Add(new IndexField("ZipCode", zipCode, IndexFieldType.String, IndexType.Analyzed));

                            indexInfo.Fields.Add(new IndexField("HomePage", companyLong.Company.Homepage, IndexFieldType.String, IndexType.Analyzed));
                            // The comment is trimmed before indexing, and a null comment stays
                            // null.
                            indexInfo.Fields.Add(new IndexField("Comment", companyLong.Company.Comment == null ? null : companyLong.Company.Comment.Trim(), IndexFieldType.String, IndexType.Analyzed));

                            indexInfo.Fields.Add(new IndexField("DateAdded", companyLong.Company.CreatedOn, IndexFieldType.DateTime, IndexType.NotAnalyzed));
                            indexInfo.Fields.Add(new IndexField("DateModified", companyLong.Company.ModifiedOn, IndexFieldType.DateTime, IndexType.NotAnalyzed));
                            indexInfo.Fields.Add(new IndexField("CreatedBy", IndexUtils.GetCreator(companyLong.Company.OwnerId), IndexFieldType.String, IndexType.Analyzed));

                            indexInfo.Fields.Add(new IndexField("Relations", relations, IndexFieldType.String, IndexType.Analyzed, false));
                            indexInfo.Fields.Add(new IndexField("Permission", permission, IndexFieldType.String, IndexType.Analyzed, false));

                            indexInfo.Fields.Add(new IndexField("Content", content, IndexFieldType.String, IndexType.Analyzed, false));

                            // Custom fields are added only when the company has an Extension; each
                            // metadata definition adds a field named after it when its stored
                            // value is non-null.
                            if (companyLong.Extension != null)
                            {
                                foreach (CompanyMeta companyMeta in companyMetas)
                                {
                                    IndexFieldType fieldType = IndexUtils.GetIndexFieldType(companyMeta.DataType);
                                    object value = companyLong.Extension.Extensions[companyMeta.Name];
                                    if (value != null)
                                    {
                                        // Numeric and date-time kinds are stored unanalyzed and
                                        // strings analyzed; any other value throws, which the
                                        // catch below turns into skipping the whole company.
                                        switch (fieldType)
                                        {
                                            case IndexFieldType.Int:
                                            case IndexFieldType.Long:
                                            case IndexFieldType.Float:
                                            case IndexFieldType.Double:
                                            case IndexFieldType.Date:
                                            case IndexFieldType.Time:
                                            case IndexFieldType.DateTime:
                                                indexInfo.Fields.Add(new IndexField(companyMeta.Name, value, fieldType, IndexType.NotAnalyzed));
                                                break;
                                            case IndexFieldType.String:
                                                indexInfo.Fields.Add(new IndexField(companyMeta.Name, value, fieldType, IndexType.Analyzed));
                                                break;
                                            default:
                                                throw new ArgumentOutOfRangeException();
                                        }
                                    }
                                }

                            }

                            result.Add(indexInfo);
                        }
                        else
                        {
                            // No IndexInfo is added here, so the company is absent from the
                            // returned list.
                            UpdateIndexFields(companyId);
                        }
                    }
                    catch(Exception exception)
                    {
                        // Logged at debug level only and not rethrown, so callers simply receive a
                        // shorter list.
                        m_logger.Debug("Read company from database error!", exception);
                    }

                    // Called once per id whether the company was indexed, skipped or failed.
                    Sleep();
                }

                return result;
            }
        }

        /// <summary>
        /// Builds one line per linked entity, with type and Id written back to back and no
        /// separator; a Note with id g gives "Note" followed by the text of g. Referrer links skip
        /// contacts, while every Reference link is included. Opens its own Access, separate from
        /// the one LoadAll holds.
        /// </summary>
        private string GetRelations(Guid companyId)
        {
            var result = new StringBuilder();
            using (var access = Access.NewAccess("CompanyIndexDao"))
            {
                IList<EntityBase> relations = EntityRelationOps.LoadAllEntities(access, EntityType.Company,companyId, EntityRelationType.Referrer);
                foreach (EntityBase relation in relations)
                {
                    EntityBase entityBase = relation;
                    if (entityBase.EntityType != EntityType.Contact)
                        result.AppendLine(string.Format("{0}{1}",entityBase.EntityType, entityBase.Id));
                }

                IList<EntityBase> children = EntityRelationOps.LoadAllEntities(access, EntityType.Company,companyId, EntityRelationType.Reference);
                foreach (EntityBase child in children)
                {
                    EntityBase entityBase = child;
                    result.AppendLine(string.Format("{0}{1}", entityBase.EntityType, entityBase.Id));
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Opens a fresh Access for this single update; LoadAll calls it for companies that get no
        /// permission string.
        /// </summary>
        public override void UpdateIndexFields(Guid entityId)
        {
            using (Access access = Access.NewAccess("IndexDao"))
            {
                Entity.CompanyOps.UpdateIndexField(access, entityId);
            }
        }
        /// <summary>
        /// Free text for the Content field, one line per value, so null strings still add empty
        /// lines. The order is company name, comment and homepage, IM accounts when present,
        /// emails, post addresses, phone numbers, and then the non-null extension values.
        /// </summary>
        private static string GetContent(CompanyLong companyLong, IEnumerable<CompanyMeta> companyMetas)
        {
            var sb = new StringBuilder();

            Company company = companyLong.Company;
            sb.AppendLine(company.CompanyName);
            sb.AppendLine(company.Comment);
            sb.AppendLine(company.Homepage);

            if (companyLong.IMAccount != null)
            {
                sb.AppendLine(companyLong.IMAccount.Icq);
                sb.AppendLine(companyLong.IMAccount.Msn);
                sb.AppendLine(companyLong.IMAccount.Yahoo);
                sb.AppendLine(companyLong.IMAccount.Skype);
                sb.AppendLine(companyLong.IMAccount.Facebook);
                sb.AppendLine(companyLong.IMAccount.Twitter);
                sb.AppendLine(companyLong.IMAccount.LinkedIn);
                sb.AppendLine(companyLong.IMAccount.GooglePlus);
            }

            var emailAddresses = companyLong.EmailAddresses;
            if (emailAddresses != null && emailAddresses.Count > 0)
            {
                foreach (var emailAddress in emailAddresses)
                {
                    sb.AppendLine(emailAddress.Address);
                }
            }
            var postAddresses = companyLong.PostAddresses;
            if (postAddresses != null && postAddresses.Count > 0)
            {
                foreach (var postAddress in postAddresses)
                {
                    sb.AppendLine(postAddress.Country);
                    sb.AppendLine(postAddress.Province);
                    sb.AppendLine(postAddress.City);
                    sb.AppendLine(postAddress.Street);
                    sb.AppendLine(postAddress.PostalCode);
                }
            }
            var phoneNumbers = companyLong.PhoneNumbers;
            if (phoneNumbers != null && phoneNumbers.Count > 0)
            {
                foreach (var phoneNumber in phoneNumbers)
                {
                    // Each phone line is the country code, a space, then area code and number with
                    // no gap, plus " x " and the extension when that is not blank; 1, 555, 1234567
                    // and 12 give "1 5551234567 x 12 ".
                    sb.Append(phoneNumber.CountryCode);
                    sb.Append(" ");
                    sb.Append(phoneNumber.AreaCode);
                    sb.Append(phoneNumber.Number);
                    if (!string.IsNullOrWhiteSpace(phoneNumber.Extension))
                    {
                        sb.Append(" x ");
                        sb.Append(phoneNumber.Extension);
                        sb.Append(" ");
                    }
                    sb.AppendLine();
                }
            }

            if (companyLong.Extension != null)
            {
                foreach (var companyMeta in companyMetas)
                {
                    IndexFieldType fieldType = IndexUtils.GetIndexFieldType(companyMeta.DataType);
                    object value = companyLong.Extension.Extensions[companyMeta.Name];
                    if (value != null)
                    {
                        // DateTime values use the library ISO formatter, Date uses yyyy-MM-dd and
                        // Time uses HH:mm:ss. These kinds require the stored value to be a
                        // DateTime, or the cast throws and LoadAll's catch skips the company.
                        // Every other kind uses ToString.
                        if (fieldType == IndexFieldType.DateTime)
                            sb.AppendLine(Library.CommonLibrary.Format.formatISODateTime((DateTime)value));
                        else if (fieldType == IndexFieldType.Date)
                            sb.AppendLine(((DateTime)value).ToString("yyyy-MM-dd"));
                        else if (fieldType == IndexFieldType.Time)
                            sb.AppendLine(((DateTime)value).ToString("HH:mm:ss"));
                        else sb.AppendLine(value.ToString());
                    }
                }

            }
            return sb.ToString();
        }
    }
}
