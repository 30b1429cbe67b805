/*
 * Adds entity and entity-relation access to ClientImpl through two interfaces, each backed by one
 * instance created with ClientImpl. Every method opens its own named DbAccess for the single call
 * and disposes it when done, so no connection is held between calls. EntityDB loads and saves
 * whole EntityDetail objects through EntityDetailOps and lists custom-field definitions per type.
 * EntityRelationDBProxy lists related ids of one entity type and inserts relation rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using DbAccess = PELDEBEX.ServerCluster.Database.Access;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.MetaData;

namespace PELDEBEX.Client.Access.Proxy
{
    public partial interface IClientImpl
    {
        IEntityDB EntityDB { get; }
        IEntityRelationDB EntityRelationDB { get; }
    }

    public partial class ClientImpl
    {
        /// <summary>
        /// Created once per ClientImpl and returned by the property on every call.
        /// </summary>
        private readonly EntityDB m_entityDB = new EntityDB();
        private readonly EntityRelationDBProxy m_entityRelationDB = new EntityRelationDBProxy();

        public IEntityDB EntityDB { get { return m_entityDB; } }
        public IEntityRelationDB EntityRelationDB { get { return m_entityRelationDB; } }
    }

    /// <summary>Contacts, companies, categories and projects with their details.</summary>
    public interface IEntityDB
    {
        EntityDetail Load(EntityType type, Guid id);
        /// <summary>
        /// Returns the Guid that EntityDetailOps.Save gives back.
        /// </summary>
        Guid Save(EntityDetail detail);
        /// <summary>The custom fields defined for a type of entity.</summary>
        List<IEntityMeta> Metadatas(EntityType type);
    }

    public interface IEntityRelationDB
    {
        IList<Guid> ListAllIds(EntityType type, Guid id, EntityType otherType, EntityRelationType relationType);
        void Insert(EntityBase left, EntityBase right, EntityRelationType relationType);
    }

    internal class EntityDB : IEntityDB
    {
        public EntityDetail Load(EntityType type, Guid id)
        {
            using (DbAccess access = DbAccess.NewAccess("EntityDB"))
                return EntityDetailOps.Load(access, type, id);
        }

        public Guid Save(EntityDetail detail)
        {
            using (DbAccess access = DbAccess.NewAccess("EntityDB"))
                return EntityDetailOps.Save(access, detail);
        }

        public List<IEntityMeta> Metadatas(EntityType type)
        {
            // Only contacts, companies and projects have custom fields; categories and every other
            // type get a new empty list.
            switch (type)
            {
                case EntityType.Contact: return new ContactMetaDao().LoadAll(false).Cast<IEntityMeta>().ToList();
                case EntityType.Company: return new CompanyMetaDao().LoadAll(false).Cast<IEntityMeta>().ToList();
                case EntityType.Project: return new ProjectMetaDao().LoadAll(false).Cast<IEntityMeta>().ToList();
            }
            return new List<IEntityMeta>();
        }
    }

    internal class EntityRelationDBProxy : IEntityRelationDB
    {
        /// <summary>
        /// Loads all related entities of the given relation type, keeps only those of otherType,
        /// and removes repeated ids. For example, two relation rows to the same company yield that
        /// company once.
        /// </summary>
        public IList<Guid> ListAllIds(EntityType type, Guid id, EntityType otherType, EntityRelationType relationType)
        {
            using (DbAccess access = DbAccess.NewAccess("EntityRelationDB"))
                return EntityRelationOps.LoadAllEntities(access, type, id, relationType)
                    .Where(e => e.EntityType == otherType).Select(e => e.Id).Distinct().ToList();
        }

        /// <summary>
        /// Always inserts a new row without checking for an existing identical relation.
        /// </summary>
        public void Insert(EntityBase left, EntityBase right, EntityRelationType relationType)
        {
            using (DbAccess access = DbAccess.NewAccess("EntityRelationDB"))
                EntityDao<EntityRelation>.Insert(access, new EntityRelation(left, right, relationType));
        }
    }
}
