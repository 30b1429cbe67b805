/*
 * Reads contacts, companies, categories, projects and users for client lists and turns them into
 * list items. Each CommonDB method opens its own named DbAccess and disposes it on return.
 * GetEntityItem is the central lookup: users are built from their name fields, and the other types
 * are loaded as an EntityDetail and converted by ToItem. UserDB, CompanyDB and ProjectDB are thin
 * wrappers around these methods or around EntityDao. EntityRelationDB goes through
 * ServerProvider.Server instead of opening an access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using DbAccess = PELDEBEX.ServerCluster.Database.Access;
using PELDEBEX.ServerCluster.Entity;

namespace PELDEBEX.Client.Access.Cache.Shared
{
    /// <summary>Entities as the client lists them, read from the server cluster.</summary>
    public static class CommonDB
    {
        /// <summary>The item of an entity, or null when it does not exist.</summary>
        public static IEntityItem GetEntityItem(EntityBase entity)
        {
            // A null entity returns null before any access is opened.
            if (entity == null) return null;
            using (DbAccess access = DbAccess.NewAccess("CommonDB"))
            {
                // User and Users are treated the same way and both produce a single User item.
                if (entity.EntityType == EntityType.User || entity.EntityType == EntityType.Users)
                {
                    User user = UserOps.UserFromUserId(access, entity.Id, false);
                    // Trim drops the joining space when one name is missing; for example, first
                    // "Ann" and an empty last name give "Ann".
                    return user == null ? null : new EntityItem(EntityType.User, user.Id, (user.FirstName + " " + user.LastName).Trim());
                }
                EntityDetail detail = EntityDetailOps.Load(access, entity.EntityType, entity.Id);
                // A removed entity returns null, the same as one that does not exist, so callers
                // cannot tell the two apart.
                return detail == null || detail.Entity.IsRemoved ? null : ToItem(detail);
            }
        }

        /// <summary>The contact or company that has the e-mail address (any case), or null.</summary>
        public static EntityBase GetEntityFromEmailAddress(Guid userId, string address)
        {
            using (DbAccess access = DbAccess.NewAccess("CommonDB"))
            {
                Parameters parameters = new Parameters();
                parameters.Add("@address", (address ?? string.Empty).ToLowerInvariant());
                foreach (var email in EntityDao<ServerCluster.Property.EmailAddress>.LoadAll(access, "SELECT * FROM EmailAddress WHERE LOWER(CVaddress)=@address AND CVisRemoved=0", parameters))
                {
                    // For each matching address row, a contact is tried first and then a company.
                    // The first one that is not removed is returned, and null is returned after
                    // all rows fail.
                    if (EntityDao<Contact>.Read(access, email.EntityId) is Contact contact && !contact.IsRemoved) return new EntityBase(EntityType.Contact, contact.Id);
                    if (EntityDao<Company>.Read(access, email.EntityId) is Company company && !company.IsRemoved) return new EntityBase(EntityType.Company, company.Id);
                }
                return null;
            }
        }

        /// <summary>The items of the entities of a type that are not removed.</summary>
        public static IList<IEntityItem> GetEntityItems(EntityType type)
        {
            using (DbAccess access = DbAccess.NewAccess("CommonDB"))
                return EntityDetailOps.LoadAll(access, type).Select(e => GetEntityItem(new EntityBase(type, e.Id))).Where(i => i != null).ToList();
        }

        /// <summary>Marks the contact, company, category or project removed.</summary>
        public static void Delete(EntityBase entity)
        {
            using (DbAccess access = DbAccess.NewAccess("CommonDB"))
                switch (entity.EntityType)
                {
                    case EntityType.Contact: EntityDao<Contact>.Delete(access, entity.Id); break;
                    case EntityType.Company: EntityDao<Company>.Delete(access, entity.Id); break;
                    case EntityType.Category: EntityDao<Category>.Delete(access, entity.Id); break;
                    case EntityType.Project: EntityDao<Project>.Delete(access, entity.Id); break;
                }
        }

        /// <summary>
        /// Contact, Company and Category get their own item types. Every other type falls to the
        /// Project branch and is cast to Project, so the detail must hold one of these four.
        /// </summary>
        internal static EntityItem ToItem(EntityDetail detail)
        {
            ObjectBase e = detail.Entity;
            EntityItem item;
            switch (detail.EntityType)
            {
                case EntityType.Contact: item = new ContactItem(e.Id, e.ToString()); break;
                case EntityType.Company: item = new CompanyItem(e.Id, ((Company)e).CompanyName); break;
                case EntityType.Category: item = new CategoryItem(e.Id, ((Category)e).Name); break;
                default: item = new ProjectItem(e.Id, ((Project)e).Name); break;
            }
            // Must run on the new item before it is returned, because list items are matched to
            // owners through OwnerId.
            IndexedEntityOwner(item, e);
            if (detail.IMAccount != null)
            {
                item.Skype = detail.IMAccount.Skype;
                item.Facebook = detail.IMAccount.Facebook;
                item.Twitter = detail.IMAccount.Twitter;
                item.LinkedIn = detail.IMAccount.LinkedIn;
                item.GooglePlus = detail.IMAccount.GooglePlus;
            }
            // Uses the default address if there is one, otherwise the first address, and null when
            // there are none.
            item.PostAddress = detail.Addresses.FirstOrDefault(a => a.IsDefault) ?? detail.Addresses.FirstOrDefault();
            // Only contacts and companies have a homepage; every other type gets a null website.
            item.Website = e is Contact ? ((Contact)e).Homepage : e is Company ? ((Company)e).Homepage : null;
            return item;
        }

        /// <summary>
        /// Reads OwnerId by reflection because ObjectBase does not expose it. Types without that
        /// property leave the item's OwnerId untouched, and the property's value must be a Guid for
        /// the cast.
        /// </summary>
        private static void IndexedEntityOwner(EntityItem item, ObjectBase e)
        {
            var owner = e.GetType().GetProperty("OwnerId");
            if (owner != null) item.OwnerId = (Guid)owner.GetValue(e, null);
        }
    }

    public static class UserDB
    {
        /// <summary>The login user.</summary>
        public static IEntityItem CurrentUser()
        {
            return CommonDB.GetEntityItem(new EntityBase(EntityType.User, Global.Global.LoginUserId));
        }
    }

    public static class CompanyDB
    {
        /// <summary>The companies related to the entity (all companies when there is none).</summary>
        public static IList<CompanyItem> CompaniesFromEntity(IEntityItem entityItem, EntityRelationType relationType)
        {
            // Without an entity, every company that is not removed is returned.
            if (entityItem == null)
                return CommonDB.GetEntityItems(EntityType.Company).Cast<CompanyItem>().ToList();
            // Ids whose lookup returns null or a non-company item are dropped by OfType.
            return EntityRelationDB.ListAllIds(entityItem.EntityType, entityItem.Id, EntityType.Company, relationType)
                .Select(id => CommonDB.GetEntityItem(new EntityBase(EntityType.Company, id))).OfType<CompanyItem>().ToList();
        }

        /// <summary>Marks the company removed.</summary>
        public static void Delete(object sender, Guid id)
        {
            using (DbAccess access = DbAccess.NewAccess("CompanyDB"))
                EntityDao<Company>.Delete(access, id);
        }

        public static void EnableDisable(object sender, IList<Guid> ids, bool ifDisable)
        {
            using (DbAccess access = DbAccess.NewAccess("CompanyDB"))
                foreach (Guid id in ids)
                {
                    Company company = EntityDao<Company>.Read(access, id);
                    company.IsDisabled = ifDisable;
                    EntityDao<Company>.Update(access, company);
                }
        }
    }

    public static class ProjectDB
    {
        public static ProjectItem ProjectFromProjectId(Guid projectId)
        {
            // Missing or removed projects give null through the as cast.
            return CommonDB.GetEntityItem(new EntityBase(EntityType.Project, projectId)) as ProjectItem;
        }
    }

    public static class EntityRelationDB
    {
        public static Guid[] ListAllIds(EntityType type, Guid id, EntityType otherType, EntityRelationType relationType)
        {
            // Unlike the other classes here, it asks the server proxy instead of opening a
            // DbAccess, and copies the result into an array.
            return ServerProvider.Server.EntityRelationDB.ListAllIds(type, id, otherType, relationType).ToArray();
        }
    }
}
