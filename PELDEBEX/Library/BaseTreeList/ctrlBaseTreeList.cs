/*
 * Shows the rows of a host-supplied DataTable as a DevExpress tree, keyed by the UID column with
 * ParentID giving the parent, and keeps a dictionary from each UID to the T argument object its
 * row was built from. LoadData binds the table and the host. The add, update and remove methods
 * then keep table rows and dictionary entries in step, calling back to the host to fill rows and
 * to decide visibility. Most public operations check InvokeRequired and run a cached delegate for
 * the underscore-prefixed method on the UI thread. Focus and selection changes only set flags; a
 * 200 ms timer, restarted by key-up and by the Set methods, later raises AsyncFocusedNodeChanged
 * and AsyncSelectionChanged once and skips repeats.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.ViewInfo;
using log4net;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Container;
using PELDEBEX.Client.Framework.BaseTreeList;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Library.BaseTreeList
{
    /// <summary>
    /// T is constrained to IBaseTreeListArgs, so every argument exposes UID and IfHighlight, which
    /// the dictionary lookups and the cell painter rely on. Members that read m_uidTable or
    /// m_dataTable need LoadData to have run first, because both are null until then.
    /// </summary>
    public class ctrlBaseTreeList<T> : TreeList, IBaseTreeList where T : IBaseTreeListArgs
    {
        #region Constants
        /// <summary>
        /// Delay in milliseconds for the async-event timer. A burst of focus or selection changes
        /// produces one notification, 200 ms after the last restart.
        /// </summary>
        private const double KeyUpChangeFocusDuration = 200.0;
        #endregion

        #region Variables

        #region Thread-Safe Controls
        /// <summary>
        /// Static, so it is shared by every instance with the same T, and the static constructor
        /// assigns it once per closed generic type.
        /// </summary>
        private static readonly ILog m_logger;
        /// <summary>
        /// Each marshalling delegate is created on the first cross-thread call and reused
        /// afterwards. Every *Dlg and *Delegate field below follows the same pattern.
        /// </summary>
        private SelectionArgsDlg m_selectionArgsDlg;
        private FocusedArgsDlg m_focusedArgsDlg;
        private FindArgsDelegate m_findArgs;
        #endregion
        
        #region Thread-Safe Style-Controls
        /// <summary>
        /// Bound data source supplied by the host in LoadData. Every node is a row here, and the
        /// UID column is what links a node back to its argument.
        /// </summary>
        private DataTable m_dataTable = null;
        private ITreeListHost<T> m_treeListHost = null;
        /// <summary>
        /// Maps UID to an entry holding the current argument. It is created empty on each LoadData
        /// and must stay in step with m_dataTable, because rows without an entry are ignored by
        /// lookups, filtering and drawing.
        /// </summary>
        private IDictionary<string, ObjectEntry<T>> m_uidTable = null;
        #endregion
        
        #region Thread-Safe Dlgs for Multi-Threading

        #region Filter
        private RefreshFilterDlg m_refreshFilter;
        #endregion
        
        #region Reset
        private ResetAllDlg m_resetAllDlg;
        #endregion
        
        #region AddArgsRange
        private AddArgsRangeDlg m_addArgsRange;
        /// <summary>
        /// Backing multicast delegate for the NodesAdded event. The other _Nodes* and _Key* fields
        /// back their events the same way.
        /// </summary>
        private NodeEventDlg _NodesAdded;
        #endregion
        
        #region UpdateArgsRange
        private UpdateArgsRangeDlg m_updateArgsRange;
        private NodeEventDlg _NodesUpdated;
        #endregion

        #region RemoveArgsRange
        private RemoveArgsRangeDlg m_removeArgsRange;
        private RemoveSelectedNodesDlg m_removeSelectedNodes;
        private NodeEventDlg _NodesRemoved;
        #endregion

        #region MoveFocusToTop
        private MoveFocusToTopDelegate m_moveFocusToTop;
        #endregion

        #region FocusedNodeChanged
        /// <summary>
        /// Set by the focus-changed handler and cleared after the timer or a mouse-up has raised
        /// events. Key-up and the Set methods restart the timer only while this flag or
        /// m_ifSelectionChanged is true.
        /// </summary>
        private bool m_ifFocusedChanged = false;
        /// <summary>
        /// Last FocusedNodeChanged arguments, passed on to AsyncFocusedNodeChanged subscribers when
        /// the delayed event fires. It is null until the first focus change, and a forced pass
        /// before then passes null.
        /// </summary>
        private FocusedNodeChangedEventArgs m_prevFocusedEventArgs = null;
        /// <summary>
        /// Argument that was focused at the last async focus pass. It is watched so that its
        /// highlight can be cleared once focus moves on.
        /// </summary>
        private T m_prevFocusedObject = default(T);
        private FocusedNodeChangedDlg m_raiseAsyncFocusedNodeChanged;
        private DoWorkDelegate m_setAsyncFocusedNodeChanged;
        private FocusedNodeChangedDlg _AsyncFocusedNodeChanged;
        #endregion
        
        #region SelectionChanged
        private DoWorkDelegate _raiseAsyncSelectionChanged;
        private bool m_ifSelectionChanged = false;
        private DoWorkDelegate m_setAsyncSelectionChanged;
        private SelectionChangedDlg _AsyncSelectionChanged;
        #endregion

        #region Async-Events
        /// <summary>
        /// Node that was focused when the async focus event was last raised. An unforced pass
        /// compares against it to skip unchanged focus.
        /// </summary>
        private TreeListNode m_prevFocusedNode = null;
        private RaiseAsyncEventsDelegate m_raiseAsyncEvents;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the elapsed
        /// handler goes through the marshalling RaiseAsyncEvents.
        /// </summary>
        private System.Timers.Timer m_timerAsyncEvent = null;
        #endregion

        #region Highlight
        private HighlightArgsDlg m_highlightArgs;
        private HighlightArgsRangeDlg m_highlightArgsRange;
        /// <summary>
        /// Re-entrancy guard: while it is true, nested _HighlightArgs calls skip their own
        /// NodesHighlighted event and repaint, leaving both to the outermost caller.
        /// </summary>
        private bool m_ifHighlighting = false; //to avoid multi-threading confliction
        /// <summary>
        /// Argument that was highlighted while it held focus. Such a highlight survives the next
        /// focus move instead of being cleared.
        /// </summary>
        private T m_prevFocusedHighlightedObject = default(T);
        private NodeEventDlg _NodesHighlighted;
        #endregion

        #region Key and Mouse Events
        private NodeEventDlg _KeyOpen;
        private NodeEventDlg _KeyDelete;
        #endregion

        #endregion

        //a fake variable for invokering sort event
        private bool m_ifFirstMoveFocus = true;

        //previous focused node
        private int m_indexPrevFocusedNode = -1;

        //previous selected indices
        private readonly IList<int> m_prevSelectedIndices = new List<int>();

        //if need UI async events
        private bool m_enableAsyncEvents = true;

        //if performance highlight rows
        private bool m_ifEnableHighlight = true;

        //if supports in-place key event
        private bool m_enableKeyEvents = true;

        //if supports in-place mouse event
        private bool m_enableMouseEvents = true;

        //The current module is doing a database load, Such as Script Definition, Add, Update, Delete
        private IEntityItem m_loadingEntity = null;

        #endregion
        
        #region Constructor
        /// <summary>
        /// Runs once per closed generic type. Besides creating the logger, it replaces the active
        /// localizer for DevExpress editors, a static setting shared by all of them, with
        /// EmptyLocalizer.
        /// </summary>
        static ctrlBaseTreeList()
        {
            m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            DevExpress.XtraEditors.Controls.Localizer.Active 
                = new EmptyLocalizer();
        }

        /// <summary>
        /// No data is bound here; IfLoaded stays false until LoadData completes.
        /// </summary>
        public ctrlBaseTreeList()
            : base()
        {
            InitControls();
            InitEvents();
            IfLoaded = false;
        }
        #endregion
        
        #region Initializations
        /// <summary>
        /// FilterNodes and the FilterNode handler below depend on filtering being enabled, since
        /// that is how the host's visibility rules reach the tree.
        /// </summary>
        private void InitControls()
        {
            OptionsBehavior.EnableFiltering = true;
            OptionsBehavior.AllowIncrementalSearch = true;
            OptionsBehavior.AllowExpandOnDblClick = true;
            OptionsBehavior.ExpandNodeOnDrag = true;
        }
        
        private void InitEvents()
        {
            // The timer keeps its default AutoReset, so the Elapsed handler switches it off itself
            // to fire only once per restart.
            m_timerAsyncEvent = new System.Timers.Timer(KeyUpChangeFocusDuration);
            m_timerAsyncEvent.Elapsed += 
                new ElapsedEventHandler(m_timerAsyncEvent_Elapsed);
            
            SelectionChanged += new EventHandler(ctrlBaseTreeList_SelectionChanged);
            FocusedNodeChanged += new FocusedNodeChangedEventHandler(ctrlBaseTreeList_FocusedNodeChanged);
            DragEnter += new DragEventHandler(ctrlBaseTreeList_DragEnter);
            FilterNode += new FilterNodeEventHandler(ctrlBaseTreeList_FilterNode);
            CustomDrawColumnHeader += new CustomDrawColumnHeaderEventHandler(ctrlBaseTreeList_CustomDrawColumnHeader);
            // m_ifEnableHighlight still holds its initial true here, so the painter is always
            // subscribed at construction. The EnableHighlight setter adds or removes it later.
            if (m_ifEnableHighlight)
                CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(ctrlBaseTreeList_CustomDrawNodeCell);

            this.KeyDown += new KeyEventHandler(ctrlBaseTreeList_KeyDown);
            this.KeyUp += new KeyEventHandler(ctrlBaseTreeList_KeyUp);
            this.MouseDown += new MouseEventHandler(ctrlBaseTreeList_MouseDown);
            this.MouseUp += new MouseEventHandler(ctrlBaseTreeList_MouseUp);
            this.DoubleClick += new EventHandler(ctrlBaseTreeList_DoubleClick);

            //for correctly move focus while sorting
            this.EndSorting += new EventHandler(ctrlBaseTreeList_EndSorting);
        }
        #endregion

        #region Exposed Properties
        #region SelectionArgs
        /// <summary>
        /// Gets the current selectiong arguments
        /// </summary>
        public IList<T> SelectionArgs
        {
            // From a worker thread the read blocks inside Invoke until the UI thread has built the
            // list.
            get
            {
                if (InvokeRequired)
                {
                    if (m_selectionArgsDlg == null)
                        m_selectionArgsDlg 
                            = new SelectionArgsDlg(_SelectionArgs);
                    return (IList<T>)
                        this.Invoke(m_selectionArgsDlg);
                }
                else
                {
                    return _SelectionArgs();
                }

            }
        }

        /// <summary>
        /// Copies SelectionArgs into a list typed by the interface; no cast is needed because T is
        /// constrained to IBaseTreeListArgs. The copy is a new list, so changing it does not touch
        /// the selection.
        /// </summary>
        public IList<IBaseTreeListArgs> SelectionArgsEx
        {
            get
            {
                IList<T> argsT = SelectionArgs;
                IList<IBaseTreeListArgs> args 
                    = new List<IBaseTreeListArgs>();
                foreach (T t in argsT)
                {
                    args.Add(t);
                }
                return args;
            }
        }
        /// <summary>
        /// Gets the current selectiong arguments
        /// </summary>
        private IList<T> _SelectionArgs()
        {
            // The result follows the order of Selection. Example: three selected nodes, where one
            // is hidden by the filter and one has a UID missing from m_uidTable, yield a
            // one-element list.
            List<T> args = new List<T>();
            for (int i = 0; i < Selection.Count; i++)
            {
                //filtered objects are invisible
                if (!Selection[i].Visible) continue;
                string uid = (string)Selection[i]["UID"];
                if(m_uidTable.ContainsKey(uid))
                    args.Add(m_uidTable[uid].Args);
            }
            return args;
        }
        #endregion

        #region FocusedArgs
        /// <summary>
        /// Gets the focused argument
        /// </summary>
        public T FocusedArgs
        {
            get
            {
                if (InvokeRequired)
                {
                    if (m_focusedArgsDlg == null)
                        m_focusedArgsDlg 
                            = new FocusedArgsDlg(_FocusedArgs);
                    return (T)
                        this.Invoke(m_focusedArgsDlg);
                }
                else
                {
                    return _FocusedArgs();
                }
            }
        }

        /// <summary>
        /// Gets the focused argument
        /// </summary>
        private T _FocusedArgs()
        {
            // Returns default(T) when there is no focused node, when it has lost the Focused
            // state, when the filter hides it, or when its UID has no dictionary entry.
            if (FocusedNode == null 
                || !FocusedNode.Focused 
                || !FocusedNode.Visible)
                return default(T);
            string uid = (string)FocusedNode["UID"];
            if (!m_uidTable.ContainsKey(uid))
                return default(T);
            return m_uidTable[uid].Args;
        }
        #endregion

        #region MoveFocusOnSorting
        /// <summary>
        /// Moves focus to the top after the first sorting event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctrlBaseTreeList_EndSorting(object sender, EventArgs e)
        {
            // Nodes.IndexOf searches only top-level nodes, so the recorded index is -1 when a
            // child node or nothing is focused.
            m_indexPrevFocusedNode = Nodes.IndexOf(FocusedNode);
            // Only the first sort after construction moves focus to the top; later sorts keep the
            // user's focus.
            if (m_ifFirstMoveFocus)
            {
                m_ifFirstMoveFocus = false;
                _MoveFocusToTop();
            }
        }
        #endregion

        #region FixFocusOnEmptyFilter
        /// <summary>
        /// This method fixes the non-existing focused node issue 
        /// after filtering
        /// </summary>
        private void FixFocusedNode()
        {
            // Considers only top-level nodes. It first searches forward from the node after the
            // last recorded focus index, then backward.
            TreeListNode node = null;
            
            //The first step is try to find the next visible node
            int i = m_indexPrevFocusedNode + 1;
            for (; i < Nodes.Count; i++)
            {
                TreeListNode nodei = Nodes[i];
                if (nodei.Visible)
                {
                    node = nodei;
                    break;
                }
            }
            
            //If no subsequent visible node exists, find the previous one
            if (node == null)
            {
                // Example: last index 5 of 10 nodes scans back from 4. Last index 12 with 10 nodes
                // gives 10 > 11 as false, so the scan starts at 9. An index of -1 makes the
                // forward loop cover the whole list, and j becomes -2, so the backward loop does
                // not run.
                int j = Nodes.Count > m_indexPrevFocusedNode - 1
                    ? m_indexPrevFocusedNode - 1
                    : Nodes.Count - 1;
                for (i = j; i >= 0; i--)
                {
                    TreeListNode nodei = Nodes[i];
                    if (nodei.Visible)
                    {
                        node = nodei;
                        break;
                    }
                }
            }
            // When no visible top-level node is left, focus and selection are cleared instead.
            if (node == null)
                this.ResetFocusedAndSelection();
            else
                this.FocusedNode = node;
        }
        #endregion

        #region FindArgsEx
        /// <summary>
        /// Same lookup as FindArgs(TreeListNode), returned through the interface type.
        /// </summary>
        public IBaseTreeListArgs FindArgsEx(TreeListNode node)
        {
            return FindArgs(node);
        }
        #endregion

        #region FindAllArgs
        /// <summary>
        /// Find all argument
        /// </summary>
        /// <returns></returns>
        public IList<T> FindAllArgs()
        {
            // Enumerates every dictionary entry, including those whose nodes the filter currently
            // hides. Dictionary enumeration order is not defined, so the result need not match
            // display order.
            IList<T> argsList = new List<T>();
            
            ICollection<ObjectEntry<T>> entries = m_uidTable.Values;
            foreach (ObjectEntry<T> entry in entries)
            {
                argsList.Add(entry.Args);
            }
            
            return argsList;
        }
        #endregion

        #region FindArgs
        /// <summary>
        /// Retrieves the argument of the node
        /// </summary>
        /// <param name="node">the specified node</param>
        /// <returns>The argument associated with the node</returns>
        public T FindArgs(TreeListNode node)
        {
            // A null node gives default(T); otherwise the node's UID cell is read and looked up.
            if (node == null) return default(T);
            string uid = (string)node["UID"];
            return FindArgs(uid);
        }
        
        /// <summary>
        /// Retrieves the argument of the node
        /// </summary>
        /// <param name="uid">the specified node uid</param>
        /// <returns>The argument associated with the node</returns>
        public T FindArgs(string uid)
        {
            // An unknown UID gives default(T). _AddArgsRange uses this result to decide whether an
            // argument is new.
            if (!m_uidTable.ContainsKey(uid)) return default(T);
            if (!m_uidTable.ContainsKey(uid)) return default(T);
            return m_uidTable[uid].Args;
        }

        /// <summary>
        /// filter and sort use DataTable.Select expression syntax over the host's columns, so any
        /// column can be queried, hidden rows included. Example: FindArgs("ParentID='x'", "UID")
        /// returns the rows whose parent is x, ordered by UID.
        /// </summary>
        public IList<T> FindArgs(string filter, string sort)
        {
            if (InvokeRequired)
            {
                if (m_findArgs == null)
                    m_findArgs = new FindArgsDelegate(_FindArgs);
                return (IList<T>) this.Invoke(m_findArgs, filter, sort);
            }
            else
                return _FindArgs(filter, sort);
        }
        #endregion
        private IList<T> _FindArgs(string filter, string sort)
        {
            // A row whose UID has no dictionary entry still produces an element, default(T).
            DataRow[] rows = m_dataTable.Select(filter, sort);
            List<T> results = new List<T>();
            foreach (DataRow row in rows)
                results.Add(FindArgs((string) row["UID"]));
            return results;
        }
        #region FindNode
        /// <summary>
        /// Retrieves the node of the argument
        /// </summary>
        /// <param name="uid">Unique id</param>
        /// <returns>the matched node</returns>
        public TreeListNode FindNode(string uid)
        {
            // Both overloads go to the TreeList key lookup on the UID key field set in LoadData.
            return FindNodeByKeyID(uid);
        }
        public TreeListNode FindNode(Guid id)
        {
            return FindNodeByKeyID(id);
        }
        #endregion

        #region IfLoading
        /// <summary>
        /// Indicates if the treelist is loading
        /// </summary>
        public bool IfLoading { get; set; }
        #endregion

        #region IfLoaded
        /// <summary>
        /// Set true at the end of LoadData even if loading threw.
        /// </summary>
        public bool IfLoaded { get; set; }
        #endregion

        #region HostModuleName
        public string HostModuleName
        {
            get
            {
                // The host must also implement IModule, otherwise the cast throws
                // InvalidCastException. The property is null before LoadData.
                return m_treeListHost == null 
                    ? null 
                    : ((IModule)m_treeListHost).ModuleInfo.Name;
            }
        }
        #endregion

        #region EnableEnhancedSorting
        protected override bool EnableEnhancedSorting
        {
            get
            {
                //must disable the built-in enhanced sorting,
                //otherwise lead to unstable UI
                return false;
            }
        }
        #endregion

        #endregion

        #region Exposed Methods
        #region LoadData
        /// <summary>
        /// Must run on the UI thread before any other data method, because it creates m_uidTable
        /// and binds m_dataTable. The table must contain UID, ParentID and ImageIndex columns,
        /// otherwise ApplicationException is thrown before anything is bound. Calling it again
        /// replaces the host and starts a new empty dictionary.
        /// </summary>
        public void LoadData(ITreeListHost<T> host)
        {
            // While IfLoading is true, adds skip the existing-UID check, removals delete table
            // rows directly, and no Nodes* or async events are raised.
            IfLoading = true;
            try
            {
                m_treeListHost = host;
                //Get the host's data table
                m_dataTable = host.GetDataTable();
                if (!(m_dataTable.Columns.Contains("UID")
                      && m_dataTable.Columns.Contains("ParentID")
                      && m_dataTable.Columns.Contains("ImageIndex")))
                    throw new ApplicationException("DataTable has missing fields!");

                //initialize the UID hashtable for accelerate the speed
                m_uidTable = new Dictionary<string, ObjectEntry<T>>();

                //initialize all the required arguments before set data source
                m_treeListHost.InitArgs();

                //Sets options for the TreeList;
                m_dataTable.CaseSensitive = false;
                Guid rootID = Guid.Empty;

                // Rows whose ParentID equals RootValue become top-level nodes.
                RootValue = rootID.ToString();//allow us to find top nodes
                KeyFieldName = "UID";
                ParentFieldName = "ParentID";
                // Assigned last, so the key, parent and root settings are already in place when
                // the tree builds nodes from the rows.
                DataSource = m_dataTable;

                // Restrict editing of the TreeList columns
                foreach (TreeListColumn col in 
                    Columns)
                {
                    // Every column becomes read-only and fixed in position but stays resizable.
                    // CustomizeColumns runs afterwards, so the host can override these defaults.
                    col.OptionsColumn.AllowEdit = false;
                    col.OptionsColumn.AllowMove = false;
                    col.OptionsColumn.AllowMoveToCustomizationForm = false;
                    col.OptionsColumn.AllowSize = true;
                    col.OptionsColumn.ShowInCustomizationForm = false;
                }

                //Customized columns
                host.CustomizeColumns();

                // The whole tree starts expanded, and AfterInit runs with all nodes already built.
                ExpandAll();

                m_treeListHost.AfterInit();
            }
            finally
            {
                IfLoading = false;
                IfLoaded = true;
            }
        }
        #endregion

        #region ctrlBaseTreeList_FilterNode
        /// <summary>
        /// Handles when a node meet the filtering criteria
        /// </summary>
        /// <param name="sender">Its source</param>
        /// <param name="e">Event arguments</param>
        protected virtual void ctrlBaseTreeList_FilterNode(object sender, FilterNodeEventArgs e)
        {
            // A node whose UID has no dictionary entry keeps its current visibility. Otherwise the
            // host decides visibility from the argument. Handled is set only when the host
            // disallows filtering, so that the host's decision then stands alone.
            string uid = (string)e.Node["UID"];
            if (!m_uidTable.ContainsKey(uid)) return;
            if (!m_uidTable.ContainsKey(uid))
            {
                return;
            }
            ObjectEntry<T> objectEntry = m_uidTable[uid];
            e.Node.Visible = m_treeListHost.IsArgsVisible(objectEntry.Args);
            e.Handled = !m_treeListHost.IsFilteringAllowed();
        }
        #endregion

        #region ctrlBaseTreeList_CustomDrawColumnHeader
        private void ctrlBaseTreeList_CustomDrawColumnHeader(object sender, CustomDrawColumnHeaderEventArgs e)
        {
            // Hides the filter button in each column header when the host disallows filtering,
            // matching the FilterNode handler. Only the button's visibility changes; the rest of
            // the header draws normally.
            ColumnInfo info = (ColumnInfo)e.ObjectArgs;
            foreach (DevExpress.Utils.Drawing.DrawElementInfo dei in info.InnerElements)
            {
                if (dei.ElementInfo.GetType() 
                    == typeof(TreeListFilterButtonInfoArgs))
                {
                    dei.Visible = m_treeListHost.IsFilteringAllowed();
                }
            }
        }
        #endregion

        #region RefreshFilter
        public void RefreshFilter()
        {
            // The timing scope wraps the cross-thread Invoke, so it also measures the wait for the
            // UI thread.
            using (new MeasureExecutionTime(string.Format("RefreshFilter")))
            {
                if (InvokeRequired)
                {
                    if (m_refreshFilter == null)
                        m_refreshFilter 
                            = new RefreshFilterDlg(_RefreshFilter);
                    this.Invoke(m_refreshFilter);
                }
                else
                {
                    _RefreshFilter();
                }
            }
        }
        private void _RefreshFilter()
        {
            // Focus and selection are cleared first, so nothing stays focused on a node the new
            // filter hides. After filtering, focus moves to the first visible top-level node, and
            // both async events are forced out at once instead of waiting for the timer.
            ResetFocusedAndSelection();
            using (new MeasureExecutionTime(string.Format("FilterNodes")))
            {
                FilterNodes();
            }
            
            //move to the top
            MoveFocusToTop();

            //raise async events
            _RaiseAsyncEvents(true);
        }

        /// <summary>
        /// Leaves no focused node and an empty selection. It is used wherever there is no visible
        /// node left to focus.
        /// </summary>
        private void ResetFocusedAndSelection()
        {
            using (new MeasureExecutionTime(
                string.Format("ResetFocusedAndSelection")))
            {
                //must call twice as FocusedNode is the wrapper of Selection in a single selection mode
                FocusedNode = null;
                FocusedNode = null;

                //must call twice, because SelectionChanged would put back the selection
                //after the 1st call
                Selection.Clear();
                Selection.Clear();
            }
        }
        #endregion

        #region ResetAll
        /// <summary>
        /// Clear the treelist
        /// </summary>
        public void ResetAll()
        {
            if (InvokeRequired)
            {
                if (m_resetAllDlg == null)
                    m_resetAllDlg = new ResetAllDlg(_ResetAll);
                this.Invoke(m_resetAllDlg);
            }
            else
            {
                _ResetAll();
            }
        }
        /// <summary>
        /// Empties the dictionary, the bound table and the tree together, then forces both async
        /// events so subscribers see the empty focus and selection without the timer delay.
        /// </summary>
        private void _ResetAll()
        {
            m_uidTable.Clear();
            m_dataTable.Clear();
            ClearNodes();

            RaiseAsyncEvents();
        }
        #endregion

        #region NodesAdded
        /// <summary>
        /// Raised once per add call with the whole input list, including arguments that already
        /// existed and were only refreshed. It is never raised while IfLoading is true.
        /// </summary>
        public event NodeEventDlg NodesAdded
        {
            add { _NodesAdded += value; }
            remove { _NodesAdded -= value; }
        }
        #endregion

        #region AddArgs
        /// <summary>
        /// Wraps one argument in a list; a one-element list takes the non-batch path in
        /// _AddArgsRange.
        /// </summary>
        public bool AddArgs(T args)
        {
            List<T> argsList = new List<T>();
            argsList.Add(args);
            return AddArgsRange(argsList);
        }
        #endregion

        #region AddArgsRange
        public bool AddArgsRange(IList<T> argsList)
        {
            using (
                new MeasureExecutionTime(
                    string.Format("AddArgsRange {0}", argsList.Count)))
            {
                if (InvokeRequired)
                {
                    if (m_addArgsRange == null)
                        m_addArgsRange = new AddArgsRangeDlg(_AddArgsRange);
                    return (bool)
                        this.Invoke(m_addArgsRange, argsList);
                }
                else
                {
                    return _AddArgsRange(argsList);
                }
            }
        }
        /// <summary>
        /// An argument counts as new when loading or when its UID has no entry; existing ones are
        /// refreshed through UpdateArgs with both filter and node refresh. A false from the host's
        /// GetDataRow stops the loop and returns false, and rows added earlier in the same call
        /// stay in the table and dictionary.
        /// </summary>
        public bool _AddArgsRange(IList<T> argsList)
        {
            int originalNodesCount = Nodes.Count;
            // With more than one argument, node reloading and table notifications are suspended
            // once for the whole batch and resumed in finally. A single argument instead locks
            // reloading only around GetDataRow.
            bool ifBatch = argsList.Count > 1;
            if (ifBatch)
            {
                LockReloadNodes();
                m_dataTable.BeginLoadData();
            }
            try
            {
                for (int i = 0; i < argsList.Count; i++)
                {
                    // While IfLoading is true, every argument is taken as new without a lookup.
                    if (IfLoading
                        || FindArgs(argsList[i].UID) == null)
                        //New argument, must add
                    {
                        DataRow dr = m_dataTable.NewRow();

                        bool ifSucceed;
                        try
                        {
                            if (!ifBatch)
                            {
                                LockReloadNodes();
                            }
                            ifSucceed =
                                m_treeListHost.GetDataRow(argsList[i], dr);
                            if (!ifSucceed)
                            {
                                return false;
                            }
                        }
                        finally
                        {
                            if (!ifBatch)
                                UnlockReloadNodes();
                        }
                        // The entry is stored before the row is added, so handlers that look up
                        // the UID while the bound row becomes a node can already find it.
                        ObjectEntry<T> objectEntry
                            = new ObjectEntry<T>(argsList[i]);
                        m_uidTable[argsList[i].UID] = objectEntry;
                        m_dataTable.Rows.Add(dr);
                    }
                    else //existing argument, must refresh
                    {
                        if (!UpdateArgs(argsList[i], true, true))
                            return false;
                    }
                }

                if (!IfLoading && _NodesAdded != null)
                    _NodesAdded(this, argsList, null);
                return true;
            }
            finally
            {
                if (ifBatch)
                {
                    m_dataTable.EndLoadData();
                    UnlockReloadNodes();
                }
                //Set up asynchonized big window events
                if (!IfLoading)
                {
                    // Async events are scheduled only when the tree goes from empty to non-empty,
                    // for example on the first add after ResetAll. Even then the timer starts only
                    // if a focus or selection change is pending.
                    int newNodesCount = Nodes.Count;
                    if (originalNodesCount == 0 && newNodesCount > 0)
                    {
                        SetAsyncFocusedNodeChanged();
                        SetAsyncSelectionChanged();
                    }
                }
            }
        }
        #endregion

        #region NodesUpdated
        public event NodeEventDlg NodesUpdated
        {
            add { _NodesUpdated += value; }
            remove { _NodesUpdated -= value; }
        }
        #endregion

        #region UpdateArgs
        /// <summary>
        /// ifRefreshFilter re-runs the host's visibility test over the nodes, and ifRefreshNode
        /// rewrites the argument's row through GetDataRow. With both false, only the stored
        /// argument object is replaced.
        /// </summary>
        public bool UpdateArgs(T args, bool ifRefreshFilter, bool ifRefreshNode)
        {
            List<T> argsList = new List<T>();
            argsList.Add(args);
            return UpdateArgsRange(argsList, ifRefreshFilter, ifRefreshNode);
        }
        #endregion

        #region UpdateArgsRange
        public bool UpdateArgsRange(IList<T> argsList, bool ifRefreshFilter, bool ifRefreshNode)
        {
            using (
                new MeasureExecutionTime(
                    string.Format("UpdateArgsRange {0} {1} {2}", argsList.Count, 
                        ifRefreshFilter, ifRefreshNode)))
            {
                if (InvokeRequired)
                {
                    if (m_updateArgsRange == null)
                        m_updateArgsRange
                            = new UpdateArgsRangeDlg(_UpdateArgsRange);
                    return (bool)
                        this.Invoke(m_updateArgsRange, argsList,
                                    ifRefreshFilter, ifRefreshNode);
                }
                else
                {
                    return _UpdateArgsRange(argsList,
                                            ifRefreshFilter, ifRefreshNode);
                }
            }
        }
        private bool _UpdateArgsRange(IList<T> argsList,
                                        bool ifRefreshFilter, bool ifRefreshNode)
        {
            // Each suspension is taken only when the batch needs it: reload locking and
            // BeginLoadData for row rewrites, and sort suspension when the filter or rows change.
            // finally releases them in reverse order.
            bool ifBatch = argsList.Count > 1;
            if (ifBatch && ifRefreshNode) LockReloadNodes();
            if (ifBatch && (ifRefreshFilter || ifRefreshNode)) BeginSort();
            if (ifBatch && ifRefreshNode) m_dataTable.BeginLoadData();
            try
            {
                bool ifRefresh = false;
                for (int i = 0; i < argsList.Count; i++)
                {
                    // Unknown UIDs are skipped without error. The stored argument is replaced
                    // before any row refresh, so GetDataRow and later lookups see the new
                    // instance.
                    if (m_uidTable.ContainsKey(argsList[i].UID)) 
                        m_uidTable[argsList[i].UID].Args = argsList[i];
                    else continue;

                    if (ifRefreshNode)
                    {
                        // The row is found with a DataTable.Select filter on UID. A missing row
                        // aborts the whole call with false, and items earlier in the list stay
                        // updated.
                        DataRow[] drs =
                            m_dataTable.Select(
                                String.Format("UID='{0}'", argsList[i].UID));
                        if (drs.Length == 0) return false;

                        try
                        {
                            DataRow dr = drs[0];
                            if (!ifBatch)
                            {
                                LockReloadNodes();
                            }
                            bool ifSucceed =
                                m_treeListHost.GetDataRow(argsList[i], dr);
                            if (!ifSucceed)
                            {
                                return false;
                            }
                        }
                        finally
                        {
                            if (!ifBatch)
                                UnlockReloadNodes();
                        }
                    }

                    //Can refresh at least one data-row
                    ifRefresh = true;
                }
                
                // Pending edits are ended only when rows were rewritten. Filtering then runs once
                // over all nodes, after every argument in the list has been replaced.
                if (ifRefreshNode) EndCurrentEdit();
                if (ifRefreshFilter) FilterNodes();
                if (!IfLoading 
                    && (ifRefreshFilter || ifRefreshNode))
                {
                    SetAsyncFocusedNodeChanged();
                    SetAsyncSelectionChanged();
                }
                // Returns true when at least one argument in the list was known. Example: updating
                // three arguments where only one has an entry refreshes that one, raises
                // NodesUpdated with all three and returns true; if none is known, the result is
                // false and no event is raised.
                if (!IfLoading && ifRefresh && _NodesUpdated != null)
                    _NodesUpdated(this, argsList, null);
                return ifRefresh;
            }
            finally
            {
                if (ifBatch && ifRefreshNode) m_dataTable.EndLoadData();
                if (ifBatch && (ifRefreshFilter || ifRefreshNode)) EndSort();
                if (ifBatch && ifRefreshNode)
                {
                    UnlockReloadNodes();
                }
            }
            
        }
        #endregion

        #region NodesRemoved
        /// <summary>
        /// Raised with the input list from RemoveArgsRange, or with only the removed known
        /// arguments from RemoveSelectedNodes.
        /// </summary>
        public event NodeEventDlg NodesRemoved
        {
            add { _NodesRemoved += value; }
            remove { _NodesRemoved -= value; }
        }
        #endregion

        #region RemoveArgs
        public bool RemoveArgs(T args)
        {
            List<T> argsList = new List<T>();
            argsList.Add(args);
            return RemoveArgsRange(argsList);
        }
        #endregion

        #region RemoveArgsRange
        public bool RemoveArgsRange(IList<T> argsList)
        {
            using (
                new MeasureExecutionTime(
                    string.Format("RemoveArgsRange {0}", argsList.Count)))
            {
                if (InvokeRequired)
                {
                    if (m_removeArgsRange == null)
                        m_removeArgsRange
                            = new RemoveArgsRangeDlg(_RemoveArgsRange);
                    return (bool)
                        this.Invoke(m_removeArgsRange, argsList);
                }
                else
                {
                    return _RemoveArgsRange(argsList);
                }
            }
        }
        /// <summary>
        /// Unlike the add and update paths, BeginLoadData and EndLoadData run even for a single
        /// argument; reload locking is still used only for batches.
        /// </summary>
        private bool _RemoveArgsRange(IList<T> argsList)
        {
            bool ifFocusedLost = false;
            bool ifBatch = argsList.Count > 1;
            if (ifBatch)
                LockReloadNodes();
            m_dataTable.BeginLoadData();
            try
            {
                // Contains uses T's equality, so focus counts as lost when an equal argument is in
                // the list. FocusedArgs gives default(T) when nothing is focused.
                IList<T> args = argsList;
                //If the focused node is among those nodes, need raise asynchonized 
                //event for changing the focused node
                if (args.Contains(FocusedArgs)) 
                    ifFocusedLost = true;

                for (int i = 0; i < argsList.Count; i++)
                {
                    if (!m_uidTable.ContainsKey(argsList[i].UID))
                        continue;

                    // While loading, the row is removed straight from the table. Afterwards the
                    // node is deleted through the tree, and a node that cannot be found is
                    // skipped. In both cases the dictionary entry is removed last.
                    if (IfLoading)//load phase
                    {
                        DataRow[] drs =
                            m_dataTable.Select(
                                String.Format("UID='{0}'",
                                              argsList[i].UID));
                        if (drs.Length == 0) continue;
                        m_dataTable.Rows.Remove(drs[0]);
                    }
                    else //run-time phase
                    {
                        //Refreshing RootID will automatically refresh all objects 
                        //attached to it!!
                        TreeListNode node =
                            FindNodeByKeyID(argsList[i].UID);
                        if (node != null) DeleteNode(node);
                    }
                    m_uidTable.Remove(argsList[i].UID);
                }

                if (!IfLoading && _NodesRemoved != null)
                    _NodesRemoved(this, argsList, null);
                return true;
            }
            finally
            {
                m_dataTable.EndLoadData();
                if (ifBatch)
                {
                    UnlockReloadNodes();
                }
                // Async events are scheduled only when the focused argument was among those
                // removed, so the new focus is reported after the timer delay.
                if (!IfLoading && ifFocusedLost) //raise asynchonized event
                {
                    SetAsyncFocusedNodeChanged();
                    SetAsyncSelectionChanged();
                }
            }
        }
        #endregion

        #region RemoveSelectedNodes
        public bool RemoveSelectedNodes()
        {
            if (InvokeRequired)
            {
                if (m_removeSelectedNodes == null)
                    m_removeSelectedNodes
                        = new RemoveSelectedNodesDlg(_RemoveSelectedNodes);
                return (bool)
                    this.Invoke(m_removeSelectedNodes);
            }
            else
            {
                return _RemoveSelectedNodes();
            }
        }
        /// <summary>
        /// Entries are removed from the dictionary before the nodes are deleted, and NodesRemoved
        /// carries only the selected nodes that had an entry. A batch suspends painting with
        /// BeginUpdate rather than reload locking.
        /// </summary>
        private bool _RemoveSelectedNodes()
        {
            bool ifFocusedLost = false;
            bool ifBatch = Selection.Count > 1;
            if (ifBatch)
                BeginUpdate();
            m_dataTable.BeginLoadData();
            try
            {
                //If the focused node is among those nodes, need raise asynchonized 
                //event for changing the focused node

                TreeListMultiSelection selection = Selection;
                if (selection.Contains(FocusedNode))
                    ifFocusedLost = true;

                List<T> removedArgs = new List<T>();
                for (int i = 0; i < selection.Count; i++)
                {
                    TreeListNode node = selection[i];
                    string uid = (string)node["UID"];
                    if (!m_uidTable.ContainsKey(uid))
                        continue;
                    removedArgs.Add(m_uidTable[uid].Args);
                    m_uidTable.Remove(uid);
                }

                DeleteSelectedNodes();

                if (!IfLoading && _NodesRemoved != null)
                    _NodesRemoved(this, removedArgs, null);

                return true;
            }
            finally
            {
                //must be placed before raising asynchonized events!!!!!
                m_dataTable.EndLoadData();

                if (ifBatch)
                    EndUpdate();
                // Unlike _RemoveArgsRange, this schedules the events even while IfLoading is true.
                if (ifFocusedLost)//raise asynchonized event
                {
                    SetAsyncFocusedNodeChanged();
                    SetAsyncSelectionChanged();
                }
            }
        }
        #endregion

        #region MoveFocusToTop
        /// <summary>
        /// Change the focus to the top and expand it
        /// </summary>
        public void MoveFocusToTop()
        {
            using (new MeasureExecutionTime(string.Format("MoveFocusToTop")))
            {
                if (InvokeRequired)
                {
                    if (m_moveFocusToTop == null)
                        m_moveFocusToTop
                            = new MoveFocusToTopDelegate(_MoveFocusToTop);
                    this.Invoke(m_moveFocusToTop);
                }
                else
                {
                    _MoveFocusToTop();
                }
            }
        }
        /// <summary>
        /// Focuses the first visible top-level node, makes it the only selected node and expands
        /// it. With no visible node, focus and selection are cleared. It returns without scheduling
        /// events when the tree has no top-level nodes.
        /// </summary>
        private void _MoveFocusToTop()
        {
            //first try to locate the first visible node
            if (Nodes.Count == 0) return;
            TreeListNode node = null;
            foreach (TreeListNode nodei in Nodes)
            {
                if (nodei.Visible)
                {
                    node = nodei;
                    break;
                }
            }
            if (node == null)
                ResetFocusedAndSelection();
            else
            {
                FocusedNode = node;
                Selection.Clear();
                Selection.Add(node);
            }
            
            //expand the node
            if (node != null)
                node.Expanded = true;

            //raise async events
            SetAsyncFocusedNodeChanged();
            SetAsyncSelectionChanged();

            // Resets highlight tracking, so the next async focus pass treats the newly focused
            // argument as the one to watch rather than a highlight to keep.
            m_prevFocusedHighlightedObject = default(T);
            m_prevFocusedObject = FocusedArgs;
        }
        #endregion

        #endregion

        #region AsyncFocusedNodeChanged

        #region ctrlBaseTreeList_FocusedNodeChanged
        /// <summary>
        /// Sets the global variable for async focused node changed event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">event argument</param>
        private void ctrlBaseTreeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // Only records the change. The event arguments are kept so the delayed
            // AsyncFocusedNodeChanged can pass them on. The top-level index is recorded even with
            // async events disabled, for FixFocusedNode.
            using (
                new MeasureExecutionTime(
                    string.Format("FocusedNodeChanged: {0}",
                                  (FocusedNode == null) ? "null" : "1")))
            {
                if (EnableAsyncEvents)
                {
                    m_ifFocusedChanged = true;
                    m_prevFocusedEventArgs = e;
                }
                m_indexPrevFocusedNode = Nodes.IndexOf(FocusedNode);
            }
        }
        #endregion

        #region SetAsyncFocusedNodeChanged
        /// <summary>
        /// Sets the async focused node changed event.
        /// It will be governed by a timer, therefore avoid raising event for each node changing step
        /// </summary>
        public void SetAsyncFocusedNodeChanged()
        {
            // Does nothing before the control's handle is created, which also keeps Invoke from
            // being called on a control without a handle.
            if (!Created) return;
            using (new MeasureExecutionTime(
                string.Format("SetAsyncFocusedNodeChanged")))
            {
                if (InvokeRequired)
                {
                    if (m_setAsyncFocusedNodeChanged == null)
                        m_setAsyncFocusedNodeChanged = _SetAsyncFocusedNodeChanged;
                    this.Invoke(m_setAsyncFocusedNodeChanged);
                }
                else
                {
                    _SetAsyncFocusedNodeChanged();
                }
            }
        }
        #endregion

        #region _SetAsyncFocusedNodeChanged
        /// <summary>
        /// Sets the async focused node changed event
        /// </summary>
        private void _SetAsyncFocusedNodeChanged()
        {
            // Turning the timer off and then on restarts its 200 ms countdown, so repeated calls
            // push the event back. If neither flag is set, the timer simply stays off. The
            // selection counterpart restarts the same timer.
            m_timerAsyncEvent.Enabled = false;
            if (m_ifFocusedChanged || m_ifSelectionChanged)
                m_timerAsyncEvent.Enabled = true;
		}
		#endregion

        #region AsyncFocusedNodeChanged
        public event FocusedNodeChangedDlg AsyncFocusedNodeChanged
        {
            add { _AsyncFocusedNodeChanged += value; }
            remove { _AsyncFocusedNodeChanged -= value; }
        }
        #endregion

        #region RaiseAsyncFocusedNodeChanged
        /// <summary>
        /// Asynchronously raises focused node-changed event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Event arguments</param>
        private void RaiseAsyncFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (!Created) return;
            if (InvokeRequired)
            {
                if (m_raiseAsyncFocusedNodeChanged == null)
                    m_raiseAsyncFocusedNodeChanged 
                        = new FocusedNodeChangedDlg(_RaiseAsyncFocusedNodeChanged);
                this.Invoke(m_raiseAsyncFocusedNodeChanged, sender, e);
            }
            else
            {
                _RaiseAsyncFocusedNodeChanged(sender, e);
            }
        }
        /// <summary>
        /// Notifies subscribers first, then adjusts highlights. e may be null when the pass was
        /// forced before any real focus change.
        /// </summary>
        private void _RaiseAsyncFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            using (
                new MeasureExecutionTime(
                    string.Format("AsyncFocusedNodeChanged: {0}",
                                  (FocusedNode == null) ? "null" : "1")))
            {
                if (_AsyncFocusedNodeChanged != null)
                    _AsyncFocusedNodeChanged(sender, e);
            }

            if (EnableHighlight)
            {
                // If the argument focused at the last pass is highlighted, it is simply forgotten
                // when several nodes are selected. Otherwise its highlight is cleared unless it
                // was set while that argument held focus, and the current focused argument becomes
                // the one watched. Example: A was highlighted elsewhere and focus moves from A to
                // B, so A loses its highlight and B is watched.
                if (m_prevFocusedObject != null
                    && m_prevFocusedObject.IfHighlight)
                {
                    if (Selection.Count > 1)
                        m_prevFocusedObject = default(T);
                    else
                    {
                        if (m_prevFocusedObject != null
                            && m_prevFocusedObject.IfHighlight
                            &&
                            (m_prevFocusedHighlightedObject == null ||
                             !m_prevFocusedHighlightedObject.Equals(m_prevFocusedObject)))
                            HighlightArgs(m_prevFocusedObject, false);
                        m_prevFocusedHighlightedObject = default(T);
                        m_prevFocusedObject = FocusedArgs;
                    }
                }
                else
                {
                    m_prevFocusedObject = FocusedArgs;
                }
            }
        }
        #endregion

        #endregion

        #region AsyncSelectionChanged

        #region AsyncSelectionChanged
        /// <summary>
        /// Raised with the control as sender and null event arguments.
        /// </summary>
        public event SelectionChangedDlg AsyncSelectionChanged
        {
            add { _AsyncSelectionChanged += value; }
            remove { _AsyncSelectionChanged -= value; }
        }
        #endregion
  
        #region ctrlBaseTreeList_SelectionChanged
        /// <summary>
        /// Sets the global variable for async selection changed event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">event argument</param>
        private void ctrlBaseTreeList_SelectionChanged(object sender, EventArgs e)
        {
            // A focused node that no longer has the Focused state, as when filtering hides it, is
            // replaced through FixFocusedNode.
            using (
                new MeasureExecutionTime(
                    string.Format("SelectionChanged: {0}",
                                  Selection.Count)))
            {
                if (EnableAsyncEvents)
                    m_ifSelectionChanged = true;

                //try to find another node with the input focus;
                if(FocusedNode!=null && !FocusedNode.Focused)
                    FixFocusedNode();
            }
        }
        #endregion

        #region SetAsyncSelectionChanged
        /// <summary>
        /// Sets the async selection changed event.
        /// It will be governed by a timer, therefore avoid raising event for each node changing step
        /// </summary>
        public void SetAsyncSelectionChanged()
        {
            // Same body as SetAsyncFocusedNodeChanged; both restart the one shared timer.
            if (!Created) return;
            using (new MeasureExecutionTime(
                string.Format("SetAsyncSelectionChanged")))
            {
                if (InvokeRequired)
                {
                    if (m_setAsyncSelectionChanged == null)
                        m_setAsyncSelectionChanged = _SetAsyncSelectionChanged;
                    this.Invoke(m_setAsyncSelectionChanged);
                }
                else
                {
                    _SetAsyncSelectionChanged();
                }
            }
        }
        #endregion

        #region _SetAsyncSelectionChanged
        /// <summary>
        /// Sets the async selection changed event
        /// </summary>
        private void _SetAsyncSelectionChanged()
        {
            // The timer pass decides separately whether focus or selection actually changed, so
            // one restart covers both events.
            m_timerAsyncEvent.Enabled = false;
            if (m_ifFocusedChanged || m_ifSelectionChanged)
                m_timerAsyncEvent.Enabled = true;
		}
        #endregion

        #region RaiseAsyncSelectionChanged
        /// <summary>
        /// Asynchronously raises selection-changed event
        /// </summary>
        private void RaiseAsyncSelectionChanged()
        {
            if (!Created) return;
            if (InvokeRequired)
            {
                if (_raiseAsyncSelectionChanged == null)
                    _raiseAsyncSelectionChanged
                        = new DoWorkDelegate(_RaiseAsyncSelectionChanged);
                this.Invoke(_raiseAsyncSelectionChanged);
            }
            else
            {
                _RaiseAsyncSelectionChanged();
            }
        }
        private void _RaiseAsyncSelectionChanged()
        {
            using (
                new MeasureExecutionTime(
                    string.Format("AsyncSelectionChanged: {0}",
                                  Selection.Count)))
            {
                if (_AsyncSelectionChanged != null)
                    _AsyncSelectionChanged(this, null);
            }
        }
        #endregion

        #endregion

        #region Async Events

        #region EnableAsyncEvents
        /// <summary>
        /// Enables asynchronized thread events
        /// </summary>
        public bool EnableAsyncEvents
        {
            // When false, the handlers stop setting the change flags, so timer, key-up and
            // mouse-up passes stop reporting user changes. Forced passes from RefreshFilter,
            // ResetAll or RaiseAsyncEvents() still run.
            get
            {
                return m_enableAsyncEvents;
            }
            set
            {
                m_enableAsyncEvents = value;
            }
        }
        #endregion

        #region m_timerAsyncEvent_Elapsed
        /// <summary>
        /// Handles when the async-thread focus-change timer expires
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Event argument</param>
        private void m_timerAsyncEvent_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread. RaiseAsyncEvents blocks until the UI thread has
            // finished, and only then are the flags cleared.
            m_timerAsyncEvent.Enabled = false;
            RaiseAsyncEvents(false);
            m_ifFocusedChanged = false;
            m_ifSelectionChanged = false;
        }
        #endregion

        #region RaiseAsyncEvents
        /// <summary>
        /// Forces both events at once, whether or not anything changed, then clears the pending
        /// flags so a later key-up or mouse-up does not report the same changes again.
        /// </summary>
        public void RaiseAsyncEvents()
        {
            if (!Created) return;
            RaiseAsyncEvents(true);
            m_ifFocusedChanged = false;
            m_ifSelectionChanged = false;
        }
        private void RaiseAsyncEvents(bool ifForce)
        {
            if (InvokeRequired)
            {
                if (m_raiseAsyncEvents == null)
                    m_raiseAsyncEvents
                        = new RaiseAsyncEventsDelegate(_RaiseAsyncEvents);
                this.Invoke(m_raiseAsyncEvents, ifForce);
            }
            else
            {
                _RaiseAsyncEvents(ifForce);
            }
        }
        /// <summary>
        /// A forced pass raises both events. An unforced pass raises the focus event only if the
        /// focused node differs from the last reported one or no node is visible, and raises the
        /// selection event only if the set of selected node Ids differs.
        /// </summary>
        private void _RaiseAsyncEvents(bool ifForce)
        {
            bool ifChanged = true;

            //the second condition is because when model is fully loaded,
            //the .Focused property of the the current node is valid!
            //And FocusedNodeChanged not raised at the 2nd time!!!!
            //!!!!is this a bug of this control?
            //major impact first line basic node 
            //missing defect since no highlighted when selection changed
            if (!ifForce)
            {
                if (VisibleNodesCount > 0 &&
                    FocusedNode == m_prevFocusedNode)
                    //If visible count is zero, causes exception
                {
                    ifChanged = false;
                }
            }
            if (ifChanged)
            {
                m_prevFocusedNode = FocusedNode;
                RaiseAsyncFocusedNodeChanged(this, m_prevFocusedEventArgs);
            }

            bool ifSelectionChanged = true;
            if (!ifForce)
            {
                // Example: last reported Ids {3, 7} and nodes 7 and 3 now selected counts as
                // unchanged, because order is ignored. {3, 7} changing to {3, 8}, or to three
                // nodes, counts as changed.
                if (Selection.Count == m_prevSelectedIndices.Count)
                {
                    bool ifSame = true;
                    foreach (TreeListNode node in Selection)
                    {
                        if (!m_prevSelectedIndices.Contains(node.Id))
                        {
                            ifSame = false;
                            break;
                        }
                    }
                    if (ifSame) ifSelectionChanged = false;
                }
            }
            if (ifSelectionChanged)
            {
                m_prevSelectedIndices.Clear();
                foreach (TreeListNode node in Selection)
                {
                    m_prevSelectedIndices.Add(node.Id);
                }
                RaiseAsyncSelectionChanged();
            } 
        }
        #endregion

        #endregion

        #region Highlight
        #region EnableHighlight
        /// <summary>
        /// Setting it false removes the painter and makes HighlightArgs and HighlightArgsRange
        /// return false without touching any flag.
        /// </summary>
        public bool EnableHighlight
        {
            get
            {
                return m_ifEnableHighlight;
            }
            set
            {
                //Enable/disable the colors of nodes as well
                if (value)
                    CustomDrawNodeCell
                        += new CustomDrawNodeCellEventHandler(ctrlBaseTreeList_CustomDrawNodeCell);
                else
                    CustomDrawNodeCell
                        -= new CustomDrawNodeCellEventHandler(ctrlBaseTreeList_CustomDrawNodeCell);
                m_ifEnableHighlight = value;
            }
        }
        #endregion

        #region NodesHighlighted
        public event NodeEventDlg NodesHighlighted
        {
            add { _NodesHighlighted += value; }
            remove { _NodesHighlighted -= value; }
        }
        #endregion

        #region HighlightArgs
        public bool HighlightArgs(T args, bool ifHighlight)
        {
            if (InvokeRequired)
            {
                if (m_highlightArgs == null)
                    m_highlightArgs = new HighlightArgsDlg(_HighlightArgs);
                return (bool)
                    Invoke(m_highlightArgs, args, ifHighlight);
            }
            else
            {
                return _HighlightArgs(args, ifHighlight);
            }
        }

        /// <summary>
        /// Only flips the argument's IfHighlight flag. The bold look comes from the cell painter on
        /// the next repaint, which InvalidateNodes requests. Returns false when highlighting is off
        /// or the UID is unknown.
        /// </summary>
        private bool _HighlightArgs(T args, bool ifHighlight)
        {
            if (!m_ifEnableHighlight) return false;
            // ifSubDrawing is true inside _HighlightArgsRange or another highlight in progress.
            // Then this call neither raises NodesHighlighted nor repaints, and leaves the guard
            // for the outer caller to clear.
            bool ifSubDrawing = m_ifHighlighting;
            if (!ifSubDrawing) m_ifHighlighting = true;
            try
            {
                if (!m_uidTable.ContainsKey(args.UID)) return false;

                //Notice the following statement refreshes all the node-column cells
                //Which are incorrectly highlighted!!!!
                args.IfHighlight = ifHighlight;
                //Must refresh the node, otherwise it may not respond to the next highlight refreshing
                //However, reduncandance refreshing shold be screened

                if (!ifSubDrawing)
                {
                    if (_NodesHighlighted != null)
                        _NodesHighlighted(this, new T[] {args}, null);
                }

                // Records a highlight applied to the focused argument, so the next async focus
                // pass keeps it instead of clearing it.
                if (ifHighlight && FocusedArgs != null && FocusedArgs.Equals(args))
                    m_prevFocusedHighlightedObject = args;

                return true;
            }
            finally
            {
                if (!ifSubDrawing)
                {
                    InvalidateNodes();
                    m_ifHighlighting = false;
                }
            }
        }
        #endregion

        #region HighlightArgsRange
        public bool HighlightArgsRange(IList<T> argsList, bool ifHighlight)
        {
            if (InvokeRequired)
            {
                if (m_highlightArgsRange == null)
                    m_highlightArgsRange
                        = new HighlightArgsRangeDlg(_HighlightArgsRange);
                return (bool)
                    Invoke(m_highlightArgsRange,
                                  argsList, ifHighlight);
            }
            else
            {
                return _HighlightArgsRange(argsList, ifHighlight);
            }
        }

        /// <summary>
        /// Sets the guard first, so each per-item HighlightArgs call skips its own event and
        /// repaint. One NodesHighlighted with the whole list follows, and EndUpdate repaints once.
        /// Returns false if any item failed, while still applying the rest.
        /// </summary>
        private bool _HighlightArgsRange(IList<T> argsList, bool ifHighlight)
        {
            if (!m_ifEnableHighlight) return false;
            m_ifHighlighting = true;
            BeginUpdate();
            m_dataTable.BeginLoadData();
            try
            {
                bool ifSucceed = true;
                for (int i = 0; i < argsList.Count; i++)
                {
                    if (!HighlightArgs(argsList[i], ifHighlight))
                        ifSucceed = false;
                }
                if (_NodesHighlighted != null)
                    _NodesHighlighted(this, argsList, null);

                return ifSucceed;

            }
            finally
            {
                // Keeps the guard set across EndLoadData and EndUpdate, and the inner finally
                // clears it even if those throw.
                m_ifHighlighting = true;
                try
                {
                    m_dataTable.EndLoadData();
                    EndUpdate();
                }
                finally
                {
                    m_ifHighlighting = false;
                }
            }
        }
        #endregion

        #region ctrlBaseTreeList_CustomDrawNodeCell
        /// <summary>
        /// Handles custom drawing node cells
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Event argument</param>
        private void ctrlBaseTreeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (!m_ifEnableHighlight) return;

            e.Handled = false;
            if (e.Node == null || e.Column == null) return; // fix weird bug
            //!!Otherwise, always highlight the first node title
            if (string.IsNullOrEmpty(e.CellText)) return;

            //it's a necessary translator as X view no data source when start up M view
            if (DataSource == null) return;

            // Only cells of arguments flagged IfHighlight are painted here. Every other cell
            // returns with Handled false and is drawn the default way.
            string uid = (string)e.Node["UID"];
            if (!m_uidTable.ContainsKey(uid)) return;
            T args = m_uidTable[uid].Args;
            bool ifHighlight = args.IfHighlight;
            if (!ifHighlight) return;

            // Get the node's bounds.
            Rectangle bounds = e.Bounds;
            // Paints the normal background, then the text in bold inside bounds narrowed by 2
            // pixels on each side, so a 100-pixel-wide cell gets 96 pixels for text. The bold font
            // is disposed after each cell.
            e.Graphics.FillRectangle(e.Appearance.GetBackBrush(e.Cache), bounds);
            bounds.Inflate(-2, 0);
            using (Font font = new Font(e.Appearance.Font, FontStyle.Bold))
            {
                e.Graphics.DrawString(e.CellText, font, 
                    e.Appearance.GetForeBrush(e.Cache), bounds, e.Appearance.GetStringFormat());
            }
            e.Handled = true;
        }
        #endregion
        #endregion

        #region Key and Mouse Events

        #region EnableKeyEvents
        /// <summary>
        /// Enable key-events
        /// </summary>
        public bool EnableKeyEvents
        {
            get { return m_enableKeyEvents; }
            set { m_enableKeyEvents = value; }
        }
        #endregion

        #region KeyOpen
        public event NodeEventDlg KeyOpen
        {
            add { _KeyOpen += value; }
            remove { _KeyOpen -= value; }
        }
        #endregion

        #region KeyDelete
        public event NodeEventDlg KeyDelete
        {
            add { _KeyDelete += value; }
            remove { _KeyDelete -= value; }
        }
        #endregion

        #region ctrlBaseTreeList_KeyDown
        /// <summary>
        /// Handles key-down event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Arguments</param>
        void ctrlBaseTreeList_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key press stops the timer, so held navigation keys do not fire events between
            // repeats; key-up restarts it.
            if (!m_enableKeyEvents) return;
            m_timerAsyncEvent.Enabled = false;
            // Enter and Delete pass the selected arguments to KeyOpen and KeyDelete subscribers.
            // Home and End move focus to the first or last visible top-level node.
            if (e.KeyCode == Keys.Return)
                OnEnter(e);
            else if (e.KeyCode == Keys.Delete)
                OnDelete(e);
            else if (e.KeyCode == Keys.Home)
                OnHome();
            else if (e.KeyCode == Keys.End)
                OnEnd();
        }
        #endregion

        #region ctrlBaseTreeList_KeyUp
        /// <summary>
        /// Handles key-up event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Arguments</param>
        void ctrlBaseTreeList_KeyUp(object sender, KeyEventArgs e)
        {
            // Restarts the 200 ms countdown only if a focus or selection change is pending.
            // Releasing an arrow key after holding it therefore gives one notification 200 ms
            // later.
            if (!m_enableKeyEvents) return;
            m_timerAsyncEvent.Enabled = false;
            if (m_ifFocusedChanged || m_ifSelectionChanged)
                m_timerAsyncEvent.Enabled = true;
        }
        #endregion

        #region OnEnter
        /// <summary>
        /// Performs the opening action
        /// </summary>
        private void OnEnter(KeyEventArgs e)
        {
            // The selection is read through SelectionArgs, so nodes hidden by the filter are left
            // out.
            if (_KeyOpen != null)
                _KeyOpen(this, SelectionArgs, e);
        }
        #endregion

        #region OnDelete
        /// <summary>
        /// Performs the deleting action
        /// </summary>
        private void OnDelete(KeyEventArgs e)
        {
            if (_KeyDelete != null)
                _KeyDelete(this, SelectionArgs, e);
        }
        #endregion

        #region OnHome
        /// <summary>
        /// Performs the move-to-home action
        /// </summary>
        private void OnHome()
        {
            //like move-focus-to-top, but does not raise events already raised
            if (Nodes.Count == 0) return;
            // Unlike _MoveFocusToTop, this neither rebuilds the selection, expands the node nor
            // resets highlight tracking.
            TreeListNode node = null;
            foreach (TreeListNode nodei in Nodes)
            {
                if (nodei.Visible)
                {
                    node = nodei;
                    break;
                }
            }
            if (node == null)
                ResetFocusedAndSelection();
            else
                FocusedNode = node;

            //raise async events
            SetAsyncFocusedNodeChanged();
            SetAsyncSelectionChanged();
        }
        #endregion

        #region OnEnd
        /// <summary>
        /// Performs the move-to-end action
        /// </summary>
        private void OnEnd()
        {
            // Scans top-level nodes backwards from the last one for the first visible node.
            // Children of an expanded last node are not considered.
            if (Nodes.Count == 0) return;
            TreeListNode node = null;
            for (int i = Nodes.Count - 1; i >= 0; i--)
            {
                TreeListNode nodei = Nodes[i];
                if (nodei.Visible)
                {
                    node = nodei;
                    break;
                }
            }
            if (node == null)
                ResetFocusedAndSelection();
            else
                FocusedNode = node;

            //raise async events
            SetAsyncFocusedNodeChanged();
            SetAsyncSelectionChanged();
        }
        #endregion

        #region EnableMouseEvents
        /// <summary>
        /// Enable mouse-events
        /// </summary>
        public bool EnableMouseEvents
        {
            get { return m_enableMouseEvents; }
            set { m_enableMouseEvents = value; }
        }
        #endregion

        #region ctrlBaseTreeList_MouseUp
        /// <summary>
        /// Handles the mouse-up event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Arguments</param>
        void ctrlBaseTreeList_MouseUp(object sender, MouseEventArgs e)
        {
            // Raises pending events at once instead of waiting for the timer, then clears the
            // flags. With nothing pending, the timer stays stopped.
            if (!m_enableMouseEvents) return;
            //This code is required when editing in-place cells
            m_timerAsyncEvent.Enabled = false;
            if (m_ifFocusedChanged || m_ifSelectionChanged)
            {
                RaiseAsyncEvents(false);
                m_ifFocusedChanged = false;
                m_ifSelectionChanged = false;
            }
        }
        #endregion

        #region ctrlBaseTreeList_MouseDown
        /// <summary>
        /// Handles the mouse-down event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Arguments</param>
        void ctrlBaseTreeList_MouseDown(object sender, MouseEventArgs e)
        {
            if (!m_enableMouseEvents) return;
            // Mouse-down stops the timer. A right-click on a node outside the current selection
            // moves focus to it, while a right-click inside a multi-selection leaves it intact.
            m_timerAsyncEvent.Enabled = false;
            if (e.Button == MouseButtons.Right)
            {
                TreeListHitInfo hitInfo = CalcHitInfo(new Point(e.X, e.Y));
                TreeListNode node = hitInfo.Node;
                if (!Selection.Contains(node))
                {
                    if (FocusedNode != node)
                    {
                        FocusedNode = node;
                        SetAsyncFocusedNodeChanged();
                    }
                }
            }
        }
        #endregion

        #region ctrlBaseTreeList_DoubleClick
        /// <summary>
        /// Handles the double-click
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Arguments</param>
        void ctrlBaseTreeList_DoubleClick(object sender, EventArgs e)
        {
            if (!m_enableMouseEvents) return;
            // Uses the current pointer position converted to client coordinates, because EventArgs
            // carries no location. It opens only the one argument under the pointer, with null key
            // arguments, unlike Enter, which passes the whole selection.
            TreeListHitInfo hitInfo =
                CalcHitInfo(PointToClient(MousePosition));
            if (hitInfo.Node == null) return;
            string uid = (string)hitInfo.Node["UID"];
            if (!m_uidTable.ContainsKey(uid)) return;
            T args = m_uidTable[uid].Args;

            if (_KeyOpen != null)
                _KeyOpen(this, new T[] { args }, null);
        }
        #endregion
        #endregion

        #region Drag Drop Events
        #region ctrlBaseTreeList_DragEnter
        /// <summary>
        /// Disallow moving nodes to the its treelist
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Arguments</param>
        void ctrlBaseTreeList_DragEnter(object sender, DragEventArgs e)
        {
            // Rejects any drag whose data is not a TreeListNode of this control. For an accepted
            // drag, the effect already set is left unchanged.
            TreeListNode node =
                (TreeListNode)e.Data.GetData(typeof (TreeListNode));
            if (node == null || node.TreeList != this)
                e.Effect = DragDropEffects.None;
        }
        #endregion
        #endregion

        #region Functional Events
        #region LoadingEntity
        /// <summary>
        /// Gets or sets the loading entity
        /// </summary>
        public IEntityItem LoadingEntity
        {
            get { return m_loadingEntity; }
            set { m_loadingEntity = value; }
        }

        /// <summary>
        /// Same effect as setting LoadingEntity.
        /// </summary>
        public void SetLoadingEntity(IEntityItem iEntityItem)
        {
            m_loadingEntity = iEntityItem;
        }
        #endregion
        #endregion

        #region Delegates
        /// <summary>
        /// Signatures for the cached cross-thread Invoke delegates. NodeEventDlg,
        /// FocusedNodeChangedDlg and SelectionChangedDlg are public because they type the public
        /// events.
        /// </summary>
        private delegate bool AddArgsRangeDlg(IList<T> obj);
        private delegate void DoWorkDelegate();
        private delegate IList<T> FindArgsDelegate(string filter, string sort);
        private delegate T FocusedArgsDlg();
        public delegate void FocusedNodeChangedDlg(object sender, FocusedNodeChangedEventArgs e);
        private delegate bool HighlightArgsDlg(T args, bool ifHighlight);
        private delegate bool HighlightArgsRangeDlg(IList<T> argsList, bool ifHighlight);
        private delegate void MoveFocusToTopDelegate();
        public delegate void NodeEventDlg(object sender, IList<T> argsList, KeyEventArgs e);
        private delegate void RaiseAsyncEventsDelegate(bool ifForce);
        private delegate void RefreshFilterDlg();
        private delegate bool RemoveArgsRangeDlg(IList<T> obj);
        private delegate bool RemoveSelectedNodesDlg();
        private delegate void ResetAllDlg();
        private delegate IList<T> SelectionArgsDlg();
        public delegate void SelectionChangedDlg(object sender, EventArgs e);
        private delegate bool UpdateArgsRangeDlg(IList<T> obj, bool ifRefreshFilter, bool ifRefreshNode);
        #endregion
    }
}
