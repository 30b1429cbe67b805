/*
 * Defines the shared vocabulary of entity and item kinds and the link rows between them. The enums
 * are written to the database as member names and read back with Enum.Parse, so the alias members
 * let other spellings parse to the same values. EntityBase compares entities by type and id.
 * ItemRelation ties an item (right) to an entity (left) with a direction, and ItemNew keeps one
 * user's known and read state of an item. ItemRelationOps inserts relations and queries them by
 * item, skipping soft-removed rows.
 */
using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Common
{
    /// <summary>The kinds of entity that items relate to; stored by name.</summary>
    public enum EntityType
    {
        /// <summary>
        /// Values run from 0 here to 15 at Staff; the aliases below reuse these values and add
        /// none.
        /// </summary>
        Empty,
        Contact,
        Company,
        Project,
        Category,
        User,
        Users,
        Account,
        Campaign,
        Email,
        Filter,
        Group,
        Opportunity,
        PlanOfCare,
        Service,
        Staff,
        /// <summary>
        /// Enum.Parse is case-sensitive by default, so "COMPANY" needs a member of its own to read
        /// back as Company's value.
        /// </summary>
        COMPANY = Company,
        CONTACT = Contact,
        USER = User,
        /// <summary>
        /// Person is a third name for Contact's value.
        /// </summary>
        Person = Contact
    }

    /// <summary>How two entities are related; stored by name.</summary>
    public enum EntityRelationType
    {
        Empty,
        All,
        Associate,
        Primary,
        Secondary,
        Reference,
        Referrer,
        Admin,
        Bussiness,
        Link,
        Member,
        Sender,
        CommonUsing,
        Parent,
        Project,
        ProjectDetail,
        ProjectHistory,
        COMPANY_CONTACT
    }

    /// <summary>The kinds of item; stored by name.</summary>
    public enum ItemType
    {
        Fax,
        Email,
        Phone,
        Note,
        Recording,
        Voice,
        Scan,
        Document,
        Calendar,
        Task,
        Opportunity,
        Sms,
        BusinessMethods,
        FaxLog,
        // the new-item menus of the entity panels
        EVENT, EMAILMENU, FAXMENU, DEPOT_DOCUMENTMENU, RECORDINGMENU, CALLMENU, CALENDARMENU, NOTEMENU,
        NEW_LETTER_BY_TEMPLATE, NEW_LETTER_TEMPLATE,
        // aliases last, so that each member above keeps a value of its own
        FAX = Fax,
        EMAIL = Email,
        TASK = Task
    }

    /// <summary>The direction of an item as seen from the entity; stored by name.</summary>
    public enum ItemDirection
    {
        Incoming,
        Outgoing,
        /// <summary>
        /// Right and LeftRight get 2 and 3; the aliases below only add names for 0 and 1.
        /// </summary>
        Right,
        LeftRight,
        /// <summary>
        /// So "In" and "Inbound" parse to Incoming, and "Out" and "Outbound" parse to Outgoing.
        /// </summary>
        In = Incoming,
        Out = Outgoing,
        Inbound = Incoming,
        Outbound = Outgoing
    }

    /// <summary>An entity named by its type and id.</summary>
    [Serializable]
    public class EntityBase
    {
        /// <summary>
        /// Leaves EntityType at Empty and Id at Guid.Empty.
        /// </summary>
        public EntityBase() { }

        public EntityBase(EntityType entityType, Guid id)
        {
            EntityType = entityType;
            Id = id;
        }

        public EntityType EntityType { get; set; }

        public Guid Id { get; set; }

        public override bool Equals(object obj)
        {
            // The as cast makes any EntityBase, a subclass included, equal when its type and id
            // match.
            EntityBase other = obj as EntityBase;
            return other != null && other.EntityType == EntityType && other.Id == Id;
        }

        public override int GetHashCode()
        {
            // Equal objects share type and id, so their hashes match. Both properties are
            // settable, so an instance must not change while it is a key in a hash set or
            // dictionary.
            return Id.GetHashCode() ^ (int)EntityType;
        }
    }

    /// <summary>Links an item (right) to an entity (left).</summary>
    [Serializable]
    [Item("ItemRelation")]
    public class ItemRelation : ObjectBase<ItemRelation>
    {
        /// <summary>
        /// Only these private fields carry [Field], and TypeInfo also collects non-public members,
        /// so these are the stored columns; the typed properties below convert to and from them.
        /// </summary>
        [Field("CVleftType")] private string leftType;
        [Field("CVleftId")] private Guid leftId;
        [Field("CVrightType")] private string rightType;
        [Field("CVrightId")] private Guid rightId;
        [Field("CVdirection")] private string direction;

        public ItemRelation() { }

        public ItemRelation(EntityType leftType, Guid leftId, ItemType rightType, Guid rightId, ItemDirection direction)
        {
            LeftType = leftType;
            LeftId = leftId;
            RightType = rightType;
            RightId = rightId;
            Direction = direction;
        }

        public EntityType LeftType
        {
            // Parses the stored name. A relation built with the parameterless constructor holds
            // null here, and Enum.Parse throws on null.
            get { return (EntityType)Enum.Parse(typeof(EntityType), leftType); }
            set { leftType = value.ToString(); }
        }

        public Guid LeftId { get { return leftId; } set { leftId = value; } }

        public ItemType RightType
        {
            get { return (ItemType)Enum.Parse(typeof(ItemType), rightType); }
            set { rightType = value.ToString(); }
        }

        public Guid RightId { get { return rightId; } set { rightId = value; } }

        public ItemDirection Direction
        {
            get { return (ItemDirection)Enum.Parse(typeof(ItemDirection), direction); }
            set { direction = value.ToString(); }
        }
    }

    /// <summary>Marks an item as new for a user, with its read and known state.</summary>
    [Serializable]
    [Item("ItemNew")]
    public class ItemNew : ObjectBase<ItemNew>
    {
        /// <summary>
        /// Follows the same pattern as ItemRelation: private stored columns behind typed enum
        /// properties.
        /// </summary>
        [Field("CVuserId")] private Guid userId;
        [Field("CVitemType")] private string itemType;
        [Field("CVitemId")] private Guid itemId;
        [Field("CVdirection")] private string direction;
        [Field("CVisKnown")] private bool isKnown;
        [Field("CVisRead")] private bool isRead;

        public ItemNew() { }

        public ItemNew(Guid userId, ItemType itemType, Guid itemId, ItemDirection direction, bool isKnown, bool isRead)
        {
            UserId = userId;
            ItemType = itemType;
            ItemId = itemId;
            Direction = direction;
            IsKnown = isKnown;
            IsRead = isRead;
        }

        public Guid UserId { get { return userId; } set { userId = value; } }

        public ItemType ItemType
        {
            get { return (ItemType)Enum.Parse(typeof(ItemType), itemType); }
            set { itemType = value.ToString(); }
        }

        public Guid ItemId { get { return itemId; } set { itemId = value; } }

        public ItemDirection Direction
        {
            get { return (ItemDirection)Enum.Parse(typeof(ItemDirection), direction); }
            set { direction = value.ToString(); }
        }

        public bool IsKnown { get { return isKnown; } set { isKnown = value; } }

        public bool IsRead { get { return isRead; } set { isRead = value; } }
    }

    public static class ItemRelationOps
    {
        public static void Insert(Access access, IList<ItemRelation> relations)
        {
            // Inserts one row per relation, in list order; an empty list does nothing.
            foreach (ItemRelation relation in relations)
                EntityDao<ItemRelation>.Insert(access, relation);
        }

        /// <summary>The relations of an item that are not removed.</summary>
        public static IList<ItemRelation> LoadAll(Access access, ItemType itemType, Guid itemId)
        {
            Parameters parameters = new Parameters();
            // Matches the item on the right side by its type name and id.
            parameters.Add("@itemType", itemType.ToString());
            parameters.Add("@itemId", itemId);
            return EntityDao<ItemRelation>.LoadAll(access,
                "SELECT * FROM ItemRelation WHERE CVrightType=@itemType AND CVrightId=@itemId AND CVisRemoved=0", parameters);
        }

        /// <summary>The users that an item is shared to.</summary>
        public static IList<Guid> LoadAllUserIds(Access access, ItemType itemType, Guid itemId)
        {
            Parameters parameters = new Parameters();
            parameters.Add("@itemType", itemType.ToString());
            parameters.Add("@itemId", itemId);
            // Restricts the left side to User entities and returns only their ids.
            parameters.Add("@leftType", EntityType.User.ToString());
            return EntityDao.LoadAll<Guid>(access,
                "SELECT CVleftId FROM ItemRelation WHERE CVrightType=@itemType AND CVrightId=@itemId AND CVleftType=@leftType AND CVisRemoved=0", parameters);
        }
    }
}
