// Stand-in for RikTheVeggie.TriStateTreeView: a tree view whose nodes show a check box that is
// unchecked, checked or mixed. In the Installer style checking a node checks all below it, and a
// parent shows checked, unchecked or mixed after its children; the node's StateImageIndex holds
// its CheckedState.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace RikTheVeggie
{
    public class TriStateTreeView : TreeView
    {
        public enum CheckedState { UnInitialised = -1, UnChecked = 0, Checked = 1, Mixed = 2 }

        public enum TriStateStyles { Standard = 0, Installer = 1 }

        /// <summary>While above zero, check changes are not carried to other nodes.</summary>
        public int IgnoreClickAction;

        public TriStateTreeView()
        {
            StateImageList = new ImageList { ImageSize = new Size(16, 16) };
            foreach (var state in new[] { CheckBoxState.UncheckedNormal, CheckBoxState.CheckedNormal, CheckBoxState.MixedNormal })
            {
                var bmp = new Bitmap(16, 16);
                using (var g = Graphics.FromImage(bmp)) CheckBoxRenderer.DrawCheckBox(g, new Point(1, 1), state);
                StateImageList.Images.Add(bmp);
            }
        }

        public TriStateStyles TriStateStyleProperty { get; set; } = TriStateStyles.Standard;

        /// <summary>Raised after a node's check changed and has been carried to the other nodes.</summary>
        public event Action<TreeNode> CheckChanged;

        /// <summary>Sets the parent's state (and its parents') from its children.</summary>
        public void UpdateParentState(TreeNode node)
        {
            for (; node != null; node = node.Parent)
            {
                var children = node.Nodes.Cast<TreeNode>().ToList();
                if (children.Count == 0 || TriStateStyleProperty != TriStateStyles.Installer)
                {
                    node.StateImageIndex = (int)(node.Checked ? CheckedState.Checked : CheckedState.UnChecked);
                    continue;
                }
                var states = children.Select(State).Distinct().ToList();
                var state = states.Count == 1 && states[0] != CheckedState.Mixed ? states[0] : CheckedState.Mixed;
                IgnoreClickAction++;
                if (node.Checked != (state == CheckedState.Checked)) node.Checked = state == CheckedState.Checked;
                IgnoreClickAction--;
                node.StateImageIndex = (int)state;
            }
        }

        /// <summary>Carries the node's check to its children and parents, as a click does, and raises CheckChanged.</summary>
        public void OnAfterCheckCustom(TreeNode node)
        {
            IgnoreClickAction++;
            node.StateImageIndex = (int)(node.Checked ? CheckedState.Checked : CheckedState.UnChecked);
            if (TriStateStyleProperty == TriStateStyles.Installer)
            {
                SetChildren(node, node.Checked);
                UpdateParentState(node.Parent);
            }
            IgnoreClickAction--;
            CheckChanged?.Invoke(node);
        }

        private static CheckedState State(TreeNode n) => n.StateImageIndex < 0 ? (n.Checked ? CheckedState.Checked : CheckedState.UnChecked) : (CheckedState)n.StateImageIndex;

        private void SetChildren(TreeNode node, bool check)
        {
            foreach (TreeNode child in node.Nodes)
            {
                if (child.Checked != check) child.Checked = check;
                child.StateImageIndex = (int)(check ? CheckedState.Checked : CheckedState.UnChecked);
                SetChildren(child, check);
            }
        }

        /// <summary>Gives the nodes that have none the state of their check.</summary>
        private void InitStates(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.StateImageIndex < 0) n.StateImageIndex = (int)(n.Checked ? CheckedState.Checked : CheckedState.UnChecked);
                InitStates(n.Nodes);
            }
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (IgnoreClickAction > 0) return;
            OnAfterCheckCustom(e.Node);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            InitStates(Nodes);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            InitStates(e.Node.Nodes);
            base.OnBeforeExpand(e);
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            if (HitTest(e.Location).Location == TreeViewHitTestLocations.StateImage) e.Node.Checked = !e.Node.Checked;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space && SelectedNode != null) SelectedNode.Checked = !SelectedNode.Checked;
        }
    }
}
