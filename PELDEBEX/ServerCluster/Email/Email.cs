/*
 * Maps the rows that the search index reads for e-mails and for bulk e-mail recipients, and wraps
 * the queries that fetch those rows, list ids awaiting indexing and mark an item indexed. Every
 * query goes through ItemIndexQueries with a table name, so "Email" and "BulkEmailSent" must match
 * real tables. EmailOps runs on an Access the caller owns. BulkEmailSentOps opens and disposes its
 * own Access in each instance method, while its static id query takes the caller's.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Email
{
    public enum Importance { Low, Normal, High }

    /// <summary>An e-mail account (the search index only names the type).</summary>
    [Serializable]
    public partial class Account
    {
    }

    /// <summary>The columns of an e-mail that the search index reads.</summary>
    [Serializable]
    [Item("EmailIndex")]
    public class EmailIndex : ItemIndexRow
    {
        [Field("CVsubject")] public string Subject { get; set; }
        [Field("CVfrom")] public string From { get; set; }
        [Field("CVfromName")] public string FromName { get; set; }
        [Field("CVto")] public string To { get; set; }
        [Field("CVtoName")] public string ToName { get; set; }
        [Field("CVsentOn")] public DateTime SentOn { get; set; }
        [Field("CVimportance")] public string Importance { get; set; }
        [Field("CVsize")] public long Size { get; set; }
        [Field("CVhasAttachment")] public bool HasAttachment { get; set; }
    }

    public static partial class EmailOps
    {
        public static IList<EmailIndex> GetEmailsForIndex(Access access, DBIndexUpdateMethod indexUpdate)
        {
            // The select list uses the alias T, so the FROM clause that ItemIndexQueries.From
            // builds for "Email" and CVbinaryFileId must name the Email table T; FileColumns adds
            // the binary file's columns after the e-mail's own.
            return ItemIndexQueries.ForIndex<EmailIndex>(access, "SELECT T.*, " + ItemIndexQueries.FileColumns + " " + ItemIndexQueries.From("Email", "CVbinaryFileId"), indexUpdate);
        }

        /// <summary>
        /// The item type goes in as the name of ItemType.Email; the bulk e-mail query passes null
        /// in that place.
        /// </summary>
        public static IList<Guid> GetAllRequireIndexEmailIdsQuery(Access access) { return ItemIndexQueries.RequireIndexIds(access, "Email", ItemType.Email.ToString()); }

        public static void UpdateIndexField(Access access, Guid id) { ItemIndexQueries.Indexed(access, "Email", id); }
    }

    /// <summary>One recipient (entity) of a bulk e-mail sent to a filter, category or project.</summary>
    [Serializable]
    [Item("BulkEmailSentIndex")]
    public class BulkEmailSentIndex
    {
        /// <summary>
        /// Both entity types are stored by enum name and parsed by the properties below, so a null
        /// column or a name that EntityType lacks makes the getter throw.
        /// </summary>
        [Field("CVbulkEmailEntityType")] private string bulkEmailEntityType;
        [Field("CVentityType")] private string entityType;

        [Field("CVid")] public Guid Id { get; set; }
        [Field("CVtimestamp")] public DateTime Timestamp { get; set; }
        [Field("CVbulkEmailLabel")] public string BulkEmailLabel { get; set; }
        [Field("CVbulkEmailEntityId")] public Guid BulkEmailEntityId { get; set; }
        [Field("CVentityId")] public Guid EntityId { get; set; }
        [Field("CVemailId")] public Guid EmailId { get; set; }
        [Field("CVisSendOut")] public bool IsSendOut { get; set; }
        [Field("CVisRead")] public bool IsRead { get; set; }
        [Field("CVisReply")] public bool IsReply { get; set; }

        /// <summary>
        /// Setting EntityType.Contact stores "Contact", which the getter parses back.
        /// </summary>
        public EntityType BulkEmailEntityType { get { return (EntityType)Enum.Parse(typeof(EntityType), bulkEmailEntityType); } set { bulkEmailEntityType = value.ToString(); } }
        public EntityType EntityType { get { return (EntityType)Enum.Parse(typeof(EntityType), entityType); } set { entityType = value.ToString(); } }
    }

    public interface IBulkEmailSentOps
    {
        IList<BulkEmailSentIndex> GetBulkEmailSentsForIndex(DBIndexUpdateMethod indexUpdate);
        void UpdateIndexField(Guid id);
    }

    public class BulkEmailSentOps : IBulkEmailSentOps
    {
        public IList<BulkEmailSentIndex> GetBulkEmailSentsForIndex(DBIndexUpdateMethod indexUpdate)
        {
            // The query runs while the Access is open; the using block disposes it when the method
            // returns or the query throws.
            using (Access access = Access.NewAccess("BulkEmailSentOps"))
                return ItemIndexQueries.ForIndex<BulkEmailSentIndex>(access, "SELECT * FROM BulkEmailSent T", indexUpdate);
        }

        public void UpdateIndexField(Guid id)
        {
            using (Access access = Access.NewAccess("BulkEmailSentOps"))
                ItemIndexQueries.Indexed(access, "BulkEmailSent", id);
        }

        /// <summary>
        /// Unlike the instance methods, this one runs on the caller's Access and passes no item
        /// type.
        /// </summary>
        public static IList<Guid> GetAllRequireBulkEmailSentIds(Access access) { return ItemIndexQueries.RequireIndexIds(access, "BulkEmailSent", null); }
    }
}
