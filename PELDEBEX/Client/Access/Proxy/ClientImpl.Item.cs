/*
 * Stores a user's per-item state rows and the links between items and entities. One ItemDB
 * instance backs both ItemNewDB and ItemRelationDB on ClientImpl. Each method opens its own
 * DbAccess, so compound operations such as Contains and Move run as several separate accesses.
 * ItemRelationOps.LoadAll supplies every link of an item, and the owner, sharing and entity
 * filters are applied in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Entity;
using DbAccess = PELDEBEX.ServerCluster.Database.Access;

namespace PELDEBEX.Client.Access.Proxy
{
    public partial interface IClientImpl
    {
        IItemNewDB ItemNewDB { get; }
        IItemRelationDB ItemRelationDB { get; }
    }

    public partial class ClientImpl
    {
        private readonly ItemDB m_itemDB = new ItemDB();

        public IItemNewDB ItemNewDB { get { return m_itemDB; } }
        /// <summary>
        /// The same ItemDB object is returned as both interfaces.
        /// </summary>
        public IItemRelationDB ItemRelationDB { get { return m_itemDB; } }
    }

    /// <summary>A user's new-item rows (read, known, removed from the log).</summary>
    public interface IItemNewDB
    {
        /// <summary>Stores the row of the user and item, adding it when there is none.</summary>
        void Update(ItemNew itemNew);
    }

    /// <summary>The links of items to entities.</summary>
    public interface IItemRelationDB
    {
        IList<ItemRelation> ListAll(ItemType itemType, Guid itemId);
        IList<ItemRelation> ListAll(Guid userId, ItemType itemType, Guid itemId);
        IList<ItemRelation> ListAllShared(Guid userId, ItemType itemType, Guid itemId);
        bool Contains(EntityType leftType, Guid leftId, ItemType rightType, Guid rightId, ItemDirection direction);
        void Insert(ItemRelation relation);
        void Delete(EntityType leftType, Guid leftId, ItemType rightType, Guid rightId);
        /// <summary>Links the item to the relation's entity instead of the entity it comes from (BaseMoveWorker).</summary>
        void Move(ItemRelation relation, EntityBase from);
    }

    public class ItemDB : IItemNewDB, IItemRelationDB
    {
        /// <summary>
        /// An upsert keyed by user, item type and item id. The first call inserts a row, and later
        /// calls update the stored row.
        /// </summary>
        public void Update(ItemNew itemNew)
        {
            using (DbAccess access = DbAccess.NewAccess())
            {
                Parameters parameters = new Parameters();
                parameters.Add("@userId", itemNew.UserId);
                // The item type is matched as the enum's name, so the stored column must hold that
                // text.
                parameters.Add("@itemType", itemNew.ItemType.ToString());
                parameters.Add("@itemId", itemNew.ItemId);
                ItemNew stored = EntityDao<ItemNew>.LoadAll(access, "SELECT * FROM ItemNew WHERE CVuserId=@userId AND CVitemType=@itemType AND CVitemId=@itemId", parameters).FirstOrDefault();
                if (stored == null)
                {
                    EntityDao<ItemNew>.Insert(access, itemNew);
                    return;
                }
                // Copying Id, Version and Timestamp from the stored row makes the update target
                // that row and carry its stored version and timestamp.
                itemNew.Id = stored.Id;
                itemNew.Version = stored.Version;
                itemNew.Timestamp = stored.Timestamp;
                EntityDao<ItemNew>.Update(access, itemNew);
            }
        }

        public IList<ItemRelation> ListAll(ItemType itemType, Guid itemId)
        {
            using (DbAccess access = DbAccess.NewAccess())
                return ItemRelationOps.LoadAll(access, itemType, itemId);
        }

        /// <summary>The item's links to entities that the user owns.</summary>
        public IList<ItemRelation> ListAll(Guid userId, ItemType itemType, Guid itemId)
        {
            using (DbAccess access = DbAccess.NewAccess())
                return ItemRelationOps.LoadAll(access, itemType, itemId).Where(r =>
                {
                    // Links whose entity cannot be read are dropped. OwnerId is read by reflection
                    // and compared with Equals, so a boxed Guid matches by value.
                    ObjectBase entity = EntityDetailOps.Read(access, r.LeftType, r.LeftId);
                    return entity != null && userId.Equals(entity.GetType().GetProperty("OwnerId").GetValue(entity, null));
                }).ToList();
        }

        /// <summary>The item's links to entities shared to the user.</summary>
        public IList<ItemRelation> ListAllShared(Guid userId, ItemType itemType, Guid itemId)
        {
            using (DbAccess access = DbAccess.NewAccess())
                return ItemRelationOps.LoadAll(access, itemType, itemId).Where(r => EntitySharing.SharedUsers(access, r.LeftType, r.LeftId).Contains(userId)).ToList();
        }

        public bool Contains(EntityType leftType, Guid leftId, ItemType rightType, Guid rightId, ItemDirection direction)
        {
            // Runs its own access through ListAll, and a link only counts when its direction also
            // matches.
            return ListAll(rightType, rightId).Any(r => r.LeftType == leftType && r.LeftId == leftId && r.Direction == direction);
        }

        public void Insert(ItemRelation relation)
        {
            using (DbAccess access = DbAccess.NewAccess())
                EntityDao<ItemRelation>.Insert(access, relation);
        }

        public void Delete(EntityType leftType, Guid leftId, ItemType rightType, Guid rightId)
        {
            // Removes every link between the entity and the item, whatever its direction.
            using (DbAccess access = DbAccess.NewAccess())
                foreach (ItemRelation relation in ItemRelationOps.LoadAll(access, rightType, rightId).Where(r => r.LeftType == leftType && r.LeftId == leftId))
                    EntityDao<ItemRelation>.Delete(access, relation.Id);
        }

        public void Move(ItemRelation relation, EntityBase from)
        {
            // With no source entity, the relation is only inserted. Otherwise, the old links are
            // deleted and the new one is inserted in separate accesses, not as one step.
            if (from != null)
                Delete(from.EntityType, from.Id, relation.RightType, relation.RightId);
            Insert(relation);
        }
    }
}
