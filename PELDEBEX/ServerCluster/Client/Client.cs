/*
 * Assembles full records of contacts, companies and projects. It reads the main entity, then its
 * property rows (email addresses, phone numbers, postal addresses, IM accounts) and its extension
 * data, each with a separate query on the same Access. Properties.Of is the shared reader for the
 * property tables, which are keyed by CVentityId. Every call runs fresh queries; nothing is cached
 * between calls.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>A contact with its addresses, numbers, accounts and custom fields.</summary>
    [Serializable]
    public class ContactLong
    {
        public Contact Contact { get; set; }
        public IList<EmailAddress> EmailAddresses { get; set; }
        public IList<PhoneNumber> PhoneNumbers { get; set; }
        public IList<PostAddress> PostAddresses { get; set; }
        /// <summary>
        /// Holds a single account, the first row found; see Read.
        /// </summary>
        public IMAccount IMAccount { get; set; }
        public ContactExtension Extension { get; set; }
    }

    [Serializable]
    public class CompanyLong
    {
        public Company Company { get; set; }
        public IList<EmailAddress> EmailAddresses { get; set; }
        public IList<PhoneNumber> PhoneNumbers { get; set; }
        public IList<PostAddress> PostAddresses { get; set; }
        public IMAccount IMAccount { get; set; }
        public CompanyExtension Extension { get; set; }
    }

    [Serializable]
    public class ProjectLong
    {
        public Project Project { get; set; }
        public ProjectExtension Extension { get; set; }
    }

    internal static class Properties
    {
        /// <summary>The rows of property table T that belong to an entity.</summary>
        internal static IList<T> Of<T>(Access access, Guid entityId) where T : class, Common.IObjectBase
        {
            // The table name is the class name of T, not its [Item] name, so this reads only
            // property classes whose table is named after the class. Removed rows are skipped.
            Parameters parameters = new Parameters();
            parameters.Add("@entityId", entityId);
            return EntityDao<T>.LoadAll(access, string.Format("SELECT * FROM [{0}] WHERE CVentityId=@entityId AND CVisRemoved=0", typeof(T).Name), parameters);
        }
    }

    public static class ContactOps
    {
        public static ContactLong Read(Access access, Guid id)
        {
            // Loaded before the initializer so that it can take the first row, or null when there
            // are none. The query has no ORDER BY, so with several rows the kept one is whichever
            // the database returns first.
            IList<IMAccount> accounts = Properties.Of<IMAccount>(access, id);
            return new ContactLong
            {
                Contact = EntityDao<Contact>.Read(access, id),
                EmailAddresses = Properties.Of<EmailAddress>(access, id),
                PhoneNumbers = Properties.Of<PhoneNumber>(access, id),
                PostAddresses = Properties.Of<PostAddress>(access, id),
                IMAccount = accounts.Count > 0 ? accounts[0] : null,
                Extension = ExtensionDaoFactory.ContactExtensionDao.Load(access, id)
            };
        }

        /// <summary>The names of the companies that a contact is linked to.</summary>
        public static IList<string> ReadRelatedCompanyNames(Access access, Guid contactId)
        {
            // Qualified with Entity because CompanyOps alone would bind to the CompanyOps of this
            // namespace.
            return Entity.CompanyOps.ReadCompanyNames(access, contactId);
        }
    }

    public static class CompanyOps
    {
        /// <summary>
        /// Same steps as ContactOps.Read, with the company extension loader.
        /// </summary>
        public static CompanyLong Read(Access access, Guid id)
        {
            IList<IMAccount> accounts = Properties.Of<IMAccount>(access, id);
            return new CompanyLong
            {
                Company = EntityDao<Company>.Read(access, id),
                EmailAddresses = Properties.Of<EmailAddress>(access, id),
                PhoneNumbers = Properties.Of<PhoneNumber>(access, id),
                PostAddresses = Properties.Of<PostAddress>(access, id),
                IMAccount = accounts.Count > 0 ? accounts[0] : null,
                Extension = ExtensionDaoFactory.CompanyExtensionDao.Load(access, id)
            };
        }
    }

    public static class ProjectOps
    {
        public static ProjectLong Read(Access access, Guid id)
        {
            // Reads only the project and its extension; no property rows are loaded for projects.
            return new ProjectLong { Project = EntityDao<Project>.Read(access, id), Extension = ExtensionDaoFactory.ProjectExtensionDao.Load(access, id) };
        }
    }
}
