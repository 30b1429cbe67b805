/*
 * Maps contact, company, project and category rows, which share an owner id and an index-update
 * flag through IndexedEntity, plus user, entity-relation and sharing rows, and gives static
 * helpers that read them on an Access the caller supplies. A relation links two entities by type
 * name and id; LoadAllEntities reads relations in both directions, and CompanyOps builds on it to
 * find a contact's companies. The four sharing classes differ only in the entity type they pass to
 * EntitySharing.SharedUsers. The index helpers pass a table name to ItemIndexQueries, so each name
 * must match the table of its class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Entity
{
    /// <summary>An entity row that the search index follows by its CVindexUpdate flag.</summary>
    [Serializable]
    public abstract class IndexedEntity<T> : ObjectBase<T>, IIndexItem where T : IndexedEntity<T>
    {
        /// <summary>
        /// Stored as the enum name and starting as "None", so a new object reads as None before any
        /// load; a column value that DBIndexUpdateMethod lacks makes the getter throw.
        /// </summary>
        [Field("CVindexUpdate")] private string indexUpdate = DBIndexUpdateMethod.None.ToString();
        [Field("CVownerId")] public Guid OwnerId { get; set; }

        public DBIndexUpdateMethod IndexUpdate
        {
            get { return (DBIndexUpdateMethod)Enum.Parse(typeof(DBIndexUpdateMethod), indexUpdate); }
            set { indexUpdate = value.ToString(); }
        }
    }

    [Serializable]
    [Item("Contact")]
    public class Contact : IndexedEntity<Contact>
    {
        /// <summary>The user that this contact stands for (a system contact), if any.</summary>
        [Field("CVuserId")] public Guid UserId { get; set; }
        [Field("CVfirstName")] public string FirstName { get; set; }
        [Field("CVmiddleName")] public string MiddleName { get; set; }
        [Field("CVlastName")] public string LastName { get; set; }
        [Field("CVjobTitle")] public string JobTitle { get; set; }
        [Field("CVhomepage")] public string Homepage { get; set; }
        [Field("CVcomment")] public string Comment { get; set; }
        [Field("CVdateAdded")] public DateTime DateAdded { get; set; }
        [Field("CVlastModifiedDate")] public DateTime LastModifiedDate { get; set; }

        public override string ToString()
        {
            // Joins only the non-empty first and last names with one space and leaves out the
            // middle name: "Ann" and null give "Ann", and two empty names give "".
            return string.Join(" ", new[] { FirstName, LastName }.Where(s => !string.IsNullOrEmpty(s)));
        }
    }

    [Serializable]
    [Item("Company")]
    public class Company : IndexedEntity<Company>
    {
        [Field("CVcompanyName")] public string CompanyName { get; set; }
        [Field("CVisDisabled")] public bool IsDisabled { get; set; }
        [Field("CVhomepage")] public string Homepage { get; set; }
        [Field("CVcomment")] public string Comment { get; set; }
        [Field("CVcreatedOn")] public DateTime CreatedOn { get; set; }
        [Field("CVmodifiedOn")] public DateTime ModifiedOn { get; set; }
    }

    [Serializable]
    [Item("Project")]
    public class Project : IndexedEntity<Project>
    {
        [Field("CVname")] public string Name { get; set; }
        [Field("CVticketId")] public string TicketId { get; set; }
        [Field("CVcategoryId")] public Guid CategoryId { get; set; }
        [Field("CVpriority")] public Guid Priority { get; set; }
        [Field("CVstatus")] public Guid Status { get; set; }
        [Field("CVpercentComplete")] public int PercentComplete { get; set; }
        [Field("CVstartDate")] public DateTime StartDate { get; set; }
        [Field("CVdueDate")] public DateTime DueDate { get; set; }
        [Field("CVcomment")] public string Comment { get; set; }
        [Field("CVcreatedOn")] public DateTime CreatedOn { get; set; }
        [Field("CVmodifiedOn")] public DateTime ModifiedOn { get; set; }
    }

    [Serializable]
    [Item("Category")]
    public class Category : IndexedEntity<Category>
    {
        [Field("CVname")] public string Name { get; set; }
        [Field("CVpath")] public string Path { get; set; }
        [Field("CVcomment")] public string Comment { get; set; }
        [Field("CVcreatedOn")] public DateTime CreatedOn { get; set; }
        [Field("CVmodifiedOn")] public DateTime ModifiedOn { get; set; }
    }

    /// <summary>A user of the system (table Users).</summary>
    [Serializable]
    [Item("Users")]
    public class User : ObjectBase<User>
    {
        [Field("CVfirstName")] public string FirstName { get; set; }
        [Field("CVlastName")] public string LastName { get; set; }

        /// <summary>
        /// Trim removes the space left by a missing name: "Ann" and null give "Ann ", trimmed to
        /// "Ann"; both null give "".
        /// </summary>
        public override string ToString() { return (FirstName + " " + LastName).Trim(); }
    }

    public static class UserOps
    {
        /// <summary>The user with this id, or null; removed users only when includeRemoved.</summary>
        public static User UserFromUserId(Access access, Guid userId, bool includeRemoved)
        {
            // A missing row stays null, and a removed user is also turned into null unless
            // includeRemoved is true.
            User user = EntityDao<User>.Read(access, userId);
            return user != null && (includeRemoved || !user.IsRemoved) ? user : null;
        }
    }

    /// <summary>A link from one entity (left) to another (right), e.g. a contact's company.</summary>
    [Serializable]
    [Item("EntityRelation")]
    public class EntityRelation : ObjectBase<EntityRelation>
    {
        /// <summary>
        /// The end types and the relation type are stored by enum name; the properties below parse
        /// them on every read and throw on a name the enum lacks.
        /// </summary>
        [Field("CVleftType")] private string leftType;
        [Field("CVleftId")] private Guid leftId;
        [Field("CVrightType")] private string rightType;
        [Field("CVrightId")] private Guid rightId;
        [Field("CVrelationType")] private string relationType;

        public EntityRelation() { }

        /// <summary>
        /// Both ends must be non-null; only their types and ids are kept, not the objects.
        /// </summary>
        public EntityRelation(EntityBase left, EntityBase right, EntityRelationType type)
        {
            leftType = left.EntityType.ToString();
            leftId = left.Id;
            rightType = right.EntityType.ToString();
            rightId = right.Id;
            relationType = type.ToString();
        }

        /// <summary>
        /// Each read builds a new EntityBase from the stored type and id.
        /// </summary>
        public EntityBase Left { get { return new EntityBase((EntityType)Enum.Parse(typeof(EntityType), leftType), leftId); } }
        public EntityBase Right { get { return new EntityBase((EntityType)Enum.Parse(typeof(EntityType), rightType), rightId); } }
        public EntityRelationType RelationType { get { return (EntityRelationType)Enum.Parse(typeof(EntityRelationType), relationType); } }
    }

    public static class EntityRelationOps
    {
        /// <summary>The entities at the other end of an entity's links: Referrer those that link to it,
        /// Reference those it links to, Associate/Primary the links of that kind, All every link.</summary>
        public static IList<EntityBase> LoadAllEntities(Access access, EntityType entityType, Guid entityId, EntityRelationType relationType)
        {
            // A row matches when it is not removed and has the entity at either end; the type is
            // compared by enum name because the columns store it that way.
            Parameters parameters = new Parameters();
            parameters.Add("@type", entityType.ToString());
            parameters.Add("@id", entityId);
            EntityBase me = new EntityBase(entityType, entityId);
            var result = new List<EntityBase>();
            foreach (EntityRelation relation in EntityDao<EntityRelation>.LoadAll(access,
                "SELECT * FROM EntityRelation WHERE CVisRemoved=0 AND ((CVleftType=@type AND CVleftId=@id) OR (CVrightType=@type AND CVrightId=@id))", parameters))
            {
                // isLeft is true when the entity is the left end, so the other end is the right
                // one; a link from an entity to itself counts as left and returns the entity
                // itself.
                bool isLeft = relation.Left.Equals(me);
                EntityBase other = isLeft ? relation.Right : relation.Left;
                // All keeps every link, Referrer those where the entity is on the right, Reference
                // those where it is on the left, and any other value those whose stored type
                // equals it. Example: contact C as left end of company K with type Primary gives K
                // for All, Reference and Primary, and nothing for Referrer; two such links give K
                // twice.
                if (relationType == EntityRelationType.All
                    || (relationType == EntityRelationType.Referrer && !isLeft)
                    || (relationType == EntityRelationType.Reference && isLeft)
                    || relation.RelationType == relationType)
                    result.Add(other);
            }
            // The order follows the rows as the database returns them, since the query has no
            // ORDER BY.
            return result;
        }
    }

    /// <summary>Users that an entity is shared to (table SharedEntity, which the offline sync reads too).</summary>
    [Serializable]
    [Item("SharedEntity")]
    public class EntitySharing : ObjectBase<EntitySharing>
    {
        [Field("CVentityType")] private string entityType;
        [Field("CVentityId")] public Guid EntityId { get; set; }
        [Field("CVuserId")] public Guid UserId { get; set; }
        public EntityType EntityType { get { return (EntityType)Enum.Parse(typeof(EntityType), entityType); } set { entityType = value.ToString(); } }

        /// <summary>
        /// One user id per non-removed sharing row, so two rows for the same user give that id
        /// twice.
        /// </summary>
        internal static IList<Guid> SharedUsers(Access access, EntityType entityType, Guid entityId)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@entityType", entityType.ToString());
            parameters.Add("@entityId", entityId);
            return EntityDao.LoadAll<Guid>(access,
                "SELECT CVuserId FROM SharedEntity WHERE CVentityType=@entityType AND CVentityId=@entityId AND CVisRemoved=0", parameters);
        }
    }

    /// <summary>
    /// Each sharing class fixes the entity type and passes the id on unchanged.
    /// </summary>
    public static class ContactSharingOps
    {
        public static IList<Guid> GetContactSharedUsers(Access access, Guid contactId) { return EntitySharing.SharedUsers(access, EntityType.Contact, contactId); }
    }

    public static class CompanySharingOps
    {
        public static IList<Guid> GetCompanySharedUsers(Access access, Guid companyId) { return EntitySharing.SharedUsers(access, EntityType.Company, companyId); }
    }

    public static class CategorySharingOps
    {
        public static IList<Guid> GetCategorySharedUsers(Access access, Guid categoryId) { return EntitySharing.SharedUsers(access, EntityType.Category, categoryId); }
    }

    public static class ProjectSharingOps
    {
        public static IList<Guid> GetProjectSharedToUsers(Access access, Guid projectId) { return EntitySharing.SharedUsers(access, EntityType.Project, projectId); }
    }

    public static class ContactOps
    {
        public static IList<Guid> LoadAllRequiredIndexContactIds(Access access, DBIndexUpdateMethod indexUpdate) { return ItemIndexQueries.Ids(access, "Contact", indexUpdate); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Contact", id); }

        /// <summary>The contact that stands for a user, or null.</summary>
        public static Contact ReadSystemContactByUserId(Access access, Guid userId)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@userId", userId);
            // The query has no ORDER BY, so when several non-removed contacts carry the same user
            // id, the one returned is whichever the database gives first.
            return EntityDao<Contact>.LoadAll(access, "SELECT * FROM Contact WHERE CVuserId=@userId AND CVisRemoved=0", parameters).FirstOrDefault();
        }
    }

    public static class CompanyOps
    {
        public static IList<Guid> LoadAllRequiredIndexCompanyIds(Access access, DBIndexUpdateMethod indexUpdate) { return ItemIndexQueries.Ids(access, "Company", indexUpdate); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Company", id); }

        /// <summary>The name of the first company linked to a contact, or null.</summary>
        public static string ReadCompanyNameFromContactId(Access access, Guid contactId)
        {
            // The first name in the order ReadCompanyNames gives, which follows the relation rows
            // as returned; null when the contact has no linked company that could be read.
            return ReadCompanyNames(access, contactId).FirstOrDefault();
        }

        internal static IList<string> ReadCompanyNames(Access access, Guid contactId)
        {
            // Takes links of every kind in both directions, keeps the ends that are companies,
            // reads each company with its own query, drops those that Read returns as null and
            // returns the remaining names.
            return EntityRelationOps.LoadAllEntities(access, EntityType.Contact, contactId, EntityRelationType.All)
                .Where(e => e.EntityType == EntityType.Company)
                .Select(e => EntityDao<Company>.Read(access, e.Id)).Where(c => c != null).Select(c => c.CompanyName).ToList();
        }
    }

    public static class ProjectOps
    {
        public static IList<Guid> LoadAllRequiredIndexProjectIds(Access access, DBIndexUpdateMethod indexUpdate) { return ItemIndexQueries.Ids(access, "Project", indexUpdate); }

        /// <summary>
        /// Unlike the other project queries, this one asks for removed rows and passes only the
        /// table name.
        /// </summary>
        public static IList<Guid> LoadAllRequiredDeletedProjects(Access access) { return ItemIndexQueries.RemovedIds(access, "Project"); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Project", id); }
    }

    public static class CategoryOps
    {
        public static IList<Category> LoadAllRequiredIndexCategories(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // Categories come back as whole rows for the index, where the contact, company and
            // project queries return only ids.
            return ItemIndexQueries.ForIndex<Category>(access, "SELECT * FROM Category T", indexUpdate);
        }

        public static IList<Guid> LoadAllRequiredDeletedCategories(Access access) { return ItemIndexQueries.RemovedIds(access, "Category"); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Category", id); }
    }
}

namespace PELDEBEX.ServerCluster.Entity
{
    /// <summary>A company's id and name, as company lists show it.</summary>
    [System.Serializable]
    public class CompanyShort
    {
        public System.Guid CompanyId { get; set; }
        public string CompanyName { get; set; }
    }
}
