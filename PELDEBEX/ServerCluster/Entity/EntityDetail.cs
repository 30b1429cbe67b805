/*
 * Loads and saves a contact, company, category or project together with its phones, e-mail
 * addresses, postal addresses, IM account, photo, business cards and custom fields. Load reads the
 * entity and then each child table by CVentityId. Save writes the entity first so that its id is
 * known, then for each child table purges every existing row of that entity and inserts the rows
 * held in the detail. A child list left empty on save therefore deletes those rows, while the
 * photo is touched only when its change type asks for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Entity
{
    /// <summary>A contact, company, category or project with everything its detail window edits.</summary>
    [Serializable]
    public class EntityDetail
    {
        public EntityType EntityType { get; set; }
        /// <summary>The Contact, Company, Category or Project record.</summary>
        public ObjectBase Entity { get; set; }
        /// <summary>
        /// The lists start empty so Save can iterate them even when Load found nothing or the
        /// caller added nothing.
        /// </summary>
        public IList<PhoneNumber> Phones { get; set; } = new List<PhoneNumber>();
        public IList<EmailAddress> Emails { get; set; } = new List<EmailAddress>();
        public IList<PostAddress> Addresses { get; set; } = new List<PostAddress>();
        /// <summary>
        /// Only one IM account is kept: Load takes the first row and Save writes at most this one.
        /// </summary>
        public IMAccount IMAccount { get; set; }
        public PhotoLong Photo { get; set; }
        public IList<BusinessCardLong> BusinessCards { get; set; } = new List<BusinessCardLong>();
        /// <summary>The custom fields (contacts, companies and projects).</summary>
        public ObjectExtension Extension { get; set; }
    }

    /// <summary>Reads and writes an entity with its phones, e-mails, addresses, accounts, pictures and custom fields.</summary>
    public static class EntityDetailOps
    {
        public static EntityDetail Load(Access access, EntityType type, Guid id)
        {
            ObjectBase entity = Read(access, type, id);
            // Null when the type has no case in Read or no row has this id.
            if (entity == null) return null;
            var detail = new EntityDetail { EntityType = type, Entity = entity };
            detail.Phones = ByEntity<PhoneNumber>(access, id);
            detail.Emails = ByEntity<EmailAddress>(access, id);
            detail.Addresses = ByEntity<PostAddress>(access, id);
            detail.IMAccount = ByEntity<IMAccount>(access, id).FirstOrDefault();
            Photo photo = ByEntity<Photo>(access, id).FirstOrDefault();
            // The change type starts as None, so saving an unchanged detail leaves the photo row
            // alone.
            detail.Photo = photo == null ? null : new PhotoLong { Photo = photo, PictureStream = photo.Picture, PictureChangeType = ChangeType.None };
            detail.BusinessCards = ByEntity<BusinessCard>(access, id)
                .Select(c => new BusinessCardLong { BusinessCard = c, PictureStream = c.Picture }).ToList();
            // Categories have no custom fields, so Extension stays null for them.
            switch (type)
            {
                case EntityType.Contact: detail.Extension = ExtensionDaoFactory.ContactExtensionDao.Load(access, id); break;
                case EntityType.Company: detail.Extension = ExtensionDaoFactory.CompanyExtensionDao.Load(access, id); break;
                case EntityType.Project: detail.Extension = ExtensionDaoFactory.ProjectExtensionDao.Load(access, id); break;
            }
            return detail;
        }

        /// <summary>Writes the entity (new when its id is empty) and replaces its properties; returns its id.</summary>
        public static Guid Save(Access access, EntityDetail detail)
        {
            ObjectBase entity = detail.Entity;
            switch (detail.EntityType)
            {
                // The cast throws InvalidCastException when Entity is not the class that
                // EntityType names; any other type throws before anything is written.
                case EntityType.Contact: Put(access, (Contact)entity); break;
                case EntityType.Company: Put(access, (Company)entity); break;
                case EntityType.Category: Put(access, (Category)entity); break;
                case EntityType.Project: Put(access, (Project)entity); break;
                default: throw new ArgumentException("Not an entity with details: " + detail.EntityType);
            }
            // The id is read after Put so that a new entity's id is taken from the object as
            // Insert left it.
            Guid id = entity.Id;
            // Each Replace purges all of the entity's rows in that table before inserting, so an
            // empty list deletes them all.
            Replace(access, id, detail.Phones, p => p.EntityId = id);
            Replace(access, id, detail.Emails, e => e.EntityId = id);
            Replace(access, id, detail.Addresses, a => a.EntityId = id);
            // A null IM account deletes the stored one.
            Replace(access, id, detail.IMAccount == null ? new IMAccount[0] : new[] { detail.IMAccount }, a => a.EntityId = id);
            // Delete or a missing stream removes the photo; any other change writes a new Photo
            // row holding only the stream in place of the old one.
            if (detail.Photo != null && detail.Photo.PictureChangeType != ChangeType.None)
                Replace(access, id, detail.Photo.PictureChangeType == ChangeType.Delete || detail.Photo.PictureStream == null ? new Photo[0]
                    : new[] { new Photo { Picture = detail.Photo.PictureStream } }, p => p.EntityId = id);
            // Cards are always rewritten: those marked Delete or without a picture are dropped,
            // and the rest become new BusinessCard objects holding only the picture.
            Replace(access, id, detail.BusinessCards.Where(c => c.PictureChangeType != ChangeType.Delete && c.PictureStream != null)
                .Select(c => new BusinessCard { Picture = c.PictureStream }).ToList(), c => c.EntityId = id);
            if (detail.Extension != null)
            {
                // The extension takes the entity's id, so a new entity's fields are tied to the id
                // Put produced; its version rises by one and its timestamp is set in UTC before it
                // is replicated, which happens without the Access.
                detail.Extension.Id = id;
                detail.Extension.Version++;
                detail.Extension.Timestamp = DateTime.UtcNow;
                switch (detail.EntityType)
                {
                    case EntityType.Contact: ExtensionDaoFactory.ContactExtensionDao.Replicate((ContactExtension)detail.Extension); break;
                    case EntityType.Company: ExtensionDaoFactory.CompanyExtensionDao.Replicate((CompanyExtension)detail.Extension); break;
                    case EntityType.Project: ExtensionDaoFactory.ProjectExtensionDao.Replicate((ProjectExtension)detail.Extension); break;
                }
            }
            return id;
        }

        public static ObjectBase Read(Access access, EntityType type, Guid id)
        {
            switch (type)
            {
                case EntityType.Contact: return EntityDao<Contact>.Read(access, id);
                case EntityType.Company: return EntityDao<Company>.Read(access, id);
                case EntityType.Category: return EntityDao<Category>.Read(access, id);
                case EntityType.Project: return EntityDao<Project>.Read(access, id);
            }
            return null;
        }

        /// <summary>All entities of a type that are not removed.</summary>
        public static IList<ObjectBase> LoadAll(Access access, EntityType type)
        {
            // The table name is the enum's name, so each type's table must be named after it;
            // other types get an empty list.
            string sql = "SELECT * FROM " + type + " WHERE CVisRemoved=0";
            switch (type)
            {
                case EntityType.Contact: return EntityDao<Contact>.LoadAll(access, sql).Cast<ObjectBase>().ToList();
                case EntityType.Company: return EntityDao<Company>.LoadAll(access, sql).Cast<ObjectBase>().ToList();
                case EntityType.Category: return EntityDao<Category>.LoadAll(access, sql).Cast<ObjectBase>().ToList();
                case EntityType.Project: return EntityDao<Project>.LoadAll(access, sql).Cast<ObjectBase>().ToList();
            }
            return new List<ObjectBase>();
        }

        private static void Put<T>(Access access, T entity) where T : ObjectBase<T>
        {
            if (entity.Id == Guid.Empty) EntityDao<T>.Insert(access, entity);
            else EntityDao<T>.Update(access, entity);
        }

        private static IList<T> ByEntity<T>(Access access, Guid entityId) where T : ObjectBase<T>
        {
            Parameters parameters = new Parameters();
            parameters.Add("@id", entityId);
            // The table name is the class name of T, so each child class must be named like its
            // table.
            return EntityDao<T>.LoadAll(access, "SELECT * FROM " + typeof(T).Name + " WHERE CVentityId=@id AND CVisRemoved=0", parameters);
        }

        private static void Replace<T>(Access access, Guid entityId, IEnumerable<T> items, Action<T> own) where T : ObjectBase<T>
        {
            // Old rows are purged first, then own gives each new item the entity id before it is
            // inserted.
            foreach (T old in ByEntity<T>(access, entityId))
                EntityDao<T>.Purge(access, old.Id);
            foreach (T item in items)
            {
                own(item);
                EntityDao<T>.Insert(access, item);
            }
        }
    }
}
