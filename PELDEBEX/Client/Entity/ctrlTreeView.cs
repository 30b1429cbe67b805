/*
 * A tree control that shows an item tree from its parent panel and reports selection, open,
 * delete, double-click and focus through multi-entity events. OnAfterSelect only marks a selection
 * as pending. The change is raised on mouse up, or 200 ms after the last key release, and
 * _raiseSelectedEntitiesChanged drops it when the set of full paths has not changed. Entering the
 * control starts a 500 ms timer that raises PanelReceiveFocus unless a selection stops it first.
 * loadItems rebuilds the nodes and applies check and enabled state, while selectItems selects
 * nodes that match given entities. A paint or focus error is logged and answered by a reload that
 * ends in Redraw.
 */
using System.Windows.Forms;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using System.Timers;
using System.Reflection;
using log4net;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Docking;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.DragDrop;
using PELDEBEX.Client.DragDrop;
using PELDEBEX.Client.Icon;
using PELDEBEX.Framework.Interface;
using PELDEBEX.Container;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Entity
{
    public class ctrlTreeView : TreeControl
    {
        /// <summary>
        /// Lets SelectedEntities run GetSelectedEntities on the UI thread when it is read from a
        /// timer thread.
        /// </summary>
        private delegate IEntityItem[] GetSelectedEntitiesDelegate();
        
        public delegate IItemTree LoadItemsDlg(IEntityItem parentEntity, EntityRelationType parentRelation);
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Colors for the node under the cursor during drag-over; that node's own colors are kept
        /// in m_preBackColor/m_preForeColor and put back when the cursor moves off, leaves or
        /// drops.
        /// </summary>
        private static readonly Color HighlightColor = Color.FromKnownColor(KnownColor.Highlight);
        private static readonly Color HighlightTextColor = Color.FromKnownColor(KnownColor.HighlightText);
        
        private delegate void RaiseSelectedEntitiesChangedDelegate(bool ifForce);
        /// <summary>
        /// Key-up debounce: started on key up while a change is pending and stopped by any mouse or
        /// key press. It elapses on a pool thread because no synchronizing object is set, so the
        /// raise goes through Invoke.
        /// </summary>
        private System.Timers.Timer m_timerKeyUpChangeSelection;
        /// <summary>
        /// Set by OnAfterSelect and cleared once the change is raised, by mouse up or the key
        /// timer, or when the focus timer fires.
        /// </summary>
        private bool m_ifSelectionChanged = false;
        /// <summary>
        /// While true, OnAfterSelect still restyles fonts but neither marks a pending change nor
        /// stops the focus timer, so selection made by selectItems raises no event.
        /// </summary>
        private bool m_ifSelectingItems = false;/*selecting items by list of entities*/
        double KeyUpChangeSelectionDuration = 200;// 200 ms
        /// <summary>
        /// Full paths of the last reported selection. _raiseSelectedEntitiesChanged compares
        /// against them to skip repeat events; loadItems clears the list and selectItems refills
        /// it.
        /// </summary>
        System.Collections.ArrayList m_prevSelectedIndices = new System.Collections.ArrayList();
        /// <summary>
        /// Nodes currently drawn bold, so the next OnAfterSelect can set them back to regular.
        /// </summary>
        List<Node> m_prevSelectedNodes = new List<Node>();
        /// <summary>
        /// Delegates are created on the first cross-thread call and reused afterwards.
        /// </summary>
        RaiseSelectedEntitiesChangedDelegate m_raiseSelectedEntitiesChanged = null;
        GetSelectedEntitiesDelegate m_getSelectedEntitiesDelegate = null;

        /// <summary>
        /// Started when the control is entered and stopped by OnAfterSelect, so a click that both
        /// enters and selects reports only the selection.
        /// </summary>
        System.Timers.Timer m_timerPanelEnter; 
        double PanelEnterDuration = 500;// 500 ms
        MultiEntityEventHandler m_panelReceiveFocus;
        
        /// <summary>
        /// ParentEntity and ParentRelation hold the last loadItems arguments; error recovery
        /// reloads with them, and every event passes ParentEntity.
        /// </summary>
        public IEntityItem ParentEntity = null;
        public IItemTree BindItemTree = null;
        public EntityRelationType ParentRelation;
        /// <summary>
        /// True for the whole of loadItems; check events are kept from the base control meanwhile.
        /// Read through IfLoadingList.
        /// </summary>
        private bool m_ifLoadingList = false;
        public Color CheckedBackColor = Color.Gold;
        public Color CheckedForeColor = Color.Black;
        /// <summary>
        /// When set, check changes are also kept from the base control, as during loading.
        /// </summary>
        public bool IfChecking = false;
        public Color DisabledBackColor = Color.LightGray;
        public Color DisabledForeColor = Color.Gray;
        /// <summary>
        /// Taken from the control's starting colors in initControls and put back by loadItems
        /// whenever the tree is enabled.
        /// </summary>
        public Color EnabledBackColor;
        public Color EnabledForeColor;
        public Color EnabledCheckBorderColor;

        private ITreeViewParent parentPanel;
        public ITreeViewParent ParentPanel
        {
            get { return parentPanel; }
            set { parentPanel = value; }
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public ctrlTreeView() 
        {
            // Timers must exist before initControlEvents hooks handlers that start them.
            this.InitializeComponent();
            initControls();
            initControlEvents();
        }

        private void initControls()
        {
            SuspendLayout();

            this.BorderStyle = TreeBorderStyle.None;

            this.AllowDrop = true;

            m_timerKeyUpChangeSelection = new System.Timers.Timer(KeyUpChangeSelectionDuration);
            m_timerKeyUpChangeSelection.Elapsed += new ElapsedEventHandler(m_timerKeyUpChangeSelection_Elapsed);

            m_timerPanelEnter = new System.Timers.Timer(PanelEnterDuration);
            m_timerPanelEnter.Elapsed += new ElapsedEventHandler(m_timerPanelEnter_Elapsed);

            // Snapshot taken before loadItems can switch to the disabled palette, so the enabled
            // look can be restored.
            EnabledBackColor = this.BackColor;
            EnabledForeColor = this.ForeColor;
            EnabledCheckBorderColor = CheckBorderColor;

            ImageList = ControlIconList.ImageList;
            
            ResumeLayout(false);
        }
        private void initControlEvents()
        {                        
            this.DragOver += new DragEventHandler(ctrlTreeView_DragOver);
            this.DragLeave += new System.EventHandler(this.ctrlTreeView_DragLeave);
            this.DragDrop += new DragEventHandler(ctrlTreeView_DragDrop);
            this.Enter += new EventHandler(ctrlTreeView_Enter);
        }

        /// <summary>
        /// OnAfterSelect
        /// </summary>
        public override void OnAfterSelect(Node n)
        {
            // Each call builds a new Font from the node's font. For example, selecting B after A
            // turns A regular and B bold.
            foreach (Node m_item in m_prevSelectedNodes)
            {
                m_item.NodeFont = new Font(m_item.NodeFont, FontStyle.Regular);
            }
            m_prevSelectedNodes.Clear();
            foreach (Node m_item in SelectedNodes)
            {
                //bolden selection
                m_item.NodeFont = new Font(m_item.NodeFont, FontStyle.Bold);
                m_prevSelectedNodes.Add(m_item);
            }
            
            // Returns after the font update, so programmatic selection still shows bold.
            if (m_ifSelectingItems) return;//when load list node for selecting, don't need raiseSelectedEntitiesChanged

            // A real selection outranks the pending focus notification.
            m_timerPanelEnter.Enabled = false;

            m_ifSelectionChanged = true;
        }

        /// <summary>
        /// OnMouseDown
        /// </summary>
        /// stop timer
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press cancels a pending key-up raise; the change is raised on release instead.
            m_timerKeyUpChangeSelection.Enabled = false;

            // The press position is the anchor OnNodeDrag uses to draw the drag cursors.
            if (!this.m_ifMouseLeftButtonPressed)
            {
                m_posMouseDown = Cursor.Position;
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// OnMouseUp
        /// </summary>
        /// stop timer, raise pending selection change, set m_ifMouseLeftButtonPressed = false
        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_timerKeyUpChangeSelection.Enabled = false;
            // Mouse selection is reported on release. With three Ctrl-clicks each release raises
            // once, and the path check drops repeats.
            if (m_ifSelectionChanged)
            {
                raiseSelectedEntitiesChanged(false);
                m_ifSelectionChanged = false;
            }
            m_ifMouseLeftButtonPressed = false;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// OnKeyDown
        /// </summary>
        /// stop timer, open or delete entities
        protected override void OnKeyDown(KeyEventArgs e)
        {
            m_timerKeyUpChangeSelection.Enabled = false;

            // Return opens and Delete deletes the current selection, with this control as sender
            // and a null panel; base runs afterwards.
            if (e.KeyCode == Keys.Return)
            {
                if (OpenEntities != null)
                    OpenEntities(this, null, SelectedEntities, ParentEntity);
            }
            else if (e.KeyCode == Keys.Delete)
            {
                if (DeleteEntities != null)
                    DeleteEntities(this, null, SelectedEntities, ParentEntity);
            }

            base.OnKeyDown(e);
        }
        
        /// <summary>
        /// OnKeyUp
        /// </summary>
        /// reset timer
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Each key up restarts the 200 ms wait. Down pressed three times 150 ms apart gives a
            // single event 200 ms after the third release.
            m_timerKeyUpChangeSelection.Enabled = false;
            if (m_ifSelectionChanged)
                m_timerKeyUpChangeSelection.Enabled = true;
            base.OnKeyUp(e);
        }

        /// <summary>
        /// raiseSelectedEntitiesChanged after waiting
        /// </summary>
        /// Why I need this: to fix no raise event afterSelect when multiselecting
        void m_timerKeyUpChangeSelection_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer repeats by default, so it is stopped before raising to get a single event.
            m_timerKeyUpChangeSelection.Enabled = false;
            raiseSelectedEntitiesChanged(false);
            m_ifSelectionChanged = false;
        }
        
        /// <summary>
        /// Callable from any thread. With ifForce true the event fires even when the selection is
        /// unchanged.
        /// </summary>
        public void raiseSelectedEntitiesChanged(bool ifForce)
        {
            if (this.InvokeRequired)
            {
                if (m_raiseSelectedEntitiesChanged == null)
                    m_raiseSelectedEntitiesChanged = new RaiseSelectedEntitiesChangedDelegate(this._raiseSelectedEntitiesChanged);
                // Invoke blocks the calling timer thread until the UI thread has raised the event.
                this.Invoke(m_raiseSelectedEntitiesChanged, new object[] { ifForce});
            }
            else
                this._raiseSelectedEntitiesChanged(ifForce);
        }
        private void _raiseSelectedEntitiesChanged(bool ifForce)
        {
            // The override never calls the base after-select, so the base control's handling runs
            // here once per reported change.
            base.OnAfterSelect(this.SelectedNode);

            if (!ifForce)
            {
                // Unchanged means the same count and every selected full path already recorded.
                // Previous {A\B, A\C} against {A\C, A\B} returns early; {A\B, A\D} raises because
                // A\D is missing.
                if (this.SelectedNodes.Count == m_prevSelectedIndices.Count)
                {
                    bool ifSame = true;
                    foreach (Node m_item in SelectedNodes)
                    {
                        if (!m_prevSelectedIndices.Contains(m_item.FullPath))
                        {
                            ifSame = false;
                            break;
                        }
                    }
                    if (ifSame)
                        return;
                }
            }
            // The new paths are recorded before raising, skipping null nodes.
            m_prevSelectedIndices.Clear();
            foreach (Node m_item in SelectedNodes)
            {
                if (m_item != null)
                    m_prevSelectedIndices.Add(m_item.FullPath);
            }

            _SelectedEntitiesChanged(this, null, SelectedEntities, ParentEntity);
        }
        
        private void _SelectedEntitiesChanged(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity)
        {
            if (SelectedEntitiesChanged != null)
                SelectedEntitiesChanged(sender, null, entities, parentEntity);
            // ParentPanel must be set before any change is raised; here buttons update with true,
            // while loadItems passes false.
            ParentPanel._SetButtons(true);
        }

        /// <summary>
        /// Read from pool threads too, for example by raisePanelReceiveFocus, so it marshals
        /// through Invoke.
        /// </summary>
        public IEntityItem[] SelectedEntities
        {
            get
            {
                if (this.InvokeRequired)
                {
                    if(m_getSelectedEntitiesDelegate == null)
                        m_getSelectedEntitiesDelegate = new GetSelectedEntitiesDelegate(GetSelectedEntities);
                    return (IEntityItem[])this.Invoke(m_getSelectedEntitiesDelegate);
                }
                else
                    return GetSelectedEntities();
            }
        }
        private IEntityItem[] GetSelectedEntities()
        {
            // Every selected node must implement IEntityItem or the cast throws. The order follows
            // SelectedNodes, and an empty selection gives an empty array.
            IEntityItem[] entities = new IEntityItem[this.SelectedNodes.Count];
            for (int i = 0; i < this.SelectedNodes.Count; i++)
            {
                IEntityItem node = (IEntityItem)this.SelectedNodes[i];
                entities[i] = node;
            }
            return entities;
        }

        Point m_posMouseDown;
        bool m_ifMouseLeftButtonPressed = false;
        Cursor m_cursorPrevious;
        Cursor m_cursorAllow;
        Cursor m_cursorDeny;

        protected override void OnDoubleClick(EventArgs e)
        {
            // Looks up the node at the screen cursor; a double click on empty space raises nothing
            // but base still runs.
            Node node = PELDEBEX.Library.FormLibrary.Common.findTreeNode(this, Control.MousePosition.X, Control.MousePosition.Y, true);
            if (node != null)
            {
                IEntityItem entity = (IEntityItem)node;
                if (DoubleClickEntity != null)
                    DoubleClickEntity(this, null, new IEntityItem[] {entity}, ParentEntity);
            }
            base.OnDoubleClick(e);
        }

        void ctrlTreeView_Enter(object sender, EventArgs e)
        {
            m_timerPanelEnter.Enabled = true;
        }
        void m_timerPanelEnter_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stops the repeating timer and clears the pending flag, so a later release does not
            // raise a change the focus event already carried.
            m_timerPanelEnter.Enabled = false;
            raisePanelReceiveFocus();
            m_ifSelectionChanged = false;
        }
        private void raisePanelReceiveFocus()
        {
            if (this.InvokeRequired)
            {
                if (m_panelReceiveFocus == null)
                    m_panelReceiveFocus = new MultiEntityEventHandler(this._PanelReceiveFocus);
                // SelectedEntities is read on the timer thread before the raise is marshalled; the
                // property does its own Invoke.
                this.Invoke(m_panelReceiveFocus, new object[]{ this, null, SelectedEntities, ParentEntity});
            }
            else
                _PanelReceiveFocus(this, null, SelectedEntities, ParentEntity);
        }
        void _PanelReceiveFocus(object sender, ISinglePanel panel, IEntityItem[] entities, IEntityItem parentEntity)
        {
            if (PanelReceiveFocus!=null)
                PanelReceiveFocus(sender, null, entities, parentEntity);
        }

        #region Event to ParentPanel
        public bool IfLoadingList
        {
            get { return m_ifLoadingList; }
        }
        /// <summary>
        /// Raises the <see cref="E:BeforeCheck"/> event.
        /// </summary>
        /// <param name="n">The n.</param>
        /// <returns>
        /// 	<c>true</c> if [is on before check] [the specified n]; otherwise, <c>false</c>.
        /// </returns>
        public override bool OnBeforeCheck(Node n)
        {
            // During loading or while IfChecking is set, the check is allowed without the base
            // control's before-check handling.
            if (!m_ifLoadingList && !IfChecking)
                return base.OnBeforeCheck(n);
            return true;
        }
        /// <summary>
        /// Raises the <see cref="E:AfterCheck"/> event.
        /// </summary>
        /// <param name="n">The n.</param>
        /// <returns></returns>
        public override void OnAfterCheck(Node n)
        {
            // Colors apply even during loading, so items checked by loadItems appear in
            // CheckedBackColor.
            if (n.Checked)
            {
                n.BackColor = CheckedBackColor;
                n.ForeColor = CheckedForeColor;
            }
            else
            {
                // Color.Empty lets the node fall back to the control's colors.
                n.BackColor = Color.Empty;
                n.ForeColor = Color.Empty;
            }
            if (!m_ifLoadingList && !IfChecking)
                base.OnAfterCheck(n);
        }
        private Node m_preNode = null;
        private Color m_preBackColor;
        private Color m_preForeColor;
        private void ctrlTreeView_DragOver(object sender, DragEventArgs e)
        {
            Node currentNode = PELDEBEX.Library.FormLibrary.Common.findTreeNode(this, Control.MousePosition.X, Control.MousePosition.Y, true);

            // Restores the previous node when the cursor has moved to another node or to empty
            // space.
            if (m_preNode != null && (currentNode == null || currentNode != m_preNode))
            {
                m_preNode.BackColor = m_preBackColor;
                m_preNode.ForeColor = m_preForeColor;
            }

            // Colors are saved only on arrival at a new node, so repeated DragOver events over one
            // node never save the highlight as its own colors. Moving A, A, B highlights A once,
            // then restores A and highlights B.
            if (currentNode != null && currentNode != m_preNode)
            {
                m_preBackColor = currentNode.BackColor;
                m_preForeColor = currentNode.ForeColor;
                currentNode.BackColor = HighlightColor;
                currentNode.ForeColor = HighlightTextColor;
            }
            m_preNode = currentNode;

            // A parameter without a node stands for a drop on empty space; the facade chooses the
            // effect from it.
            TreeViewParam param;
            if (currentNode == null)
                param = new TreeViewParam();
            else
                param = new TreeViewParam(currentNode);
            e.Effect = PELDEBEX.Client.DragDrop.Facade.getDropEffect(this, e, param);
        }

        private void ctrlTreeView_DragLeave(object sender, EventArgs e)
        {
            if (m_preNode != null)
            {
                m_preNode.BackColor = m_preBackColor;
                m_preNode.ForeColor = m_preForeColor;
                m_preNode = null;
            }
        }
        private void ctrlTreeView_DragDrop(object sender, DragEventArgs e)
        {
            // The target is found first, then the highlight is removed, so the node carries its
            // own colors during the drop action.
            Node currentNode = PELDEBEX.Library.FormLibrary.Common.findTreeNode(this, Control.MousePosition.X, Control.MousePosition.Y, true);
            if (m_preNode != null)
            {
                m_preNode.BackColor = m_preBackColor;
                m_preNode.ForeColor = m_preForeColor;
                m_preNode = null;
            }
            TreeViewParam param;
            if (currentNode == null)
                param = new TreeViewParam();
            else
                param = new TreeViewParam(currentNode);
            
            //process copy, move, merge..
            PELDEBEX.Client.DragDrop.Facade.doDropAction(this, e, param);
        }
        public override void OnNodeDrag(StartDragEventArgs e)
        {
            // Only left-button drags on a node start a drag; otherwise base is skipped too.
            if (System.Windows.Forms.Control.MouseButtons != MouseButtons.Left)
                return;
            if (((CancelNodeEventArgs)e).Node == null)
                return;

            // Two cursors are drawn from the dragged node at the press position, and
            // OnGiveFeedback switches between them.
            m_cursorPrevious = Cursor.Current;
            m_cursorAllow = ImageCursorDrag.drawDragCursor((Node)((CancelNodeEventArgs)e).Node, m_posMouseDown, true);
            m_cursorDeny = ImageCursorDrag.drawDragCursor((Node)((CancelNodeEventArgs)e).Node, m_posMouseDown, false);

            try
            {
                // The parent panel builds the drag data, and null cancels the drag. DoDragDrop
                // blocks until the drop ends, and finally restores the cursor even on error.
                IDataObject dataObject = ParentPanel._DragItem(this, e);
                if (dataObject != null)
                    DoDragDrop(dataObject, DragDropEffects.Link);
                base.OnNodeDrag(e);
            }
            finally
            {
                Cursor.Current = m_cursorPrevious;
            }
        }
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            // Custom cursors replace the defaults: allow for any effect but None, deny for None.
            e.UseDefaultCursors = false;
            if (e.Effect != DragDropEffects.None)
                Cursor.Current = m_cursorAllow;
            else
                Cursor.Current = m_cursorDeny;
            base.OnGiveFeedback(e);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion Component Designer generated code

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parentEntity"></param>
        /// <param name="parentRelation"></param>
        public void loadItems(IEntityItem parentEntity, EntityRelationType parentRelation)
        {
            // Set for the whole load and cleared in finally, even on the early return or an
            // exception.
            m_ifLoadingList = true;

            try
            {
                ParentEntity = parentEntity;
                ParentRelation = parentRelation;

                // With a null tree from the panel the control stays empty and disabled; the return
                // inside using still runs finally.
                Nodes.Clear();

                BindItemTree = ParentPanel._LoadItems(parentEntity, parentRelation);
                using (MeasureExecutionTime met = new MeasureExecutionTime("Add entities to TreeView"))
                {
                    if (BindItemTree == null)
                    {
                        this.Enabled = false;
                        return;
                    }
                    else
                        this.Enabled = true;

                    this.ImageIndex = BindItemTree.IndexNode;
                    this.SelectedImageIndex = BindItemTree.IndexOpen;

                    // The root item is the single top-level node. The first displayed node is
                    // taken as the one to expand and select.
                    Nodes.Add(BindItemTree.RootItem);
                    Node node = GetFirstDisplayedNode();
                    node.Expanded = true;

                    // Selecting the root scrolls to the top. The explicit OnAfterSelect bolds it
                    // and marks a pending change for the next release or key timer; then the
                    // selection and focus pointers are cleared.
                    SelectedNodes.Clear();
                    SelectedNode = node;
                    FocusNode = node;
                    this.EnsureDisplayed(node);
                    OnAfterSelect(node);

                    ParentEntity = parentEntity;

                    //restore
                    SelectedNode = null;
                    FocusNode = null;

                    bool ifCheckingItems;
                    bool ifEnabled;
                    // The panel returns the entities to check, whether checking is on, and whether
                    // the tree is enabled.
                    IEntityItem[] entityCheckItem = ParentPanel._CheckItems(parentEntity, out ifCheckingItems, out ifEnabled);

                    //check
                    CheckStates = ifCheckingItems ? CheckStates.TwoStateCheck : CheckStates.None;
                    if (ifCheckingItems)
                    {
                        CheckStates = ifCheckingItems ? CheckStates.TwoStateCheck : CheckStates.None;
                        // Each entity must be an ItemTreeNode for the array conversion. Checking
                        // runs while m_ifLoadingList is true, so nodes are colored but the base
                        // check events stay silent; the first checked node is selected and
                        // revealed.
                        ItemTreeNode[] nodes = BindItemTree.CheckItemRange((ItemTreeNode[])(new ArrayList(entityCheckItem).ToArray(typeof(ItemTreeNode))), true);
                        if (nodes.Length != 0)
                        {
                            //select
                            SelectedNodes.Clear();
                            this.SelectedNode = nodes[0];
                            this.FocusNode = nodes[0];
                            this.EnsureDisplayed(nodes[0]);
                            OnAfterSelect(nodes[0]);
                        }
                    }

                    // enabled
                    this.Enabled = ifEnabled;
                    // Disabled trees also use DisabledForeColor for the check border.
                    if (this.Enabled)
                    {
                        this.BackColor = EnabledBackColor;
                        this.ForeColor = EnabledForeColor;
                        this.CheckBorderColor = EnabledCheckBorderColor;
                    }
                    else
                    {
                        this.BackColor = DisabledBackColor;
                        this.ForeColor = DisabledForeColor;
                        this.CheckBorderColor = DisabledForeColor;
                    }

                    // Clearing the recorded paths makes the next raise after a load fire even if
                    // the paths match.
                    m_prevSelectedIndices.Clear();
                    ParentPanel._SetButtons(false);
                }
            }
            finally
            {
                m_ifLoadingList = false;
                // Error handlers set m_needToPaint before calling loadItems, so a reload triggered
                // by an error ends with Redraw.
                if (m_needToPaint)
                {
                    Redraw();
                }
            }
        }

        public void reloadItems()
        { }
        public void selectItems(IEntityItem[] entities)
        {
            // Reset in finally, so later user selection marks changes again.
            m_ifSelectingItems = true;

            try
            {
                // Both are cleared first; null entities leave nothing selected, and the next user
                // selection always raises.
                this.SelectedNodes.Clear();
                m_prevSelectedIndices.Clear();

                if (entities == null) return;

                // Each tree node takes the first remaining entity whose Entity is equal, and that
                // entity is removed. Entities [X, Y] against nodes n1(X), n2(Y), n3(X) select n1
                // and n2 but not n3.
                ArrayList entiArray = new ArrayList(entities);
                ItemTreeNode[] allNodes = BindItemTree.GetAllItems();
                
                for (int i = 0; i < allNodes.Length; i++)
                {
                    Node node = allNodes[i];
                    IEntityItem currentItem = (IEntityItem)allNodes[i];
                    
                    for (int j = 0; j < entiArray.Count; j++)
                    {
                        IEntityItem entity = (IEntityItem)entiArray[j];
                        if (entity.Entity.Equals(currentItem.Entity))
                        {
                            if (node != null)
                            {
                                node.Select();
                                // Recording the paths keeps a later raise with this same selection
                                // silent.
                                m_prevSelectedIndices.Add(node.FullPath);
                                entiArray.RemoveAt(j);
                                break;
                            }
                        }
                    }
                }

                if (SelectedNodes.Count != 0)
                {
                    this.EnsureDisplayed(SelectedNodes[0]);
                    this.FocusNode = SelectedNodes[0];
                }
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                m_needToPaint = true;
                this.loadItems(this.ParentEntity, this.ParentRelation);
            }
            finally
            {
                m_ifSelectingItems = false;
            }
        }
        /// <summary>
        /// addItem
        /// </summary>
        /// <param name="newItem"></param>
        /// <param name="parentItem"></param>
        public ItemTreeNode addItem(ItemTreeNode newItem, ItemTreeNode parentItem)
        {
            return BindItemTree.AddItem(newItem, parentItem);
        }
        /// <summary>
        /// updateItem
        /// </summary>
        /// <param name="item"></param>
        public ItemTreeNode updateItem(ItemTreeNode item)
        {
            return BindItemTree.UpdateItem(item);
        }
        /// <summary>
        /// moveItem
        /// </summary>
        /// <param name="item"></param>
        /// <param name="parentItem"></param>
        /// <returns></returns>
        public ItemTreeNode moveItem(ItemTreeNode item, ItemTreeNode parentItem)
        {
            return BindItemTree.MoveItem(item, parentItem);
        }
        /// <summary>
        /// removeItem
        /// </summary>
        /// <param name="item"></param>
        public bool removeItem(ItemTreeNode item)
        {
            return BindItemTree.RemoveItem(item);
        }
        /// <summary>
        /// checkItem
        /// </summary>
        /// <param name="item"></param>
        /// <param name="ifCheck"></param>
        /// <returns></returns>
        public bool checkItem(ItemTreeNode item, bool ifCheck)
        {
            // True when the tree's CheckItem returns a node.
            return (BindItemTree.CheckItem(item, ifCheck) != null);
        }
        #region event
        /// <summary>
        /// Raised with this control as sender, a null panel, the selected entities and
        /// ParentEntity.
        /// </summary>
        public event MultiEntityEventHandler SelectedEntitiesChanged;
        public event MultiEntityEventHandler OpenEntities;
        public event MultiEntityEventHandler DeleteEntities;
        public event MultiEntityEventHandler PanelReceiveFocus;
        public event MultiEntityEventHandler DoubleClickEntity;

        #endregion

        #region OnPaint, OnGotFocus
        /// <summary>
        /// m_needToPaint asks loadItems to finish with Redraw; m_ifRedrawing keeps paint errors
        /// during Redraw from starting another reload.
        /// </summary>
        private bool m_needToPaint = false;
        private bool m_ifRedrawing = false;
        /// <summary>
        /// A drawing error does not reach the message loop. It is logged and, unless Redraw is
        /// painting, the tree is rebuilt.
        /// m_needToPaint makes loadItems end with Redraw.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);
                // A successful paint clears any pending redraw request.
                m_needToPaint = false;
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                // Only logs while Redraw runs, so its Refresh cannot start a reload loop.
                if (m_ifRedrawing) return;
                m_needToPaint = true;
                this.loadItems(this.ParentEntity, this.ParentRelation);
            }
        }

        /// <summary>
        /// Focus errors get the same log-and-reload recovery as paint errors.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            try
            {
                base.OnGotFocus(e);
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                m_needToPaint = true;
                this.loadItems(this.ParentEntity, this.ParentRelation);
            }
        }

        private void Redraw()
        {
            try
            {
                // The flag is set before Refresh so paint errors are only logged. Collapsing and
                // expanding everything re-lays the tree, the first displayed node is then
                // selected, and both flags are cleared in finally.
                m_ifRedrawing = true;
                this.Refresh();
                this.CollapseAll();
                this.ExpandAll();
                Node node = GetFirstDisplayedNode();
                this.SelectedNodes.Clear();
                this.SelectedNode = node;
                m_logger.Debug("Xbug - Redraw");
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
            }
            finally
            {
                m_ifRedrawing = false;
                m_needToPaint = false;
            }
        }
        #endregion
    }
}
