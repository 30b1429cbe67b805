// Stand-in for DevExpress.XtraTreeList (DevExpress WinForms tree list, outside code no registry
// serves): nodes, node collections, selection, columns, options, event arguments, hit info, view
// info and node operations of the TreeList in TreeList.cs. Only what the callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private bool m_visible = true, m_expanded;
        private CheckState m_checkState;
        internal object[] Values;      // unbound mode: one value per column (AbsoluteIndex)
        internal object Row;           // bound mode: the data record
        internal TreeListNodes Owner;

        internal TreeListNode(TreeList treeList, int id)
        {
            TreeList = treeList;
            Id = id;
            Nodes = new TreeListNodes(treeList, this);
        }

        public int Id { get; }
        public TreeList TreeList { get; }
        public TreeListNodes Nodes { get; }
        public TreeListNode ParentNode => Owner?.ParentNode;
        public object Tag { get; set; }
        public bool HasChildren => Nodes.Count > 0;
        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;
        public bool Focused => TreeList.FocusedNode == this;

        /// <summary>False when a filter hides the node.</summary>
        public bool Visible
        {
            get { return m_visible; }
            set { if (m_visible != value) { m_visible = value; TreeList.RefreshView(); } }
        }

        public bool Expanded
        {
            get { return m_expanded; }
            set { if (m_expanded != value) { m_expanded = value; TreeList.RefreshView(); } }
        }

        public CheckState CheckState
        {
            get { return m_checkState; }
            set { if (m_checkState != value) { m_checkState = value; TreeList.OnNodeChecked(this); } }
        }

        public bool Checked
        {
            get { return m_checkState == CheckState.Checked; }
            set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        public TreeListNode NextNode => Sibling(1);
        public TreeListNode PrevNode => Sibling(-1);

        private TreeListNode Sibling(int step)
        {
            int i = Owner == null ? -1 : Owner.IndexOf(this);
            return i < 0 || i + step < 0 || i + step >= Owner.Count ? null : Owner[i + step];
        }

        /// <summary>Cell value by column, field name or column index.</summary>
        public object this[object columnId]
        {
            get { return GetValue(columnId); }
            set { SetValue(columnId, value); }
        }

        public object GetValue(object columnId) => TreeList.GetNodeValue(this, columnId);
        public void SetValue(object columnId, object value) { TreeList.SetNodeValue(this, columnId, value); }
    }

    /// <summary>The child nodes of a node (or the root nodes of a tree list).</summary>
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        internal readonly List<TreeListNode> List = new List<TreeListNode>();
        internal TreeListNodes(TreeList treeList, TreeListNode parent) { TreeList = treeList; ParentNode = parent; }

        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        public int Count => List.Count;
        public TreeListNode this[int index] => List[index];
        public int IndexOf(TreeListNode node) => node == null ? -1 : List.IndexOf(node);
        public void Remove(TreeListNode node) { if (node != null && node.Owner == this) TreeList.DeleteNode(node); }
        public void Clear() { foreach (TreeListNode node in List.ToArray()) Remove(node); }
        internal void Add(TreeListNode node) { node.Owner = this; List.Add(node); }
        public IEnumerator<TreeListNode> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    /// <summary>An action run on each node by TreeListNodesIterator.</summary>
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);
        public virtual bool NeedsVisitChildren(TreeListNode node) => true;
    }

    public class TreeListNodesIterator
    {
        private readonly TreeList m_treeList;
        internal TreeListNodesIterator(TreeList treeList) { m_treeList = treeList; }

        public void DoOperation(TreeListOperation operation) { Visit(operation, m_treeList.Nodes); }

        private static void Visit(TreeListOperation op, TreeListNodes nodes)
        {
            foreach (TreeListNode n in new List<TreeListNode>(nodes))
            {
                op.Execute(n);
                if (op.NeedsVisitChildren(n)) Visit(op, n.Nodes);
            }
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowMoveToCustomizationForm { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool ReadOnly { get; set; }
        public bool ShowInCustomizationForm { get; set; } = true;
    }

    public class TreeListColumn
    {
        private string m_caption, m_fieldName = "";
        private int m_width = 75, m_visibleIndex = -1;
        private SortOrder m_sortOrder = SortOrder.None;

        public TreeList TreeList { get; internal set; }
        public string Name { get; set; } = "";
        public int AbsoluteIndex => TreeList == null ? -1 : TreeList.Columns.IndexOf(this);
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public FormatInfo Format { get; } = new FormatInfo();
        public DevExpress.XtraEditors.Repository.RepositoryItem ColumnEdit { get; set; }
        internal int SortIndex = -1;

        public string FieldName { get { return m_fieldName; } set { m_fieldName = value ?? ""; Changed(false); } }
        public string Caption { get { return m_caption ?? m_fieldName; } set { m_caption = value; Changed(false); } }
        public int Width { get { return m_width; } set { m_width = value; Changed(false); } }
        public bool Visible { get { return m_visibleIndex >= 0; } set { if (value != Visible) VisibleIndex = value ? int.MaxValue : -1; } }

        /// <summary>Position among the shown columns; -1 hides the column.</summary>
        public int VisibleIndex
        {
            get { return m_visibleIndex; }
            set
            {
                if (TreeList == null) { m_visibleIndex = value < 0 ? -1 : value; return; }
                TreeList.Columns.MoveVisible(this, value);
                Changed(true);
            }
        }

        internal void SetVisibleIndex(int index) { m_visibleIndex = index; }

        public SortOrder SortOrder
        {
            get { return m_sortOrder; }
            set
            {
                if (m_sortOrder == value) return;
                m_sortOrder = value;
                if (TreeList == null) return;
                TreeList.Columns.SetSorted(this, value != SortOrder.None);
                TreeList.ApplySort();
            }
        }

        private void Changed(bool layout) { TreeList?.OnColumnChanged(layout); }
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        private readonly List<TreeListColumn> m_list = new List<TreeListColumn>();
        private readonly TreeList m_treeList;
        internal TreeListColumnCollection(TreeList treeList) { m_treeList = treeList; }

        public int Count => m_list.Count;
        public TreeListColumn this[int index] => m_list[index];
        public TreeListColumn this[string fieldName] => m_list.Find(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        public int IndexOf(TreeListColumn column) => m_list.IndexOf(column);

        public void Add(TreeListColumn column)
        {
            int index = column.VisibleIndex;
            column.TreeList = m_treeList;
            column.SetVisibleIndex(-1);
            m_list.Add(column);
            if (index >= 0) MoveVisible(column, index);
            if (column.SortOrder != SortOrder.None) SetSorted(column, true);
            m_treeList.OnColumnChanged(true);
        }

        public void AddRange(TreeListColumn[] columns) { foreach (TreeListColumn c in columns) Add(c); }

        public void Clear()
        {
            m_list.Clear();
            m_treeList.OnColumnChanged(true);
        }

        internal List<TreeListColumn> Shown()
        {
            List<TreeListColumn> shown = m_list.FindAll(c => c.VisibleIndex >= 0);
            shown.Sort((a, b) => a.VisibleIndex.CompareTo(b.VisibleIndex));
            return shown;
        }

        internal List<TreeListColumn> Sorted()
        {
            List<TreeListColumn> sorted = m_list.FindAll(c => c.SortIndex >= 0);
            sorted.Sort((a, b) => a.SortIndex.CompareTo(b.SortIndex));
            return sorted;
        }

        /// <summary>Shows the column at the given position (others move along) or hides it (-1).</summary>
        internal void MoveVisible(TreeListColumn column, int index)
        {
            List<TreeListColumn> shown = Shown();
            shown.Remove(column);
            column.SetVisibleIndex(-1);
            if (index >= 0) shown.Insert(Math.Min(index, shown.Count), column);
            for (int i = 0; i < shown.Count; i++) shown[i].SetVisibleIndex(i);
        }

        internal void SetSorted(TreeListColumn column, bool sorted)
        {
            List<TreeListColumn> list = Sorted();
            if (sorted && column.SortIndex < 0) list.Add(column);
            if (!sorted) { list.Remove(column); column.SortIndex = -1; }
            for (int i = 0; i < list.Count; i++) list[i].SortIndex = i;
        }

        public IEnumerator<TreeListColumn> GetEnumerator() => m_list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_list.GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }

    public class TreeListOptionsBehavior
    {
        public bool AllowExpandOnDblClick { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; }
        public bool AutoMoveRowFocus { get; set; }
        public bool DragNodes { get; set; }
        public bool Editable { get; set; } = true;
        public bool EnableFiltering { get; set; }
        public bool ExpandNodeOnDrag { get; set; } = true;
        public bool MoveOnEdit { get; set; } = true;
        public bool ResizeNodes { get; set; } = true;
    }

    public class TreeListOptionsView
    {
        private readonly TreeList m_owner;
        private bool m_showCheckBoxes;
        internal TreeListOptionsView(TreeList owner) { m_owner = owner; }
        public bool AutoCalcPreviewLineCount { get; set; }
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public bool ShowButtons { get; set; } = true;
        public bool ShowFocusedFrame { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowPreview { get; set; }
        public bool ShowRoot { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowCheckBoxes { get { return m_showCheckBoxes; } set { m_showCheckBoxes = value; m_owner.ApplyOptions(); } }
    }

    public class TreeListOptionsSelection
    {
        private readonly TreeList m_owner;
        private bool m_multiSelect;
        internal TreeListOptionsSelection(TreeList owner) { m_owner = owner; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool MultiSelect { get { return m_multiSelect; } set { m_multiSelect = value; m_owner.ApplyOptions(); } }
    }

    public class TreeListOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
    }

    public class TreeListAppearanceCollection
    {
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject FooterPanel { get; } = new AppearanceObject();
        public AppearanceObject GroupButton { get; } = new AppearanceObject();
        public AppearanceObject GroupFooter { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject HorzLine { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject Preview { get; } = new AppearanceObject();
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject TreeLine { get; } = new AppearanceObject();
        public AppearanceObject VertLine { get; } = new AppearanceObject();
    }

    /// <summary>The selected nodes; changes raise the tree list's SelectionChanged.</summary>
    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        internal readonly List<TreeListNode> List = new List<TreeListNode>();
        private readonly TreeList m_owner;
        internal TreeListMultiSelection(TreeList owner) { m_owner = owner; }

        public int Count => List.Count;
        public TreeListNode this[int index] => List[index];
        public bool Contains(TreeListNode node) => node != null && List.Contains(node);

        public void Add(TreeListNode node)
        {
            if (node == null || List.Contains(node)) return;
            if (!m_owner.OptionsSelection.MultiSelect) List.Clear();
            List.Add(node);
            m_owner.OnSelectionChanged();
        }

        public void Clear()
        {
            if (List.Count == 0) return;
            List.Clear();
            m_owner.OnSelectionChanged();
        }

        public IEnumerator<TreeListNode> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => List.GetEnumerator();
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }

    public class FilterNodeEventArgs : NodeEventArgs
    {
        public FilterNodeEventArgs(TreeListNode node) : base(node) { }
        public bool Handled { get; set; }
    }

    public class BeforeDragNodeEventArgs : NodeEventArgs
    {
        public BeforeDragNodeEventArgs(TreeListNode node) : base(node) { }
        public bool CanDrag { get; set; } = true;
    }

    public class CustomDrawColumnHeaderEventArgs : EventArgs
    {
        internal CustomDrawColumnHeaderEventArgs(Graphics g, TreeListColumn column, ViewInfo.ColumnInfo info)
        {
            Graphics = g;
            Column = column;
            ObjectArgs = info;
            CaptionRect = Rectangle.Inflate(info.Bounds, -4, -2);
        }
        public Graphics Graphics { get; }
        public TreeListColumn Column { get; }
        public ObjectInfoArgs ObjectArgs { get; }
        public ViewInfo.ColumnHeaderPainter Painter { get; } = new ViewInfo.ColumnHeaderPainter();
        public Rectangle CaptionRect { get; }
        public bool Handled { get; set; }
    }

    public class CustomDrawNodeCellEventArgs : EventArgs
    {
        internal CustomDrawNodeCellEventArgs(Graphics g, TreeListNode node, TreeListColumn column, Rectangle bounds, string text, AppearanceObject appearance)
        {
            Graphics = g;
            Cache = new GraphicsCache(g);
            Node = node;
            Column = column;
            Bounds = bounds;
            CellText = text;
            Appearance = appearance;
        }
        public Graphics Graphics { get; }
        public GraphicsCache Cache { get; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public Rectangle Bounds { get; }
        public string CellText { get; set; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
    }

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
    public delegate void FilterNodeEventHandler(object sender, FilterNodeEventArgs e);
    public delegate void BeforeDragNodeEventHandler(object sender, BeforeDragNodeEventArgs e);
    public delegate void CustomDrawColumnHeaderEventHandler(object sender, CustomDrawColumnHeaderEventArgs e);
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    /// <summary>What lies under a point: the node (null on empty space) and the column of the cell.</summary>
    public class TreeListHitInfo
    {
        /// <summary>
        /// This hit info carries only a node and a column, unlike DevExpress's TreeListHitInfo,
        /// which also reports a hit type (HitInfoType) telling which part of the control lies under
        /// the point.
        /// </summary>
        internal TreeListHitInfo(TreeListNode node, TreeListColumn column) { Node = node; Column = column; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
    }

    /// <summary>View info of a column header; its inner elements include the filter button.</summary>
    public class ColumnInfo : ObjectInfoArgs
    {
        public TreeListColumn Column { get; internal set; }
        public string Caption { get; internal set; }
    }

    public class TreeListFilterButtonInfoArgs : ObjectInfoArgs { }

    /// <summary>Paints a column header's background and caption.</summary>
    public class ColumnHeaderPainter
    {
        /// <summary>
        /// This stub always paints a flat header with fixed system colors, two dark border lines
        /// and the default control font, ignoring skins and the column's appearance, unlike the
        /// DevExpress header painter, which draws the header in the current skin's look.
        /// </summary>
        public void DrawObject(ObjectInfoArgs info)
        {
            Graphics g = info.Cache.Graphics;
            Rectangle r = info.Bounds;
            g.FillRectangle(SystemBrushes.Control, r);
            g.DrawLine(SystemPens.ControlDark, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
            g.DrawLine(SystemPens.ControlDark, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
            ColumnInfo ci = info as ColumnInfo;
            if (ci != null && !string.IsNullOrEmpty(ci.Caption))
                TextRenderer.DrawText(g, ci.Caption, Control.DefaultFont, Rectangle.Inflate(r, -4, 0), SystemColors.ControlText,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
        }
    }
}

namespace DevExpress.XtraTreeList.Data
{
    internal static class NamespaceAnchor { }
}

namespace DevExpress.XtraTreeList.Filter
{
    internal static class NamespaceAnchor { }
}
