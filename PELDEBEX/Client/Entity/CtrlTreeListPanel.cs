/*
 * A user control that wraps a ctrlTreeList and forwards calls and events between it and the code
 * that hosts the panel. The constructor plugs the virtual _loadItems and _checkItems hooks into
 * the list as its callbacks. It also re-raises the list's open and double-click events with the
 * panel itself as sender. Subclasses supply data by overriding the underscore hooks. The public
 * methods only pass through to the inner list or to _clickItem.
 */
using System.Windows.Forms;
using PELDEBEX.Client.DragDrop;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.DragDrop;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.Client.Framework.Generic;

namespace PELDEBEX.Client.Entity
{
	public partial class ctrlTreeListPanel : UserControlEx, ITreeListPanel
	{
		public ctrlTreeListPanel()
		{
			// InitControl and InitEvents both dereference m_ctrlTreeList, so they have to run
			// after InitializeComponent.
			this.InitializeComponent();

			this.InitControl();
			this.InitEvents();
		}

		private void InitEvents()
		{
			m_ctrlTreeList.OpenEntities += new TreeListMultiEntityEventHandler(
				m_ctrlTreeView_OpenEntities
			);
			m_ctrlTreeList.DoubleClickEntity += new TreeListMultiEntityEventHandler(
				m_ctrlTreeView_DoubleClickEntity
			);
		}

		private void InitControl()
		{
			// The delegates bind virtual methods, so a subclass's overrides run whenever the list
			// asks for items or check states.
			m_ctrlTreeList.LoadItems = new ctrlTreeList.LoadItemsDlg( _loadItems );
			m_ctrlTreeList.CheckItems = new ctrlTreeList.CheckItemsDlg( _checkItems );
		}

		#region ctrlTreeView Public Properties

		public ctrlTreeList CtrlTreeList
		{
			get { return m_ctrlTreeList; }
		}

		#endregion

		#region ctrlTreeView Public Methods

		public void LoadItems( IEntityItem rootEntity, IEntityItem parentEntity )
		{
			m_ctrlTreeList.loadItems( rootEntity, parentEntity );
		}

		public void SelectItems( IEntityItem[] entities )
		{
			m_ctrlTreeList.selectItems( entities );
		}

		public void ClickItem( object itemTag )
		{
			_clickItem( itemTag );
		}

		public void RaiseSelectedEntitiesChanged()
		{
		}

		#endregion
        public event TreeListMultiEntityEventHandler OpenEntities;
        public event TreeListMultiEntityEventHandler DoubleClickEntity;


        #region ctrlTreeView Private Event Handlers

        /// <summary>
        /// The list's own sender is dropped and this panel is passed instead. The null check skips
        /// raising when nobody has subscribed.
        /// </summary>
        private void m_ctrlTreeView_OpenEntities( ITreeListPanel sender, IEntityItem[] entities, IEntityItem parentEntity )
        {
            if( OpenEntities != null )
                OpenEntities( this, entities, parentEntity );
        }

        private void m_ctrlTreeView_DoubleClickEntity( ITreeListPanel sender, IEntityItem[] entities, IEntityItem parentEntity )
        {
            if( DoubleClickEntity != null )
                DoubleClickEntity( this, entities, parentEntity );
        }

        #endregion

        #region ctrlTreeView Protected Methods

        protected virtual IItemTree _loadItems(IEntityItem parentEntity)
		{
			return null;
		}

		/// <summary>
		/// By default nothing is checked or enabled, and an empty array is returned rather than
		/// null.
		/// </summary>
		protected virtual IEntityItem[] _checkItems( IEntityItem parentEntity, out bool ifCheck, out bool ifEnabled )
		{
			ifCheck = false;
			ifEnabled = false;

			return new Client.Framework.Business.IEntityItem[0];
		}

        #endregion
        protected virtual void _clickItem( object itemTag )
		{}
    }

}
