// Stand-in for Crownwood DotNetMagic (Controls, Common, Docking; outside code no registry serves).
// TreeControl is a Windows Forms TreeView and Node a TreeNode, with DotNetMagic's node-typed
// members, multi-selection kept in SelectedNodes, and the Node-based virtual event hooks.
// Only what the callers use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Common
{
    internal static class NamespaceAnchor { }
}

namespace Crownwood.DotNetMagic.Docking
{
    internal static class NamespaceAnchor { }
}

namespace Crownwood.DotNetMagic.Controls
{
    public enum TreeBorderStyle { None, Solid, Theme }
    public enum SelectMode { Single, MultiSelect }
    public enum CheckStates { None, CheckBox, TwoStateCheck, ThreeStateCheck }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(Node node) { Node = node; }
        public Node Node { get; }
    }

    public class CancelNodeEventArgs : CancelEventArgs
    {
        public CancelNodeEventArgs(Node node) { Node = node; }
        public Node Node { get; }
    }

    public class StartDragEventArgs : CancelNodeEventArgs
    {
        public StartDragEventArgs(Node node) : base(node) { }
    }

    public delegate void NodeEventHandler(TreeControl tc, NodeEventArgs e);
    public delegate void CancelNodeEventHandler(TreeControl tc, CancelNodeEventArgs e);

    public class Node : TreeNode
    {
        public Node() { }
        public Node(string text) : base(text) { }

        public TreeControl TreeControl => TreeView as TreeControl;
        public new Node Parent => base.Parent as Node;
        public new NodeCollection Nodes => new NodeCollection(base.Nodes);

        public bool Expanded
        {
            get { return IsExpanded; }
            set { if (value) Expand(); else Collapse(); }
        }

        /// <summary>Never null: falls back to the tree's font.</summary>
        public new Font NodeFont
        {
            get { return base.NodeFont ?? TreeView?.Font ?? Control.DefaultFont; }
            set { base.NodeFont = value; }
        }

        /// <summary>Adds the node to its tree's selection (it replaces the selection in single-select mode).</summary>
        public void Select() { TreeControl?.SelectNode(this, TreeControl.SelectMode == SelectMode.MultiSelect); }
    }

    /// <summary>Node-typed view of a TreeNodeCollection.</summary>
    public class NodeCollection : IEnumerable<Node>
    {
        private readonly TreeNodeCollection m_nodes;
        internal NodeCollection(TreeNodeCollection nodes) { m_nodes = nodes; }

        public int Count => m_nodes.Count;
        public Node this[int index] => (Node)m_nodes[index];
        public int Add(Node node) => m_nodes.Add(node);
        public void Insert(int index, Node node) { m_nodes.Insert(index, node); }
        public void Remove(Node node) { m_nodes.Remove(node); }
        public void Clear() { m_nodes.Clear(); }
        public int IndexOf(Node node) => m_nodes.IndexOf(node);
        public bool Contains(Node node) => m_nodes.Contains(node);
        public IEnumerator<Node> GetEnumerator() { foreach (TreeNode n in m_nodes) yield return (Node)n; }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class TreeControl : TreeView
    {
        private bool m_setting;
        private CheckStates m_checkStates;
        private TreeBorderStyle m_borderStyle = TreeBorderStyle.Theme;

        public TreeControl()
        {
            HideSelection = false;
        }

        public new event NodeEventHandler AfterSelect;
        public new event NodeEventHandler AfterCheck;
        public new event CancelNodeEventHandler BeforeCheck;

        private readonly Collection<Node> m_selectedNodes = new Collection<Node>();

        public new NodeCollection Nodes => new NodeCollection(base.Nodes);

        /// <summary>The selected nodes that are still in the tree.</summary>
        public Collection<Node> SelectedNodes
        {
            get
            {
                for (int i = m_selectedNodes.Count - 1; i >= 0; i--)
                    if (!InTree(m_selectedNodes[i])) m_selectedNodes.RemoveAt(i);
                return m_selectedNodes;
            }
        }

        private bool InTree(TreeNode node)
        {
            while (node.Parent != null) node = node.Parent;
            return base.Nodes.Contains(node);
        }

        public SelectMode SelectMode { get; set; } = SelectMode.Single;
        public Node FocusNode { get; set; }
        public bool AutoEdit { get { return LabelEdit; } set { LabelEdit = value; } }
        /// <summary>
        /// These four colours are only stored here, and nothing in this stub paints with them,
        /// unlike DotNetMagic's own custom-drawn tree, which uses them to draw hot-tracked nodes,
        /// selected nodes without focus and check box borders.
        /// </summary>
        public Color HotBackColor { get; set; }
        public Color HotForeColor { get; set; }
        public Color SelectedNoFocusBackColor { get; set; }
        public Color CheckBorderColor { get; set; }

        public new TreeBorderStyle BorderStyle
        {
            get { return m_borderStyle; }
            set { m_borderStyle = value; base.BorderStyle = value == TreeBorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; }
        }

        public CheckStates CheckStates
        {
            get { return m_checkStates; }
            set { m_checkStates = value; CheckBoxes = value != CheckStates.None; }
        }

        /// <summary>Selected node (the first of the selection); setting it replaces the selection.</summary>
        public new Node SelectedNode
        {
            get { return SelectedNodes.Count > 0 ? SelectedNodes[0] : null; }
            set
            {
                SelectedNodes.Clear();
                if (value != null) SelectedNodes.Add(value);
                SetViewSelection(value);
            }
        }

        private void SetViewSelection(Node node)
        {
            m_setting = true;
            try { base.SelectedNode = node; }
            finally { m_setting = false; }
        }

        internal void SelectNode(Node node, bool additive)
        {
            if (!additive) SelectedNodes.Clear();
            if (!SelectedNodes.Contains(node)) SelectedNodes.Add(node);
            if (SelectedNodes.Count == 1) SetViewSelection(node);
        }

        public Node GetFirstDisplayedNode() => (IsHandleCreated ? TopNode as Node : null) ?? (base.Nodes.Count > 0 ? (Node)base.Nodes[0] : null);

        public void EnsureDisplayed(Node node) { node?.EnsureVisible(); }

        /// <summary>The displayed node whose row contains the client y coordinate.</summary>
        public Node GetNodeAt(int y)
        {
            for (TreeNode n = IsHandleCreated ? TopNode : null; n != null; n = n.NextVisibleNode)
            {
                Rectangle b = n.Bounds;
                if (y >= b.Top && y < b.Bottom) return n as Node;
                if (b.Top > y) break;
            }
            return null;
        }

        public virtual void OnAfterSelect(Node n) { AfterSelect?.Invoke(this, new NodeEventArgs(n)); }

        /// <summary>Returns true when the check change may go ahead.</summary>
        public virtual bool OnBeforeCheck(Node n)
        {
            CancelNodeEventArgs e = new CancelNodeEventArgs(n);
            BeforeCheck?.Invoke(this, e);
            return !e.Cancel;
        }

        public virtual void OnAfterCheck(Node n) { AfterCheck?.Invoke(this, new NodeEventArgs(n)); }

        public virtual void OnNodeDrag(StartDragEventArgs e) { }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (m_setting) return;
            Node node = e.Node as Node;
            if (node == null) return;
            bool toggle = SelectMode == SelectMode.MultiSelect && (ModifierKeys & Keys.Control) != 0;
            if (toggle && SelectedNodes.Contains(node) && SelectedNodes.Count > 1) SelectedNodes.Remove(node);
            else SelectNode(node, toggle);
            FocusNode = node;
            OnAfterSelect(node);
        }

        /// <summary>A press on a node selects it, before the release (whose handlers read the selection).</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            TreeNode node = base.GetNodeAt(e.X, e.Y);
            if (node != null && (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)) base.SelectedNode = node;
            base.OnMouseDown(e);
        }

        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            if (e.Node is Node n && !OnBeforeCheck(n)) e.Cancel = true;
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            if (e.Node is Node n) OnAfterCheck(n);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            OnNodeDrag(new StartDragEventArgs(e.Item as Node));
        }
    }
}
