/*
 * Client-side entity records: EntityItem wraps an EntityBase built from a type and id, and the
 * contact, company, category and project subclasses only fix that type. Identity lives entirely in
 * the wrapped EntityBase, which Id, EntityType, Equals and GetHashCode all read, while the name
 * and contact details are separate settable values. A project also carries a PermittedTabs set
 * that starts empty.
 */
using System;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Framework.Business
{
    /// <summary>An entity as the client lists it: its name and the details that menus and icons read.</summary>
    [Serializable]
    public class EntityItem : IEntityItem
    {
        public EntityItem(EntityType type, Guid id, string name)
        {
            Entity = new EntityBase(type, id);
            // Only the constructor turns a null name into an empty string; the Name setter keeps
            // whatever it is given, so ToString can still return null later.
            Name = name ?? "";
        }

        public Guid Id { get { return Entity.Id; } }
        public EntityType EntityType { get { return Entity.EntityType; } }
        /// <summary>
        /// Set only in the constructor, so the hash code stays fixed for the item's lifetime even
        /// while Name and the details change.
        /// </summary>
        public EntityBase Entity { get; private set; }
        public string Name { get; set; }
        public Guid OwnerId { get; set; }
        public bool IfSystem { get; set; }
        public Guid SystemId { get; set; }
        public string Skype { get; set; }
        public string Facebook { get; set; }
        public string Twitter { get; set; }
        public string LinkedIn { get; set; }
        public string GooglePlus { get; set; }
        public PostAddress PostAddress { get; set; }
        public string Website { get; set; }

        public override string ToString() { return Name; }

        public override bool Equals(object obj)
        {
            IEntityItem other = obj as IEntityItem;
            // Equality ignores Name and all details: two items whose EntityBase values are equal
            // match even if their names differ, and any IEntityItem, not only an EntityItem, can
            // match.
            return other != null && Entity.Equals(other.Entity);
        }

        public override int GetHashCode() { return Entity.GetHashCode(); }
    }

    [Serializable]
    public class ContactItem : EntityItem
    {
        public ContactItem(Guid id, string name) : base(EntityType.Contact, id, name) { }
    }

    [Serializable]
    public class CompanyItem : EntityItem
    {
        public CompanyItem(Guid id, string name) : base(EntityType.Company, id, name) { }

        public string CompanyName { get { return Name; } }
    }

    [Serializable]
    public class CategoryItem : EntityItem
    {
        public CategoryItem(Guid id, string name) : base(EntityType.Category, id, name) { }
    }

    /// <summary>The tabs of a project that its participants may use.</summary>
    public enum TabsEnum { Email, Calendar, Note, Recordings, Documents, Task, Letter, LetterTemplates }

    [Serializable]
    public class PermittedTabs
    {
        private readonly System.Collections.Generic.List<TabsEnum> m_tabs = new System.Collections.Generic.List<TabsEnum>();

        public bool IsAllowed(TabsEnum tab) { return m_tabs.Contains(tab); }

        /// <summary>
        /// Allow skips a tab that is already present, so each tab is held at most once; IsAllowed
        /// is false for every tab until it has been allowed.
        /// </summary>
        public void Allow(TabsEnum tab) { if (!m_tabs.Contains(tab)) m_tabs.Add(tab); }
    }

    [Serializable]
    public class ProjectItem : EntityItem
    {
        /// <summary>
        /// PermittedTabs is created here and has a private setter, so a project's tab set is never
        /// null.
        /// </summary>
        public ProjectItem(Guid id, string name) : base(EntityType.Project, id, name) { PermittedTabs = new PermittedTabs(); }

        public Guid AuthorId { get { return OwnerId; } }
        public bool ShareItems { get; set; }
        public bool ShareProjectParticipants { get; set; }
        public bool AllowManageParticipants { get; set; }
        public PermittedTabs PermittedTabs { get; private set; }
    }
}
