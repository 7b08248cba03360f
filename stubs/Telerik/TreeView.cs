// Stands in for Telerik UI for WinForms (commercial, not served): the tree view of the Bridge
// Manager, a TreeView whose nodes are RadTreeNodes and whose selection changes are reported by
// SelectedNodeChanged after the tree has moved to the new node.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadTreeView : TreeView, ISupportInitialize
    {
        public delegate void RadTreeViewEventHandler(object sender, RadTreeViewEventArgs e);

        public RadTreeView()
        {
            Nodes = new RadTreeNodeCollection(base.Nodes);
            // The selected node stays highlighted while another control has the focus.
            HideSelection = false;
        }

        public event RadTreeViewEventHandler SelectedNodeChanged;

        public string ThemeName { get; set; }
        public RootRadElement RootElement { get; } = new RootRadElement();
        public TreeLineStyle LineStyle { get; set; }
        public int SpacingBetweenNodes { get; set; }

        public new RadTreeNodeCollection Nodes { get; }

        public new RadTreeNode SelectedNode
        {
            get => base.SelectedNode as RadTreeNode;
            set => base.SelectedNode = value;
        }

        public void ClearSelection()
        {
            base.SelectedNode = null;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            SelectedNodeChanged?.Invoke(this, new RadTreeViewEventArgs(e.Node as RadTreeNode));
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadTreeNode : TreeNode
    {
        /// <summary>The name starts as the text, so a node built from its text alone has a name.</summary>
        public RadTreeNode(string text) : base(text)
        {
            Name = text;
            Nodes = new RadTreeNodeCollection(base.Nodes);
        }

        public new RadTreeNodeCollection Nodes { get; }

        /// <summary>Selecting a node makes it the tree's selected node (single selection).</summary>
        public bool Selected
        {
            get => TreeView != null && TreeView.SelectedNode == this;
            set
            {
                if (TreeView == null)
                {
                    return;
                }

                if (value)
                {
                    TreeView.SelectedNode = this;
                }
                else if (TreeView.SelectedNode == this)
                {
                    TreeView.SelectedNode = null;
                }
            }
        }
    }

    public class RadTreeViewEventArgs : System.EventArgs
    {
        public RadTreeViewEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; }
    }

    /// <summary>A typed view of a TreeNodeCollection.</summary>
    public class RadTreeNodeCollection : IEnumerable<RadTreeNode>
    {
        private readonly TreeNodeCollection _nodes;
        internal RadTreeNodeCollection(TreeNodeCollection nodes) { _nodes = nodes; }
        public RadTreeNode this[int index] => (RadTreeNode)_nodes[index];
        public void Add(RadTreeNode node) => _nodes.Add(node);
        public void Clear() => _nodes.Clear();
        public IEnumerator<RadTreeNode> GetEnumerator() => _nodes.Cast<RadTreeNode>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
