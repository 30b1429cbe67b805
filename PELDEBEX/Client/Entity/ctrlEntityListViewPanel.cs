/*
 * Lists the entities related to a parent entity in a WinForms list view, with a context menu and
 * with drag, drop and paste linking. LoadItems stores the parent and relation, fills rows through
 * _LoadEntities and _NewBindItem, then orders them with the comparer from _GetEntityComparer. Each
 * selection change recomputes the PanelMenus flags and content item types through the overridable
 * hooks, then raises SelectedEntitiesChanged. Drag-over, drop and paste share DraggedObject and
 * DropEffect, so a drop acts only where drag-over would show Link. ctrlRelatedEntityPanel is a
 * concrete panel for one entity type that loads ids from the shared relation cache and sorts rows
 * by their text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Email.Action.DragItems;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs;
using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;
using PELDEBEX.Client.Framework.Fax.Action.DragItems;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.DragItems;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Phone.Action.EventArgs;
using PELDEBEX.Client.Framework.Skype.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// A panel that lists the entities of one type under a parent entity in a list view: sorted A-Z
    /// or Z-A by the panel's comparer, with the menus and drops the panel allows. Its context menu
    /// shows the items that _GetPanelMenus turns on (double click edits); a drop or paste that
    /// _GetDropEffect takes as Link links the dropped entities, faxes, e-mails or calls to the entity
    /// they fall on, or to the list's parent entity.
    /// </summary>
    public abstract class ctrlEntityListViewPanel<T> : UserControlEx, ISinglePanel where T : class, IEntityItem
    {
        /// <summary>The dragged objects that the panel can link, in the order they are looked for.</summary>
        private static readonly Type[] s_dropTypes =
        {
            typeof(EntityDragItem), typeof(EntityFromProjectDragItem), typeof(ProjectToEntityDragItem),
            typeof(FaxDragItem), typeof(NewFaxEventArgs[]), typeof(EmailDragItem), typeof(NewEmailEventArgs[]), typeof(NewPhoneEventArgs[])
        };

        /// <summary>
        /// The owning multi-panel; when it is null, IfVisible treats this panel as always visible.
        /// </summary>
        private readonly IMultiPanel m_parent;
        private readonly ListView m_lvwList = new ListView { Dock = DockStyle.Fill, View = View.List, HideSelection = false, AllowDrop = true };
        private readonly ContextMenuStrip m_menu = new ContextMenuStrip();
        /// <summary>
        /// Maps each top-level menu item to a test on the current PanelMenus; the tests run every
        /// time the menu opens. The Enable and Disable sub-items are not in this map.
        /// </summary>
        private readonly Dictionary<ToolStripItem, Func<PanelMenus, bool>> m_menuItems = new Dictionary<ToolStripItem, Func<PanelMenus, bool>>();
        /// <summary>
        /// Cached flags from the last _GetPanelMenus call; refreshed on each selection change, when
        /// the menu opens and on double click.
        /// </summary>
        private PanelMenus m_panelMenus;
        /// <summary>
        /// Stays null until RaiseSelectedEntitiesChanged first runs, so PanelContentItems is null
        /// before the first load.
        /// </summary>
        private IList<ItemType> m_panelItems;
        /// <summary>
        /// Built once, on first use, by ChildPanelRelations.
        /// </summary>
        private IDictionary<EntityType, IList<EntityRelationType>> m_relations;

        protected ctrlEntityListViewPanel(IMultiPanel parent)
        {
            m_parent = parent;
            m_lvwList.SmallImageList = Icon.ControlIconList.ImageList;
            Controls.Add(m_lvwList);
            m_lvwList.SelectedIndexChanged += (s, e) => RaiseSelectedEntitiesChanged();
            // DragEventArgs gives screen coordinates, which ItemAt converts. A null item means the
            // pointer is over empty space, and the drop then falls back to ParentEntity.
            m_lvwList.DragOver += (s, e) => e.Effect = DropEffect(e.Data, ItemAt(e.X, e.Y));
            m_lvwList.DragDrop += (s, e) => Drop(e.Data, ItemAt(e.X, e.Y));
            // Recomputes the flags rather than reading the cache, so Edit is judged against the
            // selection at the moment of the click.
            m_lvwList.DoubleClick += (s, e) => { if (Menus().Edit) EditEntity(); };
            m_lvwList.ContextMenuStrip = m_menu;
            m_menu.Opening += (s, e) =>
            {
                PanelMenus menus = Menus();
                foreach (var item in m_menuItems)
                    item.Key.Visible = item.Value(menus);
                // Available reports the state just set even before the menu is on screen, unlike
                // Visible's getter. If every item is hidden, the menu does not open at all.
                e.Cancel = !m_menuItems.Keys.Any(i => i.Available);
            };

            AddMenu("Add", m => m.Add, AddEntity);
            AddMenu("Edit", m => m.Edit, EditEntity);
            AddMenu("Delete", m => m.Delete, DeleteEntities);
            // This item has no action of its own; its test controls only whether it appears, and
            // its two sub-items do the work.
            ToolStripMenuItem enableDisable = AddMenu("EnableDisable", m => m.EnableDisable, null);
            // The last argument is ifDisable, so false here enables and true on the next line
            // disables the selected ids.
            enableDisable.DropDownItems.Add(new ToolStripMenuItem(LanguageService.GetString("Entity.Panel.Menu.Enable"), null, (s, e) => EnableDisable(PanelEntityType, Ids(), false)) { Name = "Enable" });
            enableDisable.DropDownItems.Add(new ToolStripMenuItem(LanguageService.GetString("Entity.Panel.Menu.Disable"), null, (s, e) => EnableDisable(PanelEntityType, Ids(), true)) { Name = "Disable" });
            AddMenu("Cut", m => m.Cut, CopyEntities);
            AddMenu("Copy", m => m.Copy, CopyEntities);
            // A paste with exactly one row selected links onto that entity; with none or several
            // selected, destItem is null and the paste goes into the list's parent.
            AddMenu("Paste", m => m.Paste, () => Drop(Clipboard.GetDataObject(), SelectedEntities.Length == 1 ? SelectedEntities[0] : null));
            AddMenu("CopyEmailAddress", m => m.CopyEmailAddress, CopyEmailAddresses);
            AddMenu("NewFax", m => m.NewFax, () => OpenModule("Fax.Detail.Modules.frmFaxOut", "Fax.Detail.SupportedKeys.Load"));
            AddMenu("NewRecording", m => m.NewRecording, () => OpenModule("Recording.Capture.Modules.frmCapture", "Recording.Capture.SupportedKeys.Load"));
            // These actions use only the first selected entity; whether they appear depends
            // entirely on the flags from _GetPanelMenus.
            AddMenu("NewSkypeCall", m => m.NewSkypeCall, () => Actions.PerformAction("Skype.Modules.SkypeClient", "Skype.SupportedKeys.StartAudio", this, new StartAudioArgs(new[] { SelectedEntities[0].Skype })));
            AddMenu("NewSkypeIM", m => m.NewSkypeIM, () => Actions.PerformAction("Skype.Modules.SkypeClient", "Skype.SupportedKeys.StartIM", this, new StartIMArgs(SelectedEntities[0].Skype)));
            AddMenu("Facebook", m => m.Facebook, () => Process.Start(SelectedEntities[0].Facebook));
            AddMenu("Twitter", m => m.Twitter, () => Process.Start(SelectedEntities[0].Twitter));
            AddMenu("LinkedIn", m => m.LinkedIn, () => Process.Start(SelectedEntities[0].LinkedIn));
            AddMenu("GooglePlus", m => m.GooglePlus, () => Process.Start(SelectedEntities[0].GooglePlus));
            AddMenu("ShowWebsite", m => m.ShowWebsite, () => Process.Start(SelectedEntities[0].Website));
        }

        public ListView ListView { get { return m_lvwList; } }

        /// <summary>
        /// Every subclass must supply the entity type, a comparer, a bind item factory for rows,
        /// and the loading of entities for a parent and relation.
        /// </summary>
        public abstract EntityType PanelEntityType { get; }
        public abstract EntityComparer _GetEntityComparer();
        public abstract IListViewBindItem _NewBindItem();
        protected abstract IList<T> _LoadEntities(IEntityItem entityItem, EntityRelationType relationType);

        public virtual EntityType ChildPanelDefaultEntityType { get { return EntityType.Empty; } }
        public virtual EntityRelationType ChildPanelDefaultRelationType { get { return EntityRelationType.Empty; } }
        public virtual void DeleteItem(IEntityItem entity) { }
        public virtual void EnableDisable(EntityType entityType, IList<Guid> ids, bool ifDisable) { }
        /// <summary>
        /// By default every menu is off, there are no child relations or content items, and every
        /// drop is refused, so a subclass that overrides none of these gets a read-only list.
        /// </summary>
        protected virtual PanelMenus _GetPanelMenus(IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems) { return new PanelMenus(); }
        protected virtual IDictionary<EntityType, IList<EntityRelationType>> _GetChildPanelRelations() { return new Dictionary<EntityType, IList<EntityRelationType>>(); }
        protected virtual IList<ItemType> _GetPanelContentItems(IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems) { return new List<ItemType>(); }
        protected virtual DragDropEffects _GetDropEffect(object dropObj, IEntityItem destItem) { return DragDropEffects.None; }

        public IEntityItem ParentEntity { get; private set; }
        public EntityRelationType ParentRelation { get; private set; }
        /// <summary>
        /// Asks the owner whether this panel is the one it shows.
        /// </summary>
        public bool IfVisible { get { return m_parent == null || m_parent.IfVisible(this); } }
        public PanelMenus PanelMenus { get { return m_panelMenus; } }
        public IList<ItemType> PanelContentItems { get { return m_panelItems; } }

        public IDictionary<EntityType, IList<EntityRelationType>> ChildPanelRelations
        {
            // Used when entities are dropped onto a row, to pick the relation for the dragged
            // type.
            get { return m_relations ?? (m_relations = _GetChildPanelRelations()); }
        }

        public IEntityItem[] SelectedEntities
        {
            // Rebuilt from the rows on every call, in row order.
            get { return m_lvwList.Items.Cast<EntityListViewItem>().Where(i => i.Selected).Select(i => i.ListViewBindItem.Item).ToArray(); }
        }

        /// <summary>The entities in the list, in their shown order.</summary>
        public IEntityItem[] Entities
        {
            get { return m_lvwList.Items.Cast<EntityListViewItem>().Select(i => i.ListViewBindItem.Item).ToArray(); }
        }

        /// <summary>
        /// ParentEntity and ParentRelation are set first because the hooks called during loading
        /// and in RaiseSelectedEntitiesChanged read them.
        /// </summary>
        public void LoadItems(IEntityItem parentEntity, EntityRelationType parentRelation)
        {
            ParentEntity = parentEntity;
            ParentRelation = parentRelation;
            m_lvwList.BeginUpdate();
            try
            {
                // Clearing drops the previous selection, so every reload starts with nothing
                // selected.
                m_lvwList.Items.Clear();
                foreach (T entity in _LoadEntities(parentEntity, parentRelation))
                {
                    IListViewBindItem bind = _NewBindItem();
                    bind.Item = entity;
                    m_lvwList.Items.Add(new EntityListViewItem(bind));
                }
                // Sorting happens inside the outer BeginUpdate, so the list repaints once, after
                // EndUpdate.
                Reorder(_GetEntityComparer());
            }
            finally
            {
                m_lvwList.EndUpdate();
            }
            // Runs after the list is rebuilt, so menus and listeners see the new, empty selection.
            RaiseSelectedEntitiesChanged();
        }

        /// <summary>Sorts A-Z (ascending) or Z-A, and keeps the direction.</summary>
        public void Sort(SortOrder order)
        {
            // The hook may return a fresh comparer, so the direction is set on it and saved before
            // the rows are reordered.
            EntityComparer comparer = _GetEntityComparer();
            comparer.SortOrder = order;
            comparer.SaveConfig();
            Reorder(comparer);
        }

        /// <summary>Puts the rows in the comparer's order (in the items themselves, which Mono's list view does not reorder).</summary>
        private void Reorder(EntityComparer comparer)
        {
            List<ListViewItem> items = m_lvwList.Items.Cast<ListViewItem>().ToList();
            // Sorts the row objects themselves. With NameComparer ascending, rows "b" and "a" end
            // up as "a", "b" under the current culture.
            items.Sort(comparer.Compare);
            m_lvwList.BeginUpdate();
            m_lvwList.Items.Clear();
            // Re-adding the rows in sorted order is what makes the new order visible.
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
            // Menus and content items are recomputed before the event fires, so handlers can read
            // PanelMenus and PanelContentItems for the new selection.
            m_panelMenus = _GetPanelMenus(ParentEntity, ParentRelation, SelectedEntities);
            m_panelItems = _GetPanelContentItems(ParentEntity, ParentRelation, SelectedEntities);
            if (SelectedEntitiesChanged != null)
                SelectedEntitiesChanged(this, this, SelectedEntities, ParentEntity);
        }

        public event MultiEntityEventHandler SelectedEntitiesChanged;

        private PanelMenus Menus()
        {
            // Refreshes the cached flags as a side effect, keeping PanelMenus in step with what
            // the menu last showed.
            return m_panelMenus = _GetPanelMenus(ParentEntity, ParentRelation, SelectedEntities);
        }

        private ToolStripMenuItem AddMenu(string name, Func<PanelMenus, bool> shown, System.Action action)
        {
            // The item's text comes from the language key "Entity.Panel.Menu." plus its name. The
            // name itself is kept as the item's Name.
            ToolStripMenuItem item = new ToolStripMenuItem(LanguageService.GetString("Entity.Panel.Menu." + name)) { Name = name };
            if (action != null) item.Click += (s, e) => action();
            m_menu.Items.Add(item);
            m_menuItems[item] = shown;
            return item;
        }

        /// <summary>
        /// The ids of the selected entities, in row order.
        /// </summary>
        private IList<Guid> Ids() { return SelectedEntities.Select(e => e.Id).ToList(); }

        /// <summary>Opens the detail window of a new entity of the panel's type.</summary>
        private void AddEntity()
        {
            // After the detail form opens, WatchSave links the first saved entity to the list's
            // parent. If there is no parent, no link is made.
            Actions.PerformAction("Entity.EntityDetail.Modules.FormManager", "Entity.EntityDetail.SupportedKeys.NewForm", this, new NewFormArgs(PanelEntityType));
            WatchSave(ParentEntity);
        }

        /// <summary>Opens the detail window of the focused entity.</summary>
        private void EditEntity()
        {
            // Falls back to the first selected row when no row has focus; with neither, nothing
            // opens.
            EntityListViewItem focused = (m_lvwList.FocusedItem ?? m_lvwList.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Selected)) as EntityListViewItem;
            if (focused == null) return;
            Actions.PerformAction("Entity.EntityDetail.Modules.FormManager", "Entity.EntityDetail.SupportedKeys.EditForm", this, new LoadFormArgs(focused.ListViewBindItem.Item.Entity));
            // An edit needs no new link, so null is passed and each save only reloads the list and
            // reselects the entity.
            WatchSave(null);
        }

        /// <summary>After each save in the detail window just opened the list shows the saved entity, a new one linked to the list's parent.</summary>
        private void WatchSave(IEntityItem linkTo)
        {
            // Takes the last open detail form as the one just opened. If none is open, nothing is
            // watched.
            frmEntityDetail form = Application.OpenForms.OfType<frmEntityDetail>().LastOrDefault();
            if (form == null) return;
            // The handler stays attached for the life of the form and runs on every save.
            form.Saved += (s, e) =>
            {
                EntityBase saved = new EntityBase(form.Detail.EntityType, form.Detail.Entity.Id);
                if (linkTo != null)
                    ServerProvider.Server.EntityRelationDB.Insert(linkTo.Entity, saved, LinkRelation());
                // Cleared after the first save, so only that save inserts a relation; later saves
                // only reload the list.
                linkTo = null;
                LoadItems(ParentEntity, ParentRelation);
                // Selects the saved entity by type and id, which SelectItems matches by Entity
                // equality.
                SelectItems(new IEntityItem[] { new EntityItem(saved.EntityType, saved.Id, null) });
            };
        }

        private void DeleteEntities()
        {
            foreach (IEntityItem entity in SelectedEntities)
                DeleteItem(entity);
            // Reloads once after all deletes, so removed rows disappear together.
            LoadItems(ParentEntity, ParentRelation);
        }

        /// <summary>Puts the selected entities on the clipboard as the entity drag item that drops read.</summary>
        private void CopyEntities()
        {
            DataObject data = new DataObject();
            // Stored under its own type, which DraggedObject finds through s_dropTypes, so a paste
            // here or in another panel links these entities.
            data.SetData(typeof(EntityDragItem), new EntityDragItem(PanelEntityType, SelectedEntities));
            Clipboard.SetDataObject(data);
        }

        private void CopyEmailAddresses()
        {
            // Loads each selected entity from the server and joins all of its addresses with "; ";
            // two addresses A and B become "A; B".
            string addresses = string.Join("; ", SelectedEntities.SelectMany(e => ServerProvider.Server.EntityDB.Load(e.EntityType, e.Id).Emails).Select(a => a.Address));
            // Clipboard.SetText rejects an empty string, so when there are no addresses the
            // clipboard is left as it was.
            if (addresses.Length > 0) Clipboard.SetText(addresses);
        }

        /// <summary>Opens a module's window for the selected entities.</summary>
        private void OpenModule(string moduleName, string loadKey)
        {
            // Creates a new module instance from the registered module info on every call, passes
            // it the selected entities, then shows its window.
            IModule module = ModuleInfoCollection.InstanceOf()[moduleName].CreateModule();
            module.PerformAction(loadKey, this, new MultiEntityArgs(PanelEntityType, SelectedEntities));
            module.ShowUI(false, null);
        }

        /// <summary>The relation a link into the list gets: the list's own, or a plain link where the list shows every relation.</summary>
        private EntityRelationType LinkRelation()
        {
            // For example, a list showing All or Empty links with Link, while a list showing one
            // specific relation links with that relation.
            return ParentRelation == EntityRelationType.All || ParentRelation == EntityRelationType.Empty ? EntityRelationType.Link : ParentRelation;
        }

        /// <summary>The effect of a drop: none when it carries nothing the panel links, or there is no entity to link to.</summary>
        private DragDropEffects DropEffect(IDataObject data, IEntityItem destItem)
        {
            object dropObj = DraggedObject(data);
            // Returns None when there is nothing the panel links, or when there is neither a
            // target row nor a parent to link to.
            if (dropObj == null || (destItem ?? ParentEntity) == null) return DragDropEffects.None;
            // The subclass receives the original destItem, which may be null for a drop into the
            // list.
            return _GetDropEffect(dropObj, destItem);
        }

        /// <summary>Links what a drop or paste carries to the entity it falls on, or into the list.</summary>
        private void Drop(IDataObject data, IEntityItem destItem)
        {
            // Repeats the drag-over test, so drops and pastes follow the same rules.
            if (DropEffect(data, destItem) != DragDropEffects.Link) return;
            object dropObj = DraggedObject(data);
            IEntityItem target = destItem ?? ParentEntity;
            if (dropObj is EntityDragItem)
            {
                EntityDragItem drag = (EntityDragItem)dropObj;
                // A drop into the list uses the list's own link relation; a drop onto a row uses
                // the first child relation listed for the dragged entity type.
                EntityRelationType relation = destItem == null ? LinkRelation() : ChildPanelRelations[drag.EntityType][0];
                // Dragged entities that equal the target are skipped, so an entity is never linked
                // to itself.
                foreach (IEntityItem entity in drag.Entities.Where(e => !e.Entity.Equals(target.Entity)))
                    ServerProvider.Server.EntityRelationDB.Insert(target.Entity, entity.Entity, relation);
                // Only a drop into the list changes its rows; a link onto a row leaves the rows as
                // they are.
                if (destItem == null) LoadItems(ParentEntity, ParentRelation);
                return;
            }
            // Fax and e-mail drag items are unwrapped into their argument arrays, so the code
            // below handles them the same way as arrays dropped directly.
            if (dropObj is FaxDragItem) dropObj = ((FaxDragItem)dropObj).Faxes;
            if (dropObj is EmailDragItem) dropObj = ((EmailDragItem)dropObj).Emails;
            // Each dropped item becomes an item relation from the target entity, keeping the
            // item's direction; anything that is not a fax or e-mail array is read as phone calls.
            IEnumerable<ItemRelation> links =
                dropObj is NewFaxEventArgs[] ? ((NewFaxEventArgs[])dropObj).Select(f => new ItemRelation(target.EntityType, target.Id, ItemType.Fax, f.Fax.Id, f.ItemDirection))
                : dropObj is NewEmailEventArgs[] ? ((NewEmailEventArgs[])dropObj).Select(m => new ItemRelation(target.EntityType, target.Id, ItemType.Email, m.Email.Id, m.ItemDirection))
                : ((NewPhoneEventArgs[])dropObj).Select(p => new ItemRelation(target.EntityType, target.Id, ItemType.Phone, p.Phone.Id, p.ItemDirection));
            // Existing relations are checked one by one, so dropping the same items again adds no
            // duplicate links.
            foreach (ItemRelation link in links)
                if (!ServerProvider.Server.ItemRelationDB.Contains(link.LeftType, link.LeftId, link.RightType, link.RightId, link.Direction))
                    ServerProvider.Server.ItemRelationDB.Insert(link);
        }

        private IEntityItem ItemAt(int screenX, int screenY)
        {
            // Converts the screen point from the drag event into list view coordinates before the
            // hit test.
            var point = m_lvwList.PointToClient(new System.Drawing.Point(screenX, screenY));
            var item = m_lvwList.GetItemAt(point.X, point.Y) as EntityListViewItem;
            // Returns null when the point is over no row or over a row that is not an
            // EntityListViewItem.
            return item == null ? null : item.ListViewBindItem.Item;
        }

        private static object DraggedObject(IDataObject data)
        {
            // With no data object, nothing can be dropped.
            if (data == null) return null;
            // rows dragged out of a fax or e-mail list: its selected rows, as the list's drag item
            TreeListNode node = data.GetData(typeof(TreeListNode)) as TreeListNode;
            // A node dragged from a fax or e-mail tree list stands for that list's whole
            // selection, not just the node under the pointer.
            if (node != null && node.TreeList is ctrlBaseTreeList<NewFaxEventArgs>)
                return new FaxDragItem(null, ((ctrlBaseTreeList<NewFaxEventArgs>)node.TreeList).SelectionArgs.ToArray());
            if (node != null && node.TreeList is ctrlBaseTreeList<NewEmailEventArgs>)
                return new EmailDragItem(null, ((ctrlBaseTreeList<NewEmailEventArgs>)node.TreeList).SelectionArgs.ToArray());
            // Takes the first type present, in s_dropTypes order, so when several are present an
            // entity drag item takes precedence over faxes, e-mails and calls.
            Type type = s_dropTypes.FirstOrDefault(t => data.GetDataPresent(t));
            return type == null ? null : data.GetData(type);
        }
    }

    /// <summary>The panel of the entities of a type that has no panel of its own (the right side of a tab).</summary>
    public class ctrlRelatedEntityPanel : ctrlEntityListViewPanel<IEntityItem>
    {
        private readonly EntityType m_type;

        /// <summary>
        /// The type shown is fixed when the panel is built.
        /// </summary>
        public ctrlRelatedEntityPanel(IMultiPanel parent, EntityType type) : base(parent) { m_type = type; }

        public override EntityType PanelEntityType { get { return m_type; } }

        public override EntityComparer _GetEntityComparer() { return new NameComparer(); }

        public override IListViewBindItem _NewBindItem() { return new EntityBindItem<IEntityItem>(); }

        protected override PanelMenus _GetPanelMenus(IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems)
        {
            // Add is always shown; Edit needs a selection; Delete needs a selection and either the
            // delete permission or an administrator.
            return new PanelMenus
            {
                Add = true,
                Edit = selectedItems.Length != 0,
                Delete = selectedItems.Length != 0 && (Config.Administration.IsAllowed(Config.Permission.AllowDeleteEntity) || Global.Global.IsAdministrator)
            };
        }

        /// <summary>
        /// Deletes through the shared cache. The base class reloads the list after all the selected
        /// entities are deleted.
        /// </summary>
        public override void DeleteItem(IEntityItem entity) { Access.Cache.Shared.CommonDB.Delete(entity.Entity); }

        protected override IList<IEntityItem> _LoadEntities(IEntityItem entityItem, EntityRelationType relationType)
        {
            // With no parent there is nothing to relate to, so the list stays empty.
            if (entityItem == null) return new List<IEntityItem>();
            // Ids that the cache cannot turn into an entity item are dropped by the Where filter,
            // so missing entities show no row.
            return Access.Cache.Shared.EntityRelationDB.ListAllIds(entityItem.EntityType, entityItem.Id, m_type, relationType)
                .Select(id => Access.Cache.Shared.CommonDB.GetEntityItem(new EntityBase(m_type, id))).Where(i => i != null).ToList();
        }

        private class NameComparer : EntityComparer
        {
            /// <summary>
            /// New comparers start ascending; Sort then sets the chosen direction.
            /// </summary>
            public NameComparer() { SortOrder = SortOrder.Ascending; }

            public override int Compare(object x, object y)
            {
                // Compares the rows' displayed text using the current culture.
                int result = string.Compare(((EntityListViewItem)x).Text, ((EntityListViewItem)y).Text, StringComparison.CurrentCulture);
                // Negating the result reverses the order. Comparing "a" with "b" gives a negative
                // value, so in descending order it becomes positive and "b" comes first.
                return SortOrder == SortOrder.Descending ? -result : result;
            }
        }
    }
}
