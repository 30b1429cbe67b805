// Stand-in for DevExpress.XtraTreeList.TreeList (DevExpress WinForms tree list, outside code no
// registry serves). A Windows Forms ListView in details mode shows the tree: the nodes come from
// the bound data (KeyFieldName/ParentFieldName over a DataTable, DataView or list, reloaded when
// the data changes) or are appended unbound; child rows are indented under their expanded parent.
// Focus and selection, filtering through FilterNode, sorting by column, check boxes, dragging,
// hit info and the custom-draw events (owner drawing) are kept by the control itself. Only what
// the callers use; the node, column and event types are in TreeListNodes.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    /// <summary>
    /// Unlike the DevExpress tree list, which draws its own tree with expand buttons and has
    /// in-place cell editors, this stub is a list view: the tree appears as indented text, and
    /// cells cannot be edited in place.
    /// </summary>
    public class TreeList : ListView, ISupportInitialize
    {
        private readonly Dictionary<string, TreeListNode> m_byKey = new Dictionary<string, TreeListNode>(StringComparer.OrdinalIgnoreCase);
        private readonly List<TreeListNode> m_shown = new List<TreeListNode>();
        private object m_dataSource;
        private IList m_list;
        private PropertyDescriptorCollection m_props;
        private string m_keyField = "ID", m_parentField = "ParentID";
        private TreeListNode m_focused;
        private int m_nextId, m_updateLock, m_reloadLock, m_sortLock;
        private bool m_reloadPending, m_viewPending, m_sortPending, m_syncing;
        private DevExpress.XtraEditors.Controls.BorderStyles m_borderStyle;

        public TreeList()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            MultiSelect = false;
            OwnerDraw = true;
            Nodes = new TreeListNodes(this, null);
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection(this);
            OptionsView = new TreeListOptionsView(this);
            OptionsSelection = new TreeListOptionsSelection(this);
            NodesIterator = new TreeListNodesIterator(this);
        }

        #region properties
        public TreeListNodes Nodes { get; }
        public new TreeListColumnCollection Columns { get; }
        public TreeListMultiSelection Selection { get; }
        public TreeListNodesIterator NodesIterator { get; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsView OptionsView { get; }
        public TreeListOptionsSelection OptionsSelection { get; }
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public DevExpress.XtraEditors.Repository.RepositoryItemCollection RepositoryItems { get; } = new DevExpress.XtraEditors.Repository.RepositoryItemCollection();
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        /// <summary>
        /// In this stub the field is only kept out of the generated columns and no node image is
        /// ever taken from it, unlike DevExpress, which picks each node's image from an image list
        /// by this field.
        /// </summary>
        public string ImageIndexFieldName { get; set; } = "ImageIndex";
        /// <summary>Parent value that marks a root record (records whose parent is not found are roots too).</summary>
        public object RootValue { get; set; } = 0;
        protected virtual bool EnableEnhancedSorting => true;

        public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle
        {
            get { return m_borderStyle; }
            set { m_borderStyle = value; base.BorderStyle = value == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        public string KeyFieldName { get { return m_keyField; } set { m_keyField = value; ReloadNodes(); } }
        public string ParentFieldName { get { return m_parentField; } set { m_parentField = value; ReloadNodes(); } }

        /// <summary>A DataTable, DataView, IListSource or IList; columns are created for its fields when there are none.</summary>
        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                if (m_list is IBindingList old) old.ListChanged -= OnListChanged;
                m_dataSource = value;
                m_list = value is IListSource ls ? ls.GetList() : value as IList;
                m_props = m_list is ITypedList tl ? tl.GetItemProperties(null)
                    : m_list != null && m_list.Count > 0 ? TypeDescriptor.GetProperties(m_list[0]) : null;
                if (m_list is IBindingList bl) bl.ListChanged += OnListChanged;
                ClearNodesCore();
                if (m_props != null && Columns.Count == 0) PopulateColumns();
                ReloadNodes();
            }
        }

        public TreeListNode FocusedNode
        {
            get { return m_focused; }
            set { SetFocusedNode(value, true); }
        }

        public int SortedColumnCount => Columns.Sorted().Count;
        public int VisibleNodesCount { get { Shown(); return m_shown.Count; } }
        #endregion

        #region events
        public event EventHandler SelectionChanged;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event FilterNodeEventHandler FilterNode;
        public event NodeEventHandler AfterCheckNode;
        public event BeforeDragNodeEventHandler BeforeDragNode;
        public event EventHandler EndSorting;
        public event CustomDrawColumnHeaderEventHandler CustomDrawColumnHeader;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;
        #endregion

        #region data
        private PropertyDescriptor Prop(string name) => m_props == null || string.IsNullOrEmpty(name) ? null : m_props.Find(name, true);

        private static string KeyOf(object value) =>
            value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);

        public void PopulateColumns()
        {
            if (m_props == null) return;
            BeginUpdate();
            try
            {
                Columns.Clear();
                foreach (PropertyDescriptor pd in m_props)
                {
                    if (Eq(pd.Name, m_keyField) || Eq(pd.Name, m_parentField) || Eq(pd.Name, ImageIndexFieldName)) continue;
                    Columns.Add(new TreeListColumn { FieldName = pd.Name, VisibleIndex = Columns.Count });
                }
            }
            finally { EndUpdate(); }
        }

        private static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted
                || e.ListChangedType == ListChangedType.PropertyDescriptorChanged || m_props == null)
                m_props = m_list is ITypedList tl ? tl.GetItemProperties(null) : m_list.Count > 0 ? TypeDescriptor.GetProperties(m_list[0]) : null;
            if (m_props != null && Columns.Count == 0) PopulateColumns();
            if (InvokeRequired) BeginInvoke(new MethodInvoker(ReloadNodes));
            else ReloadNodes();
        }

        /// <summary>Rebuilds the nodes from the bound records, keeping node objects (and their state) by key.</summary>
        private void ReloadNodes()
        {
            if (m_list == null) return;
            if (m_reloadLock > 0) { m_reloadPending = true; return; }
            m_reloadPending = false;
            BeginUpdate();
            try { ReloadNodesCore(); }
            finally { m_viewPending = true; EndUpdate(); }
        }

        private void ReloadNodesCore()
        {
            Shown();
            int focusIndex = m_shown.IndexOf(m_focused);
            PropertyDescriptor key = Prop(m_keyField), parent = Prop(m_parentField);
            Dictionary<string, TreeListNode> old = new Dictionary<string, TreeListNode>(m_byKey, StringComparer.OrdinalIgnoreCase);
            m_byKey.Clear();
            List<TreeListNode> order = new List<TreeListNode>(), added = new List<TreeListNode>();
            List<string> parents = new List<string>();
            for (int i = 0; i < m_list.Count; i++)
            {
                object row = m_list[i];
                string k = key == null ? i.ToString(CultureInfo.InvariantCulture) : KeyOf(key.GetValue(row)) ?? "";
                if (!old.TryGetValue(k, out TreeListNode node) || m_byKey.ContainsKey(k)) { node = new TreeListNode(this, m_nextId++); added.Add(node); }
                else old.Remove(k);
                node.Row = row;
                node.Nodes.List.Clear();
                if (!m_byKey.ContainsKey(k)) m_byKey[k] = node;
                order.Add(node);
                parents.Add(parent == null ? null : KeyOf(parent.GetValue(row)));
            }
            Nodes.List.Clear();
            string root = KeyOf(RootValue);
            for (int i = 0; i < order.Count; i++)
            {
                TreeListNode p = null;
                if (parents[i] != null && !Eq(parents[i], root) && m_byKey.TryGetValue(parents[i], out p) && IsAncestorOrSelf(order[i], p)) p = null;
                (p == null ? Nodes : p.Nodes).Add(order[i]);
            }
            bool focusLost = false;
            int selected = Selection.List.Count;
            foreach (TreeListNode gone in old.Values) focusLost |= Forget(gone);
            if (!focusLost && selected != Selection.List.Count) SelectionChanged?.Invoke(this, EventArgs.Empty);
            if (FilterNode != null) foreach (TreeListNode n in added) RaiseFilterNode(n);
            SortNodes(false);
            if (!focusLost) return;
            Shown();
            SetFocusedNode(m_shown.Count == 0 || focusIndex < 0 ? null : m_shown[Math.Min(focusIndex, m_shown.Count - 1)], true);
        }

        private static bool IsAncestorOrSelf(TreeListNode node, TreeListNode other)
        {
            for (TreeListNode n = other; n != null; n = n.ParentNode) if (n == node) return true;
            return false;
        }

        /// <summary>Drops a removed node from the selection; true when it had the focus.</summary>
        private bool Forget(TreeListNode node)
        {
            node.Owner = null;
            Selection.List.Remove(node);
            return m_focused == node;
        }

        private TreeListColumn ResolveColumn(object columnId)
        {
            if (columnId is TreeListColumn c) return c;
            if (columnId is string s) return Columns[s];
            if (columnId is int i && i >= 0 && i < Columns.Count) return Columns[i];
            return null;
        }

        internal object GetNodeValue(TreeListNode node, object columnId)
        {
            TreeListColumn col = ResolveColumn(columnId);
            if (node.Row != null)
            {
                PropertyDescriptor pd = Prop(col != null ? col.FieldName : columnId as string);
                return pd?.GetValue(node.Row);
            }
            int index = col?.AbsoluteIndex ?? -1;
            return node.Values != null && index >= 0 && index < node.Values.Length ? node.Values[index] : null;
        }

        internal void SetNodeValue(TreeListNode node, object columnId, object value)
        {
            TreeListColumn col = ResolveColumn(columnId);
            if (node.Row != null)
            {
                Prop(col != null ? col.FieldName : columnId as string)?.SetValue(node.Row, value ?? DBNull.Value);
                return;
            }
            int index = col?.AbsoluteIndex ?? -1;
            if (index < 0) return;
            if (node.Values == null || node.Values.Length <= index) Array.Resize(ref node.Values, Math.Max(index + 1, Columns.Count));
            node.Values[index] = value;
            RefreshView();
        }

        internal string GetDisplayText(TreeListNode node, TreeListColumn column)
        {
            object v = column == null ? null : GetNodeValue(node, column);
            if (v == null || v is DBNull || v is Image) return "";
            return column.Format.FormatType != FormatType.None ? column.Format.GetDisplayText(v) : Convert.ToString(v, CultureInfo.CurrentCulture);
        }

        public TreeListNode FindNodeByKeyID(object keyID)
        {
            string k = KeyOf(keyID);
            return k != null && m_byKey.TryGetValue(k, out TreeListNode n) ? n : null;
        }

        /// <summary>Adds an unbound node with the given cell values (by column index).</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            TreeListNode node = new TreeListNode(this, m_nextId++);
            node.Values = nodeData as object[] ?? new object[] { nodeData };
            (parentNode == null ? Nodes : parentNode.Nodes).Add(node);
            BeginUpdate();
            if (FilterNode != null) RaiseFilterNode(node);
            EndUpdate();
            RefreshView();
            return node;
        }

        /// <summary>Removes the node and its children (bound: their records are deleted).</summary>
        public void DeleteNode(TreeListNode node)
        {
            if (node == null || node.Owner == null) return;
            if (node.Row != null && m_list != null)
            {
                LockReloadNodes();
                try { DeleteRecords(node); }
                finally { UnlockReloadNodes(); }
                return;
            }
            TreeListNode next = node.NextNode ?? node.PrevNode ?? node.ParentNode;
            node.Owner.List.Remove(node);
            if (ForgetTree(node)) SetFocusedNode(next, true);
            RefreshView();
        }

        private void DeleteRecords(TreeListNode node)
        {
            foreach (TreeListNode child in new List<TreeListNode>(node.Nodes)) DeleteRecords(child);
            if (node.Row is System.Data.DataRowView drv) drv.Row.Delete();
            else m_list.Remove(node.Row);
            m_reloadPending = true;
        }

        private bool ForgetTree(TreeListNode node)
        {
            bool focused = false;
            foreach (TreeListNode c in node.Nodes) focused |= ForgetTree(c);
            return Forget(node) | focused;
        }

        public void DeleteSelectedNodes()
        {
            BeginUpdate();
            try { foreach (TreeListNode n in new List<TreeListNode>(Selection)) DeleteNode(n); }
            finally { EndUpdate(); }
        }

        public void ClearNodes()
        {
            ClearNodesCore();
            RefreshView();
        }

        private void ClearNodesCore()
        {
            Nodes.List.Clear();
            m_byKey.Clear();
            bool hadSelection = Selection.List.Count > 0;
            Selection.List.Clear();
            if (m_focused != null) SetFocusedNode(null, false);
            if (hadSelection) SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void LockReloadNodes() { m_reloadLock++; }

        public void UnlockReloadNodes()
        {
            if (m_reloadLock > 0) m_reloadLock--;
            if (m_reloadLock == 0 && m_reloadPending) ReloadNodes();
        }

        /// <summary>
        /// This does nothing in the stub, which has no cell editors; in DevExpress it posts the
        /// value of the open cell editor to the data source.
        /// </summary>
        public void EndCurrentEdit() { }
        #endregion

        #region focus, selection, check
        private void SetFocusedNode(TreeListNode node, bool select)
        {
            if (node != null && node.TreeList != this) node = null;
            TreeListNode old = m_focused;
            if (select)
            {
                bool changed = Selection.List.Count != (node == null ? 0 : 1) || (node != null && !Selection.List.Contains(node));
                Selection.List.Clear();
                if (node != null) Selection.List.Add(node);
                if (changed) { SyncViewSelection(); SelectionChanged?.Invoke(this, EventArgs.Empty); }
            }
            if (old == node) return;
            m_focused = node;
            SyncViewSelection();
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        internal void OnSelectionChanged()
        {
            SyncViewSelection();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void OnNodeChecked(TreeListNode node)
        {
            ListViewItem item = ItemOf(node);
            if (item != null && item.Checked != node.Checked) { m_syncing = true; item.Checked = node.Checked; m_syncing = false; }
            AfterCheckNode?.Invoke(this, new NodeEventArgs(node));
        }

        private ListViewItem ItemOf(TreeListNode node)
        {
            int i = node == null || m_viewPending ? -1 : m_shown.IndexOf(node);
            return i >= 0 && i < Items.Count ? Items[i] : null;
        }

        private void SyncViewSelection()
        {
            if (m_viewPending || m_updateLock > 0) return;
            m_syncing = true;
            try
            {
                for (int i = 0; i < Items.Count && i < m_shown.Count; i++)
                {
                    bool sel = Selection.List.Contains(m_shown[i]);
                    if (Items[i].Selected != sel) Items[i].Selected = sel;
                }
                ListViewItem f = ItemOf(m_focused);
                if (f != null) { FocusedItem = f; if (IsHandleCreated) f.EnsureVisible(); }
            }
            finally { m_syncing = false; }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (m_syncing) return;
            List<TreeListNode> sel = new List<TreeListNode>();
            foreach (int i in SelectedIndices) if (i < m_shown.Count) sel.Add(m_shown[i]);
            bool changed = sel.Count != Selection.List.Count || !sel.TrueForAll(Selection.List.Contains);
            if (changed) { Selection.List.Clear(); Selection.List.AddRange(sel); SelectionChanged?.Invoke(this, EventArgs.Empty); }
            TreeListNode focus = FocusedItem != null && FocusedItem.Selected && FocusedItem.Index < m_shown.Count ? m_shown[FocusedItem.Index] : sel.Count > 0 ? sel[sel.Count - 1] : m_focused;
            if (focus != m_focused) SetFocusedNode(focus, false);
        }

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            base.OnItemChecked(e);
            if (m_syncing || e.Item.Index < 0 || e.Item.Index >= m_shown.Count) return;
            m_shown[e.Item.Index].Checked = e.Item.Checked;
        }

        internal void ApplyOptions()
        {
            MultiSelect = OptionsSelection.MultiSelect;
            CheckBoxes = OptionsView.ShowCheckBoxes;
        }
        #endregion

        #region filter, sort, expand
        private void RaiseFilterNode(TreeListNode node)
        {
            if (OptionsBehavior.EnableFiltering) FilterNode?.Invoke(this, new FilterNodeEventArgs(node));
        }

        /// <summary>Raises FilterNode for every node; handlers set each node's Visible.</summary>
        public void FilterNodes()
        {
            BeginUpdate();
            try { NodesIterator.DoOperation(new FilterOperation(this)); }
            finally { EndUpdate(); }
        }

        private class FilterOperation : TreeListOperation
        {
            private readonly TreeList m_owner;
            public FilterOperation(TreeList owner) { m_owner = owner; }
            public override void Execute(TreeListNode node) { m_owner.RaiseFilterNode(node); }
        }

        public void BeginSort() { m_sortLock++; }

        public void EndSort()
        {
            if (m_sortLock > 0) m_sortLock--;
            if (m_sortLock == 0 && m_sortPending) ApplySort();
        }

        internal void ApplySort()
        {
            if (m_sortLock > 0) { m_sortPending = true; return; }
            m_sortPending = false;
            SortNodes(true);
            RefreshView();
        }

        private void SortNodes(bool raise)
        {
            List<TreeListColumn> sorted = Columns.Sorted();
            if (sorted.Count == 0) return;
            Comparison<TreeListNode> cmp = (a, b) =>
            {
                foreach (TreeListColumn c in sorted)
                {
                    object x = GetNodeValue(a, c), y = GetNodeValue(b, c);
                    int r = x is IComparable && !(x is DBNull) && y != null && !(y is DBNull) && x.GetType() == y.GetType() ? ((IComparable)x).CompareTo(y)
                        : (x == null || x is DBNull ? 0 : 1) - (y == null || y is DBNull ? 0 : 1);
                    if (r != 0) return c.SortOrder == SortOrder.Descending ? -r : r;
                }
                return a.Id.CompareTo(b.Id);
            };
            SortLevel(Nodes, cmp);
            if (raise) EndSorting?.Invoke(this, EventArgs.Empty);
        }

        private static void SortLevel(TreeListNodes nodes, Comparison<TreeListNode> cmp)
        {
            nodes.List.Sort(cmp);
            foreach (TreeListNode n in nodes.List) SortLevel(n.Nodes, cmp);
        }

        public void ExpandAll() { ExpandAll(Nodes); }

        private void ExpandAll(TreeListNodes nodes)
        {
            BeginUpdate();
            try { foreach (TreeListNode n in nodes) { n.Expanded = true; ExpandAll(n.Nodes); } }
            finally { EndUpdate(); }
        }

        public void MakeNodeVisible(TreeListNode node)
        {
            if (node == null) return;
            for (TreeListNode p = node.ParentNode; p != null; p = p.ParentNode) p.Expanded = true;
            ItemOf(node)?.EnsureVisible();
        }
        #endregion

        #region view
        public new void BeginUpdate() { m_updateLock++; }

        public new void EndUpdate()
        {
            if (m_updateLock > 0) m_updateLock--;
            if (m_updateLock == 0 && m_viewPending) RefreshView();
        }

        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }

        public void InvalidateNodes() { Invalidate(); }

        internal void OnColumnChanged(bool layout)
        {
            if (layout) { RefreshView(); return; }
            if (m_viewPending || m_updateLock > 0) return;
            foreach (ColumnHeader h in base.Columns)
                if (h.Tag is TreeListColumn c) { h.Text = c.Caption; h.Width = c.Width; }
        }

        private void Shown()
        {
            m_shown.Clear();
            AddShown(Nodes);
        }

        private void AddShown(TreeListNodes nodes)
        {
            foreach (TreeListNode n in nodes)
            {
                if (!n.Visible) continue;
                m_shown.Add(n);
                if (n.Expanded) AddShown(n.Nodes);
            }
        }

        /// <summary>Rebuilds the list view's columns and rows from the nodes (deferred inside Begin/EndUpdate, and until it has a window and is shown).</summary>
        internal void RefreshView()
        {
            if (InvokeRequired) { m_viewPending = true; BeginInvoke(new MethodInvoker(RefreshView)); return; }
            if (m_updateLock > 0 || !IsHandleCreated || !Visible) { m_viewPending = true; return; }
            m_viewPending = false;
            Shown();
            List<TreeListColumn> cols = Columns.Shown();
            bool tree = false;
            foreach (TreeListNode n in Nodes) if (n.HasChildren) { tree = true; break; }
            int treeCol = Math.Max(0, cols.FindIndex(c => !typeof(Image).IsAssignableFrom(Prop(c.FieldName)?.PropertyType ?? typeof(string))));
            m_syncing = true;
            base.BeginUpdate();
            try
            {
                bool same = base.Columns.Count == cols.Count;
                for (int i = 0; same && i < cols.Count; i++) same = base.Columns[i].Tag == cols[i];
                if (!same)
                {
                    base.Columns.Clear();
                    foreach (TreeListColumn c in cols) base.Columns.Add(new ColumnHeader { Text = c.Caption, Width = c.Width, Tag = c });
                }
                Items.Clear();
                ListViewItem[] items = new ListViewItem[m_shown.Count];
                for (int i = 0; i < items.Length; i++)
                {
                    TreeListNode n = m_shown[i];
                    string[] texts = new string[Math.Max(1, cols.Count)];
                    for (int c = 0; c < cols.Count; c++) texts[c] = GetDisplayText(n, cols[c]) ?? "";
                    // The tree is shown as four spaces per level and a "+ " or "- " prefix on the
                    // first non-image column, where DevExpress draws indent lines and expand
                    // buttons. The prefix becomes part of the cell text that CustomDrawNodeCell
                    // handlers receive.
                    if (tree) texts[treeCol] = new string(' ', 4 * n.Level) + (n.HasChildren ? (n.Expanded ? "- " : "+ ") : "  ") + texts[treeCol];
                    items[i] = new ListViewItem(texts) { Checked = n.Checked, Selected = Selection.List.Contains(n) };
                    AppearanceObject a = RowAppearance(i);
                    if (!a.BackColor.IsEmpty) items[i].BackColor = a.BackColor;
                    if (!a.ForeColor.IsEmpty) items[i].ForeColor = a.ForeColor;
                }
                Items.AddRange(items);
            }
            finally { base.EndUpdate(); m_syncing = false; }
            SyncViewSelection();
        }

        private AppearanceObject RowAppearance(int index)
        {
            if (index % 2 == 0 && OptionsView.EnableAppearanceEvenRow && !Appearance.EvenRow.BackColor.IsEmpty) return Appearance.EvenRow;
            if (index % 2 == 1 && OptionsView.EnableAppearanceOddRow && !Appearance.OddRow.BackColor.IsEmpty) return Appearance.OddRow;
            return Appearance.Row;
        }

        /// <summary>A cell's appearance with every value filled in (row colours, else the list's or the selection colours).</summary>
        private AppearanceObject ResolveAppearance(AppearanceObject src, bool selected, ListViewItem item)
        {
            AppearanceObject a = new AppearanceObject();
            a.Font = src.Font ?? item.Font ?? Font;
            a.BackColor = !src.BackColor.IsEmpty ? src.BackColor : selected ? SystemColors.Highlight : item.BackColor;
            a.ForeColor = !src.ForeColor.IsEmpty ? src.ForeColor : selected ? SystemColors.HighlightText : item.ForeColor;
            a.TextOptions.HAlignment = src.TextOptions.HAlignment;
            return a;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ApplyOptions();
            RefreshView();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && m_viewPending) RefreshView();
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            TreeListColumn col = e.Header?.Tag as TreeListColumn;
            ColumnInfo info = new ColumnInfo { Bounds = e.Bounds, Column = col, Caption = col?.Caption, Cache = new GraphicsCache(e.Graphics) };
            info.InnerElements.Add(new DrawElementInfo(new TreeListFilterButtonInfoArgs()) { Visible = OptionsBehavior.EnableFiltering });
            CustomDrawColumnHeaderEventArgs args = new CustomDrawColumnHeaderEventArgs(e.Graphics, col, info);
            CustomDrawColumnHeader?.Invoke(this, args);
            if (!args.Handled) e.DrawDefault = true;
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e) { e.DrawDefault = false; }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            TreeListNode node = e.ItemIndex >= 0 && e.ItemIndex < m_shown.Count ? m_shown[e.ItemIndex] : null;
            TreeListColumn col = e.Header?.Tag as TreeListColumn;
            if (node == null || col == null) { e.DrawDefault = true; return; }
            bool selected = e.Item.Selected;
            AppearanceObject a = ResolveAppearance(selected ? (node == m_focused ? Appearance.FocusedRow : Appearance.SelectedRow) : RowAppearance(e.ItemIndex), selected, e.Item);
            CustomDrawNodeCellEventArgs args = new CustomDrawNodeCellEventArgs(e.Graphics, node, col, e.Bounds, e.SubItem?.Text ?? "", a);
            CustomDrawNodeCell?.Invoke(this, args);
            if (args.Handled) return;
            if (GetNodeValue(node, col) is Image img)
            {
                using (Brush b = new SolidBrush(a.BackColor)) e.Graphics.FillRectangle(b, e.Bounds);
                e.Graphics.DrawImage(img, e.Bounds.Left + 2, e.Bounds.Top + Math.Max(0, (e.Bounds.Height - img.Height) / 2), Math.Min(img.Width, e.Bounds.Width - 2), Math.Min(img.Height, e.Bounds.Height));
                return;
            }
            e.DrawDefault = true;
        }
        #endregion

        #region input
        /// <summary>Tells what lies under a client point: a node's cell, a row or empty space.</summary>
        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            ListViewHitTestInfo hit = IsHandleCreated ? HitTest(pt) : null;
            int index = hit?.Item?.Index ?? -1;
            if (index < 0 || index >= m_shown.Count) return new TreeListHitInfo(null, null);
            int sub = hit.SubItem == null ? -1 : hit.Item.SubItems.IndexOf(hit.SubItem);
            TreeListColumn col = sub >= 0 && sub < base.Columns.Count ? base.Columns[sub].Tag as TreeListColumn : null;
            return new TreeListHitInfo(m_shown[index], col);
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            if (!(base.Columns[e.Column].Tag is TreeListColumn col) || !col.OptionsColumn.AllowSort) return;
            SortOrder order = col.SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            BeginSort();
            foreach (TreeListColumn c in Columns) if (c != col) c.SortOrder = SortOrder.None;
            col.SortOrder = order;
            EndSort();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            TreeListNode node = CalcHitInfo(PointToClient(MousePosition)).Node;
            if (OptionsBehavior.AllowExpandOnDblClick && node != null && node.HasChildren) node.Expanded = !node.Expanded;
            base.OnDoubleClick(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (m_focused != null && m_focused.HasChildren && (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right))
            {
                m_focused.Expanded = e.KeyCode == Keys.Right;
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            int index = (e.Item as ListViewItem)?.Index ?? -1;
            if (!OptionsBehavior.DragNodes || index < 0 || index >= m_shown.Count) return;
            BeforeDragNodeEventArgs args = new BeforeDragNodeEventArgs(m_shown[index]);
            BeforeDragNode?.Invoke(this, args);
            if (args.CanDrag) DoDragDrop(new DataObject(typeof(TreeListNode).FullName, args.Node), DragDropEffects.All);
        }
        #endregion
    }
}
