/*
 * Shared types of the entity panels: the events a panel raises, the contracts of a panel, its host
 * and its tab, and the parts of the tree and list views. ItemTree wraps each entity item in an
 * ItemTreeNode and keeps no index. Every tree operation walks the whole tree through GetAllItems
 * and matches nodes with Find. On the list side, a bind item carries the entity item into an
 * EntityListViewItem row, and EntityComparer orders those rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// Carries the panel, the entities concerned and the parent they sit under.
    /// </summary>
    public delegate void MultiEntityEventHandler(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity);

    /// <summary>
    /// Reports, for each button, whether the panel turns it on.
    /// </summary>
    public delegate void ItemStateEventHandler(object sender, ISinglePanel panel, IDictionary<ItemButtonType, bool> itemStates);

    /// <summary>The item buttons a panel turns on and off.</summary>
    public enum ItemButtonType { New, Edit, Delete, Cut, Copy, Paste }

    /// <summary>Where a panel stands in its host.</summary>
    public enum PanelLocation { Left, Right }

    /// <summary>A panel that lists the entities under a parent entity.</summary>
    public interface ISinglePanel
    {
        EntityType PanelEntityType { get; }
        IEntityItem ParentEntity { get; }
        EntityRelationType ParentRelation { get; }
        IEntityItem[] SelectedEntities { get; }
        IDictionary<EntityType, IList<EntityRelationType>> ChildPanelRelations { get; }
        EntityType ChildPanelDefaultEntityType { get; }
        EntityRelationType ChildPanelDefaultRelationType { get; }
        PanelMenus PanelMenus { get; }
        void LoadItems(IEntityItem parentEntity, EntityRelationType parentRelation);
        void SelectItems(IEntityItem[] entities);
        void RaiseSelectedEntitiesChanged();
        event MultiEntityEventHandler SelectedEntitiesChanged;
    }

    /// <summary>A host of several panels.</summary>
    public interface IMultiPanel
    {
        bool IfVisible(ISinglePanel panel);
    }

    /// <summary>A tab of the business panel that hosts entity panels.</summary>
    public interface ITabPanel
    {
        void OnSelectedEntitiesChanged(ISinglePanel panel, IEntityItem[] entities);
    }

    /// <summary>What a tab of entity panels shows: its main entity type and the types it may list beside.</summary>
    public class LoadOptionsArgs : EventArgs
    {
        /// <summary>
        /// The types are copied into a new list, so later changes to the passed array do not reach
        /// it. Passing no types gives an empty list.
        /// </summary>
        public LoadOptionsArgs(EntityType panelEntityType, params EntityType[] loadTypes)
        {
            PanelEntityType = panelEntityType;
            LoadTypes = new List<EntityType>(loadTypes);
        }

        public EntityType PanelEntityType { get; private set; }
        public IList<EntityType> LoadTypes { get; private set; }
    }

    /// <summary>A node of an entity tree: the entity's item shown as a tree node.</summary>
    public class ItemTreeNode : Node, IEntityItem
    {
        /// <summary>
        /// The node's text is the item's name at creation; only UpdateItem refreshes it later.
        /// </summary>
        public ItemTreeNode(IEntityItem item) : base(item.Name) { Item = item; }

        public IEntityItem Item { get; private set; }
        /// <summary>
        /// Every property forwards to the wrapped item, so it reads the item's current values.
        /// </summary>
        public Guid Id { get { return Item.Id; } }
        public EntityType EntityType { get { return Item.EntityType; } }
        public string Name { get { return Item.Name; } }
        public EntityBase Entity { get { return Item.Entity; } }
        public Guid OwnerId { get { return Item.OwnerId; } }
        public bool IfSystem { get { return Item.IfSystem; } }
        public Guid SystemId { get { return Item.SystemId; } }
        public string Skype { get { return Item.Skype; } }
        public string Facebook { get { return Item.Facebook; } }
        public string Twitter { get { return Item.Twitter; } }
        public string LinkedIn { get { return Item.LinkedIn; } }
        public string GooglePlus { get { return Item.GooglePlus; } }
        public ServerCluster.Property.PostAddress PostAddress { get { return Item.PostAddress; } }
        public string Website { get { return Item.Website; } }
    }

    /// <summary>The tree a tree panel shows.</summary>
    public interface IItemTree
    {
        Node RootItem { get; }
        int IndexNode { get; }
        int IndexOpen { get; }
        ItemTreeNode[] GetAllItems();
        ItemTreeNode CheckItem(ItemTreeNode item, bool ifCheck);
        ItemTreeNode[] CheckItemRange(ItemTreeNode[] items, bool ifCheck);
        ItemTreeNode AddItem(ItemTreeNode newItem, ItemTreeNode parentItem);
        ItemTreeNode UpdateItem(ItemTreeNode item);
        ItemTreeNode MoveItem(ItemTreeNode item, ItemTreeNode parentItem);
        bool RemoveItem(ItemTreeNode item);
    }

    /// <summary>An entity and its children (the entities related to it), as a tree.</summary>
    public class ItemTree : IItemTree
    {
        /// <summary>
        /// The root node wraps the given item; the two indexes are only stored.
        /// </summary>
        public ItemTree(IEntityItem root, int indexNode, int indexOpen)
        {
            RootItem = new ItemTreeNode(root);
            IndexNode = indexNode;
            IndexOpen = indexOpen;
        }

        public Node RootItem { get; private set; }
        public int IndexNode { get; private set; }
        public int IndexOpen { get; private set; }

        /// <summary>
        /// Walks depth first, root first, with each node before its children; a new array is built
        /// on each call.
        /// </summary>
        public ItemTreeNode[] GetAllItems()
        {
            var all = new List<ItemTreeNode>();
            Collect(RootItem, all);
            return all.ToArray();
        }

        /// <summary>
        /// Nodes that are not ItemTreeNode are left out, but their children are still searched.
        /// </summary>
        private static void Collect(Node node, List<ItemTreeNode> all)
        {
            if (node is ItemTreeNode) all.Add((ItemTreeNode)node);
            foreach (Node child in node.Nodes) Collect(child, all);
        }

        private ItemTreeNode Find(IEntityItem item)
        {
            // A node matches when it is the same object or wraps an equal entity, so another
            // wrapper of the same entity finds the tree's node. The first match in tree order
            // wins, and null finds nothing.
            return item == null ? null : GetAllItems().FirstOrDefault(n => n == item || n.Entity.Equals(item.Entity));
        }

        /// <summary>
        /// Returns the tree's own node, which may differ from the one passed, or null when nothing
        /// matches.
        /// </summary>
        public ItemTreeNode CheckItem(ItemTreeNode item, bool ifCheck)
        {
            ItemTreeNode node = Find(item);
            if (node != null) node.Checked = ifCheck;
            return node;
        }

        public ItemTreeNode[] CheckItemRange(ItemTreeNode[] items, bool ifCheck)
        {
            // A null array counts as empty, and items that are not found are left out, so the
            // result can be shorter than the input.
            return (items ?? new ItemTreeNode[0]).Select(i => CheckItem(i, ifCheck)).Where(n => n != null).ToArray();
        }

        /// <summary>
        /// The given node itself is inserted, under the matched parent or, when the parent is null
        /// or not found, under the root.
        /// </summary>
        public ItemTreeNode AddItem(ItemTreeNode newItem, ItemTreeNode parentItem)
        {
            (Find(parentItem) ?? RootItem).Nodes.Add(newItem);
            return newItem;
        }

        /// <summary>
        /// Only the node's text changes, taken from the passed item's name.
        /// </summary>
        public ItemTreeNode UpdateItem(ItemTreeNode item)
        {
            ItemTreeNode node = Find(item);
            if (node != null) node.Text = item.Name;
            return node;
        }

        /// <summary>
        /// The node leaves the tree before its new parent is looked up. A parent that lies inside
        /// the moved subtree is therefore not found, and the node goes under the root.
        /// </summary>
        public ItemTreeNode MoveItem(ItemTreeNode item, ItemTreeNode parentItem)
        {
            ItemTreeNode node = Find(item);
            if (node == null) return null;
            node.Remove();
            return AddItem(node, parentItem);
        }

        public bool RemoveItem(ItemTreeNode item)
        {
            // The node is removed together with all its children.
            ItemTreeNode node = Find(item);
            if (node == null) return false;
            node.Remove();
            return true;
        }
    }

    /// <summary>What a row of an entity list shows.</summary>
    public interface IListViewBindItem
    {
        IEntityItem Item { get; set; }
        int ImageIndex { get; }
    }

    /// <summary>A row binding of an entity item of a given kind.</summary>
    public class EntityBindItem<T> : IListViewBindItem where T : class, IEntityItem
    {
        public T EntityItem { get; set; }

        /// <summary>
        /// Setting an item of another kind throws on the cast.
        /// </summary>
        public IEntityItem Item { get { return EntityItem; } set { EntityItem = (T)value; } }

        /// <summary>
        /// The value -1 shows no image unless a subclass overrides it.
        /// </summary>
        public virtual int ImageIndex { get { return -1; } }
    }

    /// <summary>A row of an entity list.</summary>
    public class EntityListViewItem : ListViewItem
    {
        /// <summary>
        /// The row shows the item's name and the binding's image.
        /// </summary>
        public EntityListViewItem(IListViewBindItem bindItem) : base(bindItem.Item.Name, bindItem.ImageIndex)
        {
            ListViewBindItem = bindItem;
        }

        public IListViewBindItem ListViewBindItem { get; private set; }
    }

    /// <summary>Orders the rows of an entity list A-Z or Z-A.</summary>
    public abstract class EntityComparer : IComparer
    {
        public SortOrder SortOrder { get; set; }

        public abstract int Compare(object x, object y);

        /// <summary>Keeps the direction for the next time the list opens.</summary>
        public virtual void SaveConfig() { }
    }
}
