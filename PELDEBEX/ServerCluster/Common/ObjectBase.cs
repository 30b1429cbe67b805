using System;

namespace PELDEBEX.ServerCluster.Common
{
    /// <summary>The header every stored row carries: id, version, timestamp and the soft-delete flag.</summary>
    public interface IObjectBase
    {
        Guid Id { get; set; }
        int Version { get; set; }
        DateTime Timestamp { get; set; }
        bool IsRemoved { get; set; }
    }

    /// <summary>Names the table that a class is stored in.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ItemAttribute : Attribute
    {
        /// <summary>Stored in the table named like the class.</summary>
        public ItemAttribute() { }

        public ItemAttribute(string name) { Name = name; }
        public string Name { get; private set; }
    }

    /// <summary>Names the column that a property or field is stored in.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class FieldAttribute : Attribute
    {
        public FieldAttribute(string columnName) { ColumnName = columnName; }
        public string ColumnName { get; private set; }
    }

    [Serializable]
    [Item("ObjectBase")]
    public class ObjectBase : IObjectBase
    {
        private Guid id;
        private int version;
        private DateTime timestamp;
        private bool isRemoved;

        [Field("CVid")]
        public Guid Id { get { return id; } set { id = value; } }

        [Field("CVversion")]
        public int Version { get { return version; } set { version = value; } }

        [Field("CVtimestamp")]
        public DateTime Timestamp { get { return timestamp; } set { timestamp = value; } }

        [Field("CVisRemoved")]
        public bool IsRemoved { get { return isRemoved; } set { isRemoved = value; } }
    }

    [Serializable]
    public class ObjectBase<T> : ObjectBase where T : ObjectBase<T>
    {
    }

    /// <summary>An item (fax, e-mail, call...) named by its id.</summary>
    public interface IGenericItem
    {
        Guid ItemId { get; }
    }

    /// <summary>The header of a row as offline sync compares it.</summary>
    [Serializable]
    [Item("ObjectSyncHeader")]
    public class ObjectSyncHeader : ObjectBase, Sync.ISyncHeader
    {
        // Header lists hold only rows changed since the last sync; a row on both sides pairs by its id.
        object Sync.ISyncHeader.SyncKey { get { return Id; } }
        bool Sync.ISyncHeader.IsSyncLinked { get { return false; } }
        bool Sync.ISyncHeader.IsSyncChanged { get { return true; } }
        bool Sync.ISyncHeader.IsSyncDeleted { get { return IsRemoved; } }
        DateTime Sync.ISyncHeader.SyncTime { get { return Timestamp; } }
    }

    /// <summary>The source and destination headers of one row.</summary>
    [Serializable]
    public class ObjectSyncHeaderPair : Sync.ISyncHeaderPair<ObjectSyncHeader, ObjectSyncHeader>
    {
        public ObjectSyncHeaderPair(ObjectSyncHeader headerSrc, ObjectSyncHeader headerDest)
        {
            HeaderSrc = headerSrc;
            HeaderDest = headerDest;
        }

        public ObjectSyncHeader HeaderSrc { get; set; }
        public ObjectSyncHeader HeaderDest { get; set; }
    }

    /// <summary>
    /// How a row's search index entry must change; stored by name in CVindexUpdate. A row written
    /// new waits as Normal (its document is added), a row changed as MergeWriter (its old document
    /// is replaced); the names that the writers use stand for the same values.
    /// </summary>
    public enum DBIndexUpdateMethod
    {
        Normal,
        None = Normal,
        Insert = Normal,
        MergeWriter,
        UpdateOrInsert = MergeWriter,
        Update = MergeWriter,
        Delete,
        Deleted,
        Deleting,
        ModifiedTime,
        RequireFullIndexUpdate,
        UpdatedInDB
    }

    /// <summary>A row that the search index follows.</summary>
    public interface IIndexItem
    {
        DBIndexUpdateMethod IndexUpdate { get; set; }
    }
}
