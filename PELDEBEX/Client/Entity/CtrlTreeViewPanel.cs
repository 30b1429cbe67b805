/*
 * A user control that hosts a ctrlTreeView and acts as a single panel inside an IMultiPanel
 * parent. The constructor registers the panel as the tree view's ParentPanel and subscribes to
 * five of its events. Each of those events is re-raised with this panel as both sender and panel.
 * Menus and content items are cached in fields, rebuilt through virtual hooks on LoadItems and on
 * every selection change. Child relations are built lazily on first read. Subclasses override the
 * underscore hooks, register drop targets through InitDrop, and Dispose removes those targets
 * again.
 */
using System;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.DragDrop;
using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Main.BusinessPanel;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Client.Framework.Generic;
using System.Collections.Generic;
using PELDEBEX.Client.DragDrop;
namespace PELDEBEX.Client.Entity
{
    public partial class ctrlTreeViewPanel : UserControlEx, ITreeViewParent, ISinglePanel, IDisposable
    {
        /// <summary>
        /// With this constructor m_parentPanel is null, so IfVisible, which dereferences it, must
        /// not be read.
        /// </summary>
        public ctrlTreeViewPanel() : this( null )
        {
        }

        public ctrlTreeViewPanel( IMultiPanel parent )
        {
            this.InitializeComponent();

            // CtrlTreeView is read here and in each subscription below, so this code runs after
            // InitializeComponent.
            CtrlTreeView.ParentPanel = this;

            this.m_parentPanel = parent;

            CtrlTreeView.SelectedEntitiesChanged += new MultiEntityEventHandler(
                CtrlTreeView_SelectedEntitiesChanged
            );
            CtrlTreeView.OpenEntities += new MultiEntityEventHandler(
                CtrlTreeView_OpenEntities
            );
            CtrlTreeView.DeleteEntities += new MultiEntityEventHandler(
                CtrlTreeView_DeleteEntities
            );
            CtrlTreeView.PanelReceiveFocus += new MultiEntityEventHandler(
                CtrlTreeView_PanelReceiveFocus
            );
            CtrlTreeView.DoubleClickEntity += new MultiEntityEventHandler(
                CtrlTreeView_DoubleClickEntity
            );
        }

        public PanelLocation PanelLocation { get; set; }

        public ctrlTreeView CtrlTreeView { get; private set; }

        public bool IfShowDisabled { get; set; }

        public virtual void DeleteItem(IEntityItem entity)
        {}
        public virtual void EnableDisable(EntityType entityType, IList<Guid> ids, bool ifDisable)
        {
        }

        private readonly IMultiPanel m_parentPanel;

        private PanelMenus m_panelMenus;
        /// <summary>
        /// Filled on first read of ChildPanelRelations and then reused.
        /// </summary>
        private IDictionary<EntityType, IList<EntityRelationType>> m_panelRelations;
        private IList<ItemType> m_panelItems;

        //to be used externally for selected entities in datagrid on the tree view panel.
        public IEntityItem[] SelectedEntities
        {
            get { return CtrlTreeView.SelectedEntities; }
        }

        public bool IfVisible
        {
            // Visibility is decided by the parent, which is asked about this specific panel.
            get { return m_parentPanel.IfVisible( this ); }
        }

        public IEntityItem ParentEntity
        {
            get { return CtrlTreeView.ParentEntity; }
        }

        public EntityRelationType ParentRelation
        {
            get { return CtrlTreeView.ParentRelation; }
        }

        public virtual EntityType PanelEntityType
        {
            // Subclasses override this; the base panel reports no entity type.
            get { return EntityType.Empty; }
        }

        public PanelMenus PanelMenus
        {
            get { return m_panelMenus; }
        }

        public IDictionary<EntityType, IList<EntityRelationType>> ChildPanelRelations
        {
            get
            {
                // The default _GetChildPanelRelations returns null, so the field stays null and
                // the hook runs again on every read until an override returns a dictionary.
                if( m_panelRelations == null )
                    m_panelRelations = _GetChildPanelRelations();

                return m_panelRelations;
            }
        }

        public virtual EntityType ChildPanelDefaultEntityType
        {
            get { return EntityType.Empty; }
        }

        public virtual EntityRelationType ChildPanelDefaultRelationType
        {
            get { return EntityRelationType.Empty; }
        }

        public IList<ItemType> PanelContentItems
        {
            get { return m_panelItems; }
        }

        #region Public Methods

        public void LoadItems( IEntityItem parentEntity, EntityRelationType parentRelation )
        {
            DateTime dtStart = DateTime.UtcNow;

            // Menus and content items are built from the tree view's current ParentEntity,
            // ParentRelation and SelectedEntities, read before loadItems runs. They are not built
            // from this method's arguments.
            m_panelMenus = _GetPanelMenus( CtrlTreeView.ParentEntity, CtrlTreeView.ParentRelation, CtrlTreeView.SelectedEntities );
            m_panelItems = _GetPanelContentItems( CtrlTreeView.ParentEntity, CtrlTreeView.ParentRelation, CtrlTreeView.SelectedEntities );
            CtrlTreeView.loadItems( parentEntity, parentRelation );
            // Passes false as ifRaiseEvent. The base _SetButtons is empty, so any effect comes
            // from an override.
            SetButtons( false );
        }

        public void SelectItems( IEntityItem[] entities )
        {
            DateTime dtStart = DateTime.UtcNow;

            CtrlTreeView.selectItems( entities );
        }

        public void ClickItem( object itemTag )
        {
            DateTime dtStart = DateTime.UtcNow;

            _ClickItem( itemTag );
        }

        public void SetButtons( bool ifRaiseEvent )
        {
            DateTime dtStart = DateTime.UtcNow;

            _SetButtons( ifRaiseEvent );
        }

        public void RaiseItemStateChanged()
        {
            DateTime dtStart = DateTime.UtcNow;

            _RaiseItemStateChanged();
        }

        public void RaiseSelectedEntitiesChanged()
        {
            DateTime dtStart = DateTime.UtcNow;

            CtrlTreeView.raiseSelectedEntitiesChanged( true );
        }

        #endregion

        #region Public Events

        public event MultiEntityEventHandler SelectedEntitiesChanged;

        public event MultiEntityEventHandler OpenEntities;

        public event MultiEntityEventHandler DeleteEntities;

        public event MultiEntityEventHandler PanelReceiveFocus;

        public event MultiEntityEventHandler DoubleClickEntity;

        public event ItemStateEventHandler ItemStateChanged;

        #endregion

        #region Public Methods

        /// <summary>
        /// The explicit IDisposable implementation forwards to Control.Dispose, so a call through
        /// the interface also reaches the override below and removes the registered drop targets.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Dispose();
        }

        #endregion

        #region Private Event Handlers

        private void CtrlTreeView_SelectedEntitiesChanged( object sender, ISinglePanel panel,
                                                           IEntityItem[] entities, IEntityItem parentEntity )
        {
            DateTime dtStart = DateTime.UtcNow;

            // The caches are rebuilt before subscribers are notified, so a handler that reads
            // PanelMenus or PanelContentItems sees values for the new selection.
            m_panelMenus = _GetPanelMenus( CtrlTreeView.ParentEntity, CtrlTreeView.ParentRelation, CtrlTreeView.SelectedEntities );
            m_panelItems = _GetPanelContentItems( CtrlTreeView.ParentEntity, CtrlTreeView.ParentRelation, CtrlTreeView.SelectedEntities );

            // Re-raised with this panel as both sender and panel; skipped when there are no
            // subscribers.
            if( SelectedEntitiesChanged != null )
                SelectedEntitiesChanged( this, this, entities, parentEntity );
        }

        private void CtrlTreeView_OpenEntities( object sender, ISinglePanel panel,
                     IEntityItem[] entities, IEntityItem parentEntity )
        {
            DateTime dtStart = DateTime.UtcNow;

            if( OpenEntities != null )
                OpenEntities( this, this, entities, parentEntity );
        }

        private void CtrlTreeView_DeleteEntities( object sender, ISinglePanel panel,
                                                  IEntityItem[] entities, IEntityItem parentEntity )
        {
            DateTime dtStart = DateTime.UtcNow;

            if( DeleteEntities != null )
                DeleteEntities( this, this, entities, parentEntity );
        }

        private void CtrlTreeView_PanelReceiveFocus( object sender, ISinglePanel panel,
                     IEntityItem[] entities, IEntityItem parentEntity )
        {
            DateTime dtStart = DateTime.UtcNow;

            if( PanelReceiveFocus != null )
                PanelReceiveFocus( this, this, entities, parentEntity );
        }

        private void CtrlTreeView_DoubleClickEntity( object sender, ISinglePanel panel,
                     IEntityItem[] entities, IEntityItem parentEntity )
        {
            DateTime dtStart = DateTime.UtcNow;

            if( DoubleClickEntity != null )
                DoubleClickEntity( this, this, entities, parentEntity );
        }

        /// <summary>
        /// The sender argument is ignored; ItemStateChanged always reports this panel.
        /// </summary>
        public void raiseItemStateChanged(ISinglePanel sender, IDictionary<ItemButtonType, bool> itemStates)
        {
            DateTime dtStart = DateTime.UtcNow;

            if( ItemStateChanged != null )
                ItemStateChanged( this, this, itemStates );
        }

        #endregion
        /// <summary>
        /// The base implementation provides no tree; overrides return the items to show under
        /// parentEntity.
        /// </summary>
        public virtual IItemTree _LoadItems(IEntityItem parentEntity, EntityRelationType parentRelation)
        {
            return null;
        }

		#region Protected Methods

		public virtual DataObject _DragItem(object sender, Crownwood.DotNetMagic.Controls.StartDragEventArgs e)
		{
			return null;
		}

		/// <summary>
		/// By default nothing is checked or enabled, and an empty array is returned rather than
		/// null.
		/// </summary>
		public virtual IEntityItem[] _CheckItems( IEntityItem parentEntity, out bool ifCheck, out bool ifEnabled )
		{
			ifCheck = false;
			ifEnabled = false;

			return new IEntityItem[0];
		}

		public virtual void _SetButtons( bool ifRaiseEvent ){}

		protected virtual void _ClickItem( object itemTag )
		{}

		protected virtual void _RaiseItemStateChanged(){}

		protected virtual PanelMenus _GetPanelMenus( IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems )
		{
			return null;
		}

		/// <summary>
		/// The null returned here keeps ChildPanelRelations re-calling this hook on every read.
		/// </summary>
		protected virtual IDictionary<EntityType, IList<EntityRelationType>> _GetChildPanelRelations()
		{
			return null;
		}

		protected virtual IList<ItemType> _GetPanelContentItems( IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems )
		{
			return null;
		}

        #endregion
        /// <summary>
        /// Registers T's drag items as drop targets on CtrlTreeView, accepted from either the data
        /// grid or the tree view. The type name is used directly and the key adds an "s": a type
        /// named Contract gives "Contract" and "Contracts".
        /// </summary>
        protected void InitDrop<T>( DropActionDelegate dropAction, DropActionDelegate moveAction, DropEffectDelegate dropEffect ) where T : IGenericItem
        {
            string strType = typeof( T ).Name;
            string strKey = strType + "s";

            // The two DragSource flags are OR-ed and passed as one int. This registration has no
            // explicit drop type and runs dropAction.
            Facade.addSupportedDrop( CtrlTreeView, typeof( DragItem<T> ),
                (int)(DragSource.DataGridView | DragSource.TreeView), strType, strKey, dropEffect, dropAction );
            // A second registration for the MoveIntoNode drop type runs moveAction instead. Both
            // registrations share dropEffect.
            Facade.addSupportedDrop( CtrlTreeView, typeof( DragItem<T> ), DropType.MoveIntoNode,
                (int)(DragSource.DataGridView | DragSource.TreeView), strType, strKey, dropEffect, moveAction );
        }

        #region Protected Override Methods

        protected override void Dispose( bool disposing )
        {
            // Drop registrations for CtrlTreeView are removed whatever the disposing flag is, and
            // before the base class disposes the controls.
            Facade.removeSupportedDrop( CtrlTreeView );

            base.Dispose( disposing );
        }

        #endregion
    }
}
