// Stand-in for Telerik UI for WinForms: RadTreeView on a Windows Forms TreeView. A DataSource is
// bound through ValueMember, DisplayMember, ParentMember and ChildMember into nested nodes, and the
// tree's events are raised with its TreeViewElement as sender.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadTreeViewElement : RadElement
    {
        public RadTreeViewElement(Control ctlOwner) : base(col => ctlOwner.BackColor = col)
        {
        }
    }

    public class RadTreeViewEventArgs : EventArgs
    {
        public RadTreeNode Node { get; }

        public RadTreeViewEventArgs(RadTreeNode objNode)
        {
            Node = objNode;
        }
    }

    public class TreeNodeElement
    {
        public RadElement ContentElement { get; } = new RadElement();
    }

    public class TreeNodeFormattingEventArgs : EventArgs
    {
        public TreeNodeElement NodeElement { get; } = new TreeNodeElement();
    }

    public class RadTreeNodeCollection : IEnumerable<RadTreeNode>
    {
        private readonly TreeNodeCollection m_colNodes;

        public RadTreeNodeCollection(TreeNodeCollection colNodes)
        {
            m_colNodes = colNodes;
        }

        public int Count
        {
            get { return m_colNodes.Count; }
        }

        public void Add(RadTreeNode objNode)
        {
            m_colNodes.Add(objNode);
        }

        public void Clear()
        {
            m_colNodes.Clear();
        }

        public IEnumerator<RadTreeNode> GetEnumerator()
        {
            foreach (TreeNode objNode in m_colNodes)
            {
                yield return (RadTreeNode)objNode;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RadTreeNode : TreeNode
    {
        public object Value { get; set; }

        public RadTreeNode(string strText, object objValue) : base(strText)
        {
            Value = objValue;
        }

        public new RadTreeNodeCollection Nodes
        {
            get { return new RadTreeNodeCollection(base.Nodes); }
        }

        public bool Selected
        {
            get { return TreeView != null && TreeView.SelectedNode == this; }
            set
            {
                if (value && TreeView is RadTreeView objTree)
                {
                    objTree.SelectNode(this);
                }
            }
        }

        public bool Expanded
        {
            get { return IsExpanded; }
            set
            {
                if (value)
                {
                    // Opening a node shows the way down to it.
                    for (TreeNode objNode = this; objNode != null; objNode = objNode.Parent)
                    {
                        objNode.Expand();
                    }
                }
                else
                {
                    Collapse();
                }
            }
        }
    }

    public class RadTreeView : TreeView
    {
        private object m_objDataSource;
        private RadTreeNode m_objLastSelected;

        public string ThemeName { get; set; }
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }
        public string ParentMember { get; set; }
        public string ChildMember { get; set; }
        public bool AllowShowFocusCues { get; set; }
        public bool AutoCheckChildNodes { get; set; }
        public RadTreeViewElement TreeViewElement { get; }

        public event EventHandler<RadTreeViewEventArgs> SelectedNodeChanged;
        public new event EventHandler<RadTreeViewEventArgs> NodeMouseClick;
        public event EventHandler<TreeNodeFormattingEventArgs> NodeFormatting;

        public RadTreeView()
        {
            TreeViewElement = new RadTreeViewElement(this);
            HideSelection = false;
        }

        public new RadTreeNodeCollection Nodes
        {
            get { return new RadTreeNodeCollection(base.Nodes); }
        }

        /// <summary>
        /// An item whose ParentMember value equals another item's ChildMember value becomes that
        /// item's child; all other items are roots. Items keep their list order.
        /// </summary>
        public object DataSource
        {
            get { return m_objDataSource; }
            set
            {
                m_objDataSource = value;
                m_objLastSelected = null;
                base.Nodes.Clear();
                if (!(value is IEnumerable lstItems))
                {
                    return;
                }
                List<KeyValuePair<object, RadTreeNode>> lstParents = new List<KeyValuePair<object, RadTreeNode>>();
                Dictionary<object, RadTreeNode> dictByChildKey = new Dictionary<object, RadTreeNode>();
                foreach (object objItem in lstItems)
                {
                    object objText = getMember(objItem, DisplayMember);
                    RadTreeNode objNode = new RadTreeNode(objText?.ToString() ?? "", getMember(objItem, ValueMember));
                    object objChildKey = getMember(objItem, ChildMember);
                    if (objChildKey != null && !dictByChildKey.ContainsKey(objChildKey))
                    {
                        dictByChildKey.Add(objChildKey, objNode);
                    }
                    lstParents.Add(new KeyValuePair<object, RadTreeNode>(getMember(objItem, ParentMember), objNode));
                }
                foreach (KeyValuePair<object, RadTreeNode> pair in lstParents)
                {
                    if (pair.Key != null && dictByChildKey.TryGetValue(pair.Key, out RadTreeNode objParent) && objParent != pair.Value)
                    {
                        objParent.Nodes.Add(pair.Value);
                    }
                    else
                    {
                        base.Nodes.Add(pair.Value);
                    }
                    formatNode(pair.Value);
                }
            }
        }

        internal void SelectNode(RadTreeNode objNode)
        {
            SelectedNode = objNode;
            raiseSelectedNodeChanged(objNode);
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // A mouse press also selects when it focuses the tree.
            e.Cancel = MouseButtons != MouseButtons.None && isPlusMinus(PointToClient(MousePosition));
            base.OnBeforeSelect(e);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            raiseSelectedNodeChanged(e.Node as RadTreeNode);
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            if (e.Node is RadTreeNode objNode && !isPlusMinus(e.Location))
            {
                // A click selects the node before the click is reported.
                SelectNode(objNode);
                NodeMouseClick?.Invoke(TreeViewElement, new RadTreeViewEventArgs(objNode));
            }
        }

        // A click on a node's +/- box only opens or closes the node.
        private bool isPlusMinus(Point ptClient)
        {
            return HitTest(ptClient).Location == TreeViewHitTestLocations.PlusMinus;
        }

        private void raiseSelectedNodeChanged(RadTreeNode objNode)
        {
            if (objNode != null && objNode != m_objLastSelected)
            {
                m_objLastSelected = objNode;
                SelectedNodeChanged?.Invoke(TreeViewElement, new RadTreeViewEventArgs(objNode));
            }
        }

        /// <summary>
        /// NodeFormatting is raised only while DataSource is bound, once per node, with a fresh
        /// element that is not tied to the node, and only a font set on its ContentElement is kept.
        /// Telerik raises it whenever a node's element is formatted for display, and the handler
        /// can reach the node through that element.
        /// </summary>
        private void formatNode(RadTreeNode objNode)
        {
            TreeNodeFormattingEventArgs args = new TreeNodeFormattingEventArgs();
            NodeFormatting?.Invoke(this, args);
            Font fntNode = args.NodeElement.ContentElement.Font;
            if (fntNode != null)
            {
                objNode.NodeFont = fntNode;
            }
        }

        /// <summary>
        /// Members are read only as public CLR properties, so rows of a DataTable or DataView give
        /// null for every member and become roots with empty text. Telerik reads such rows through
        /// their property descriptors.
        /// </summary>
        private static object getMember(object objItem, string strMember)
        {
            if (objItem == null || string.IsNullOrEmpty(strMember))
            {
                return null;
            }
            return objItem.GetType().GetProperty(strMember)?.GetValue(objItem, null);
        }
    }
}
