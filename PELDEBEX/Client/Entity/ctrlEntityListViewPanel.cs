using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// A panel that lists the entities of one type under a parent entity in a list view: sorted A-Z
    /// or Z-A by the panel's comparer, with the menus and drops the panel allows.
    /// </summary>
    public abstract class ctrlEntityListViewPanel<T> : UserControlEx, ISinglePanel where T : class, IEntityItem
    {
        private readonly IMultiPanel m_parent;
        private readonly ListView m_lvwList = new ListView { Dock = DockStyle.Fill, View = View.List, HideSelection = false, AllowDrop = true };
        private PanelMenus m_panelMenus;
        private IList<ItemType> m_panelItems;
        private IDictionary<EntityType, IList<EntityRelationType>> m_relations;

        protected ctrlEntityListViewPanel(IMultiPanel parent)
        {
            m_parent = parent;
            m_lvwList.SmallImageList = Icon.ControlIconList.ImageList;
            Controls.Add(m_lvwList);
            m_lvwList.SelectedIndexChanged += (s, e) => RaiseSelectedEntitiesChanged();
            m_lvwList.DragOver += (s, e) => e.Effect = _GetDropEffect(DraggedObject(e.Data), ItemAt(e.X, e.Y));
        }

        public ListView ListView { get { return m_lvwList; } }

        public abstract EntityType PanelEntityType { get; }
        public abstract EntityComparer _GetEntityComparer();
        public abstract IListViewBindItem _NewBindItem();
        protected abstract IList<T> _LoadEntities(IEntityItem entityItem, EntityRelationType relationType);

        public virtual EntityType ChildPanelDefaultEntityType { get { return EntityType.Empty; } }
        public virtual EntityRelationType ChildPanelDefaultRelationType { get { return EntityRelationType.Empty; } }
        public virtual void DeleteItem(IEntityItem entity) { }
        public virtual void EnableDisable(EntityType entityType, IList<Guid> ids, bool ifDisable) { }
        protected virtual PanelMenus _GetPanelMenus(IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems) { return new PanelMenus(); }
        protected virtual IDictionary<EntityType, IList<EntityRelationType>> _GetChildPanelRelations() { return new Dictionary<EntityType, IList<EntityRelationType>>(); }
        protected virtual IList<ItemType> _GetPanelContentItems(IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems) { return new List<ItemType>(); }
        protected virtual DragDropEffects _GetDropEffect(object dropObj, IEntityItem destItem) { return DragDropEffects.None; }

        public IEntityItem ParentEntity { get; private set; }
        public EntityRelationType ParentRelation { get; private set; }
        public bool IfVisible { get { return m_parent == null || m_parent.IfVisible(this); } }
        public PanelMenus PanelMenus { get { return m_panelMenus; } }
        public IList<ItemType> PanelContentItems { get { return m_panelItems; } }

        public IDictionary<EntityType, IList<EntityRelationType>> ChildPanelRelations
        {
            get { return m_relations ?? (m_relations = _GetChildPanelRelations()); }
        }

        public IEntityItem[] SelectedEntities
        {
            get { return m_lvwList.Items.Cast<EntityListViewItem>().Where(i => i.Selected).Select(i => i.ListViewBindItem.Item).ToArray(); }
        }

        /// <summary>The entities in the list, in their shown order.</summary>
        public IEntityItem[] Entities
        {
            get { return m_lvwList.Items.Cast<EntityListViewItem>().Select(i => i.ListViewBindItem.Item).ToArray(); }
        }

        public void LoadItems(IEntityItem parentEntity, EntityRelationType parentRelation)
        {
            ParentEntity = parentEntity;
            ParentRelation = parentRelation;
            m_lvwList.BeginUpdate();
            try
            {
                m_lvwList.Items.Clear();
                foreach (T entity in _LoadEntities(parentEntity, parentRelation))
                {
                    IListViewBindItem bind = _NewBindItem();
                    bind.Item = entity;
                    m_lvwList.Items.Add(new EntityListViewItem(bind));
                }
                Reorder(_GetEntityComparer());
            }
            finally
            {
                m_lvwList.EndUpdate();
            }
            RaiseSelectedEntitiesChanged();
        }

        /// <summary>Sorts A-Z (ascending) or Z-A, and keeps the direction.</summary>
        public void Sort(SortOrder order)
        {
            EntityComparer comparer = _GetEntityComparer();
            comparer.SortOrder = order;
            comparer.SaveConfig();
            Reorder(comparer);
        }

        /// <summary>Puts the rows in the comparer's order (in the items themselves, which Mono's list view does not reorder).</summary>
        private void Reorder(EntityComparer comparer)
        {
            List<ListViewItem> items = m_lvwList.Items.Cast<ListViewItem>().ToList();
            items.Sort(comparer.Compare);
            m_lvwList.BeginUpdate();
            m_lvwList.Items.Clear();
            m_lvwList.Items.AddRange(items.ToArray());
            m_lvwList.EndUpdate();
        }

        public void SelectItems(IEntityItem[] entities)
        {
            foreach (EntityListViewItem item in m_lvwList.Items)
                item.Selected = entities.Any(e => e.Entity.Equals(item.ListViewBindItem.Item.Entity));
            RaiseSelectedEntitiesChanged();
        }

        public void RaiseSelectedEntitiesChanged()
        {
            m_panelMenus = _GetPanelMenus(ParentEntity, ParentRelation, SelectedEntities);
            m_panelItems = _GetPanelContentItems(ParentEntity, ParentRelation, SelectedEntities);
            if (SelectedEntitiesChanged != null)
                SelectedEntitiesChanged(this, this, SelectedEntities, ParentEntity);
        }

        public event MultiEntityEventHandler SelectedEntitiesChanged;

        private IEntityItem ItemAt(int screenX, int screenY)
        {
            var point = m_lvwList.PointToClient(new System.Drawing.Point(screenX, screenY));
            var item = m_lvwList.GetItemAt(point.X, point.Y) as EntityListViewItem;
            return item == null ? null : item.ListViewBindItem.Item;
        }

        private static object DraggedObject(IDataObject data)
        {
            string format = data == null ? null : data.GetFormats().FirstOrDefault();
            return format == null ? null : data.GetData(format);
        }
    }

    /// <summary>The panel of the entities of a type that has no panel of its own (the right side of a tab).</summary>
    public class ctrlRelatedEntityPanel : ctrlEntityListViewPanel<IEntityItem>
    {
        private readonly EntityType m_type;

        public ctrlRelatedEntityPanel(IMultiPanel parent, EntityType type) : base(parent) { m_type = type; }

        public override EntityType PanelEntityType { get { return m_type; } }

        public override EntityComparer _GetEntityComparer() { return new NameComparer(); }

        public override IListViewBindItem _NewBindItem() { return new EntityBindItem<IEntityItem>(); }

        protected override IList<IEntityItem> _LoadEntities(IEntityItem entityItem, EntityRelationType relationType)
        {
            if (entityItem == null) return new List<IEntityItem>();
            return Access.Cache.Shared.EntityRelationDB.ListAllIds(entityItem.EntityType, entityItem.Id, m_type, relationType)
                .Select(id => Access.Cache.Shared.CommonDB.GetEntityItem(new EntityBase(m_type, id))).Where(i => i != null).ToList();
        }

        private class NameComparer : EntityComparer
        {
            public NameComparer() { SortOrder = SortOrder.Ascending; }

            public override int Compare(object x, object y)
            {
                int result = string.Compare(((EntityListViewItem)x).Text, ((EntityListViewItem)y).Text, StringComparison.CurrentCulture);
                return SortOrder == SortOrder.Descending ? -result : result;
            }
        }
    }
}
