/*
 * Shows a checkable tree of columns, built from BaseColumns records, with a text filter above it.
 * SetData builds FullTree keyed by FullCode and links model parents and children in LoadFullTree.
 * BuildTree then puts the nodes whose codes are available into the TriStateTreeView, and SetData
 * records them in AllNodes. Typing in the filter box or changing DisplayMember runs ApplyFilter,
 * which computes FilteredNodes from AllNodes and passes their leaf columns to UpdateTree.
 * UpdateTree adds missing nodes through AddByCode and AddToParent, detaches the rest with Remove,
 * and resorts every level. Filter passes only show and hide view nodes, while other passes also
 * change AllNodes and PersistedChecked, so check state survives filtering.
 */
using RennoTra.Models;
using RennoTra.SystemEx;
using RikTheVeggie;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RennoTra.UI.Controls
{
    [ToolboxItem(true)]
    internal class ColumnsTree : UserControl
    {
        /// <summary>
        /// Header kind used for every node's Text and for the tooltip language; set through
        /// DisplayMember.
        /// </summary>
        private HeaderTypes _displayMember;
        /// <summary>
        /// Snapshot of every node currently attached to the view, keyed by FullCode;
        /// UpdateVisibleNodes rebuilds it, and AddToParent and Remove keep it in step during an
        /// update.
        /// </summary>
        private Dictionary<string, ColumnsTreeNode> _visibleNodes;
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private TimerTextBox ttbFilter;
        private ToolTip toolTipFields;
        private TriStateTreeView treeView1;
        /// <summary>
        /// Calls Sort on the view, then takes each level out, sorts it with the same comparer,
        /// clears it and re-adds it, recursing into a node's children after that node is re-added.
        /// Example: siblings with Order 3, 1, 2 come back as 1, 2, 3 at every depth.
        /// </summary>
        private void SortAllLevelNodes()
        {
            void SortTreeNodes(TreeNodeCollection nodes)
            {
                var nodesList = nodes.Cast<ColumnsTreeNode>().ToList();
                nodesList.Sort((x, y) => treeView1.TreeViewNodeSorter.Compare(x, y));

                nodes.Clear();
                foreach (var node in nodesList)
                {
                    nodes.Add(node);
                    SortTreeNodes(node.Nodes);
                }
            }
            treeView1.Sort();
            SortTreeNodes(treeView1.Nodes);
        }
        /// <summary>
        /// Tells a tree update why it runs: a Filter pass only shows or hides nodes, while any
        /// other value also updates AllNodes and clears PersistedChecked on removal.
        /// </summary>
        internal enum UpdateBy { Load, Manually, Filter, Address, ColSet }

        public event EventHandler<ColumnsTreeNode> OnRightClick;

        /// <summary>
        /// Every node built by the last SetData, keyed by FullCode, whether or not it is shown;
        /// AddByCode takes its nodes from here.
        /// </summary>
        public Dictionary<string, ColumnsTreeNode> FullTree { get; set; } = new();
        /// <summary>
        /// Ordered by the Order path from root to node, then by FullCode, so nodes with the same
        /// path are all kept.
        /// </summary>
        private SortedSet<ColumnsTreeNode> _allNodes = new(new ColumnsTreeNodesComparerGeneric());

        /// <summary>
        /// Replaces the view's sorter with the order-path comparer and wires the view events so
        /// that the node properties Expanded and PersistedChecked follow what the user does.
        /// </summary>
        public ColumnsTree()
        {
            InitializeComponent();

            treeView1.TreeViewNodeSorter = new ColumnsTreeNodesComparer();
            treeView1.ShowNodeToolTips = false;
            treeView1.Nodes.Clear();

            treeView1.MouseClick += (s, e) =>
            {
                // Clicks away from a node, or on a node of another type, are ignored.
                if (treeView1.GetNodeAt(e.X, e.Y) is not ColumnsTreeNode node)
                {
                    return;
                }

                if (e.Button == MouseButtons.Right)
                {
                    OnRightClick(this, node);
                }
            };

            treeView1.AfterExpand += (s, e) =>
            {
                // Expanded records the user's choice so that UpdateTree and AddToParent can
                // restore it after a filter pass rebuilds the branch.
                if (e.Node is ColumnsTreeNode nextNode)
                {
                    nextNode.Expanded = true;
                }
            };

            treeView1.AfterCollapse += (s, e) =>
            {
                if (e.Node is ColumnsTreeNode node)
                {
                    node.Expanded = false;
                }
            };

            treeView1.AfterCheck += (s, e) =>
            {
                if (e.Node is ColumnsTreeNode checkedNode)
                {
                    // A leaf copies its box into PersistedChecked, which filter passes read back
                    // when the leaf is shown again.
                    if (checkedNode.IsLeaf)
                    {
                        checkedNode.PersistedChecked = checkedNode.Checked;
                        return;
                    }
                    // UpdateTree raises IgnoreClickAction by one for its whole run; at 2 or more,
                    // a container's check is not pushed down to its children.
                    if (treeView1.IgnoreClickAction >= 2)
                    {
                        return;
                    }
                    // When the user checks a container, the same state is stored on all of its
                    // descendants, including ones hidden by the filter.
                    checkedNode.GetAllChildren().ForEach(c => c.PersistedChecked = checkedNode.Checked);
                }
            };

            treeView1.MouseMove += (s, a) => SetTooltip(a);
            treeView1.MouseLeave += (s, a) => toolTipFields.Hide(treeView1);

            // ApplyFilter runs when the filter box raises OnTimer; FilterEmptyText is also the
            // text that ClearFilter writes back into the box.
            ttbFilter.OnTimer += ApplyFilter;
            ttbFilter.FilterEmptyText = "Фильтр";
        }

        public HeaderTypes DisplayMember
        {
            get => _displayMember;
            // Relabels every node in FullTree, then filters again, because MatchesFilter tests the
            // label text.
            set
            {
                _displayMember = value;
                FullTree?.Values.ForEach(n => n.Text = n.Content.GetHeader(_displayMember));
                ApplyFilter();
            }
        }

        public SortedSet<ColumnsTreeNode> AllNodes { get => _allNodes; }

        /// <summary>
        /// Each node of AllNodes whose text matches is added, then its parents upward until one is
        /// already in the result, so shared ancestors are added once. Example: with leaves A/B/x
        /// and A/B/y matching, x adds x, B and A, while y adds y and stops at B. With no filter
        /// text, every node matches.
        /// </summary>
        public Dictionary<string, ColumnsTreeNode> FilteredNodes
        {
            get
            {
                var filtered = new Dictionary<string, ColumnsTreeNode>();
                foreach (var node in AllNodes)
                {
                    if (!MatchesFilter(node))
                    {
                        continue;
                    }
                    for (var current = node; current != null; current = current.Parent)
                    {
                        if (!filtered.TryAdd(current.FullCode, current))
                        {
                            break;
                        }
                    }
                }
                return filtered;
            }
        }

        /// <summary>
        /// Leaves are selected by PersistedChecked rather than Checked, so leaves hidden by the
        /// filter still count as selected.
        /// </summary>
        public IEnumerable<ColumnsTreeNode> SelectedColumnsNodes => 
            AllColumnsNodes.Where(n => n.PersistedChecked).ToHashSet();

        public IEnumerable<ColumnsTreeNode> AllColumnsNodes => AllNodes.Where(n => n.IsLeaf);

        /// <summary>
        /// Walks a view branch depth first, yielding each node before its descendants.
        /// </summary>
        private IEnumerable<ColumnsTreeNode> GetAllNodes(ColumnsTreeNode node)
        {
            yield return node;
            foreach (ColumnsTreeNode childNode in node.Nodes)
            {
                foreach (var child in GetAllNodes(childNode))
                {
                    yield return child;
                }
            }
        }
        /// <summary>
        /// Rebuilds the snapshot from the nodes attached to the view at this moment, stores it in
        /// _visibleNodes and returns it; ToDictionary throws if two shown nodes share a FullCode.
        /// </summary>
        private Dictionary<string, ColumnsTreeNode> UpdateVisibleNodes() =>
            _visibleNodes = treeView1.Nodes.ToList().SelectMany(n => GetAllNodes(n)).ToDictionary(key => key.FullCode, value => value);

        /// <summary>
        /// Replaces the content of the control; an empty input returns early and keeps the previous
        /// tree. Only codes in availiableFields are shown, yet FullTree holds all of them so that
        /// AddByCode can add the rest later. AllNodes is reset to exactly the nodes shown after
        /// BuildTree.
        /// </summary>
        public void SetData(IEnumerable<BaseColumns> allFields, HashSet<string> availiableFields)
        {
            if (allFields.HasNothing()) return;
            // ToDictionary throws if two columns give the same full code.
            FullTree = GetTree(allFields).ToDictionary(key => key.FullCode, value => value);
            LoadFullTree(FullTree.Values);
            BuildTree(FullTree.Values.Where(n => availiableFields.Contains(n.FullCode)));
            _allNodes.Clear();
            foreach (var value in UpdateVisibleNodes().Values)
            {
                _allNodes.Add(value);
            }
        }

        private void ApplyFilter()
        {
            // Only leaves are passed on; AddByCode inside UpdateTree restores the containers above
            // them.
            UpdateTree(FilteredNodes.Values.Where(n => n.IsLeaf).Select(n => n.Content),
                UpdateBy.Filter);
        }

        /// <summary>
        /// Clears Children, then from each root (a node with no parent id) attaches the nodes whose
        /// parent id equals the current FullCode, setting Children and the hiding Parent property.
        /// A node whose parent id names no node in the set is never reached and keeps no Parent.
        /// Every visited node scans the whole set for its children.
        /// </summary>
        private void LoadFullTree(IEnumerable<ColumnsTreeNode> tree)
        {
            void UpdateParentItem(ColumnsTreeNode parent, ColumnsTreeNode newNode)
            {
                if (parent != null)
                {
                    parent.Children.Add(newNode);
                    newNode.Parent = parent;
                }
            }

            void FillChildren(ColumnsTreeNode parent, ColumnsTreeNode currentNode)
            {
                UpdateParentItem(parent, currentNode);
                tree.Where(n => n.GetParentId() == currentNode.FullCode)
                    .ForEach(childNode => FillChildren(currentNode, childNode));
            }

            tree.ForEach(n => n.Children.Clear());
            foreach (var node in tree.Where(v => v.GetParentId().IsNone()))
            {
                FillChildren(null, node);
            }
        }

        /// <summary>
        /// Puts the given nodes into the view with the same root-first walk. After a node's
        /// children are handled, a container left without leaves is removed, so empty chains drop
        /// out from the bottom up.
        /// </summary>
        private void BuildTree(IEnumerable<ColumnsTreeNode> tree)
        {
            void UpdateParentItem(ColumnsTreeNode parent, ColumnsTreeNode newNode)
            {
                if (parent == null)
                {
                    treeView1.Nodes.Add(newNode);
                    return;
                }
                parent.Nodes.Add(newNode);                
            }

            void FillChildren(ColumnsTreeNode parent, ColumnsTreeNode currentNode)
            {
                UpdateParentItem(parent, currentNode);
                tree.Where(n => n.GetParentId() == currentNode.FullCode)
                    .ForEach(childNode => FillChildren(currentNode, childNode));
                if (!currentNode.IsLeaf && currentNode.GetLeafNodes().Count == 0)
                {
                    currentNode.Remove();
                }
            }

            // Clearing every node's view children first keeps nodes from an earlier build from
            // staying under their old parents.
            tree.ForEach(n => n.Nodes.Clear());
            treeView1.BeginUpdate();
            treeView1.Nodes.Clear();
            foreach (var node in tree.Where(v => v.GetParentId().IsNone()))
            {
                FillChildren(null, node);
            }
            // The tree starts fully expanded and scrolled to the first root.
            treeView1.ExpandAll();
            treeView1.Nodes.ToList().FirstOrDefault()?.EnsureVisible();
            treeView1.EndUpdate();
        }

        /// <summary>
        /// Makes the view show exactly the given columns. Each column gets a visible node, reused
        /// or added through AddByCode, and its label is refreshed. Leaves not in the list are then
        /// removed, followed by containers that have no leaves left. The counter and
        /// BeginUpdate/EndUpdate bracket all changes, and every level is sorted at the end.
        /// </summary>
        public void UpdateTree(IEnumerable<BaseColumns> columns, UpdateBy updateBy)
        {            
            treeView1.BeginUpdate();
            treeView1.IgnoreClickAction++;
            // Refreshing here lets the lookups and removals below see nodes added or removed since
            // the last pass.
            UpdateVisibleNodes();
            foreach (var column in columns)
            {
                var node = _visibleNodes.GetValueOrDefault(column.GetFullCode());
                node ??= AddByCode(column.GetFullCode(), updateBy);
                node.Text = node.Content.GetHeader(_displayMember);
            }
            var columnsIds = columns.Select(c => c.GetFullCode()).ToHashSet();

            // The key list is copied because Remove changes _visibleNodes; the ContainsKey check
            // skips entries already dropped by an earlier removal.
            foreach (var removingId in _visibleNodes.Where(n => n.Value.IsLeaf).Select(n => n.Key).ToList())
            {
                if (!columnsIds.Contains(removingId) && _visibleNodes.ContainsKey(removingId))
                {
                    Remove(_visibleNodes[removingId], updateBy);
                }
            }

            foreach (var removingId in _visibleNodes.Values.ToList())
            {
                if (!removingId.IsLeaf && removingId.GetLeafNodes().Count == 0 
                    && _visibleNodes.ContainsKey(removingId.FullCode))
                {
                    // In a filter pass, a container that matches, or that has a child that
                    // matches, stays even without leaves; its stored expand state is reapplied,
                    // and it is checked again if PersistedChecked is set.
                    if (updateBy == UpdateBy.Filter && AnyChildMatchesFilter(removingId))
                    {
                        if (removingId.Expanded)
                        {
                            removingId.Expand();
                        }
                        else
                        {
                            removingId.Collapse();
                        }
                        if (removingId.PersistedChecked)
                        {
                            removingId.Checked = true;
                        }
                        continue;
                    }
                    Remove(_visibleNodes[removingId.FullCode], updateBy);
                }
            }
            _visibleNodes.Values.FirstOrDefault()?.EnsureVisible();
            SortAllLevelNodes();
            treeView1.IgnoreClickAction--;
            treeView1.EndUpdate();
        }

        /// <summary>
        /// Creates one tree node per column, labelled for the current DisplayMember and keyed by
        /// its full code.
        /// </summary>
        private IEnumerable<ColumnsTreeNode> GetTree(IEnumerable<BaseColumns> columns)
        {
            return columns.Select(c => CommonFunc.GetColumnsTreeNode(c, DisplayMember, c.GetFullCode()));
        }

        /// <summary>
        /// Shows the FullTree node for nodeCode together with any hidden ancestors and returns it;
        /// an unknown code gives null. The climb stops at the first ancestor already shown as a
        /// container, or at the root. Example: for leaf c under b under a, with only a shown, the
        /// list is [b]; b is attached under a, then c under b.
        /// </summary>
        public ColumnsTreeNode AddByCode(string nodeCode, UpdateBy updateBy)
        {
            var newNode = FullTree.GetValueOrDefault(nodeCode);
            ColumnsTreeNode parentNode = null;

            if (newNode?.Content is BaseTreeColumns baseTreeColumns)
            {
                if (baseTreeColumns?.Parent != null)
                {
                    var parentsList = new List<ColumnsTreeNode>();
                    var currentColumns = baseTreeColumns;
                    ColumnsTreeNode parentNew = null;
                    do
                    {
                        currentColumns = currentColumns.Parent;
                        if (currentColumns == null) break;
                        parentNew = _visibleNodes.Values.FirstOrDefault(n => !n.IsLeaf && (n.FullCode == currentColumns.GetFullCode()));
                        if (parentNew != null) continue;
                        parentsList.Add(FullTree.GetValueOrDefault(currentColumns.GetFullCode()));
                    } while (currentColumns != null && parentNew == null);

                    // Reversing puts the topmost missing ancestor first, so each one is attached
                    // under the one attached before it.
                    parentsList.Reverse();
                    foreach (var parentNode2 in parentsList)
                    {
                        var parentNode2Content = parentNode2.Content as BaseTreeColumns;
                        currentColumns = parentNew?.Content as BaseTreeColumns;
                        // Points the ancestor's content at the shown parent's content, or null
                        // when none was found, and empties its view children so only the nodes
                        // added now appear under it.
                        parentNode2Content.Parent = currentColumns;
                        parentNode2.Nodes.Clear();
                        if (updateBy != UpdateBy.Filter)
                        {
                            _allNodes.Add(parentNode2);
                        }
                        AddToParent(parentNew, parentNode2, updateBy);
                        parentNew = parentNode2;
                    }
                    parentNode = parentNew;
                }
            }
            
            // With no tree content, or no parent column, parentNode stays null and the node goes
            // to the view root.
            AddToParent(parentNode, newNode, updateBy);
            if (updateBy != UpdateBy.Filter)
            {
                _allNodes.Add(newNode);
            }
            return newNode;
        }

        /// <summary>
        /// Inserts the node among its siblings before the first one with a higher Order, or at the
        /// end; a node already in that collection stays where it is. Example: with siblings of
        /// Order 1, 4, 7, a node with Order 5 goes in at index 2.
        /// </summary>
        private void AddToParent(ColumnsTreeNode toNode, ColumnsTreeNode node, UpdateBy updateBy)
        {
            if (node == null) return;
            var nodes = treeView1?.Nodes;
            if (toNode != null)
            {
                nodes = toNode.Nodes;
            }
            var insertIndex = nodes.ToList().IndexOf(item => item.Content.Order > node.Content.Order);
            if (!nodes.Contains(node))
            {
                if (insertIndex == -1)
                {
                    nodes.Add(node);
                }
                else
                {
                    nodes.Insert(insertIndex, node);
                }
            }
            // A filter pass restores the stored check; other passes leave the node and its parent
            // unchecked.
            if (updateBy != UpdateBy.Filter)
            {
                node.Checked = false;
            }
            else
            {
                node.Checked = node.PersistedChecked;
            }
            _visibleNodes.TryAdd(node.FullCode, node);
            
            if (toNode != null)
            {
                if (updateBy != UpdateBy.Filter)
                {
                    toNode.Checked = false;
                }
                // The parent is expanded when the user added the node, or when it was expanded
                // before, so collapsed branches stay collapsed after filtering.
                if (updateBy == UpdateBy.Manually || toNode.Expanded)
                {
                    toNode.Expand();
                    toNode.EnsureVisible();
                }
                treeView1.UpdateParentState(toNode);                
            }
            treeView1.OnAfterCheckCustom(node);
        }

        /// <summary>
        /// Detaches the node from the view and drops it and all its descendants from _visibleNodes.
        /// A filter pass stops there. Otherwise the node loses PersistedChecked and its place in
        /// AllNodes, and a parent with no view children left is removed the same way, upward.
        /// Returns true on both paths.
        /// </summary>
        public bool Remove(ColumnsTreeNode node, UpdateBy updateBy)
        {
            // Parent here is the hiding property set by LoadFullTree, not the view's own parent.
            var parentNode = node.Parent;
            treeView1.Nodes.Remove(node);
            _visibleNodes.Remove(node.FullCode);
            foreach (var child in node.GetAllChildren())
            {
                _visibleNodes.Remove(child.FullCode);
            }
            if (updateBy == UpdateBy.Filter)
            {
                return true;
            }
            node.PersistedChecked = false;
            _allNodes.Remove(node);
            if (parentNode?.Nodes.Count == 0)
            {
                Remove(parentNode, updateBy);
            }
            treeView1.UpdateParentState(parentNode);
            return true;
        }

        /// <summary>
        /// With no filter text set, every node matches; otherwise the node's label must contain the
        /// text.
        /// </summary>
        private bool MatchesFilter(ColumnsTreeNode node)
        {
            if (ttbFilter.IsValueSet)
            {
                return node.Text?.ContainsInvariant(ttbFilter.Text) == true;
            }

            return true;
        }
        /// <summary>
        /// True when the node itself, or one of the nodes returned by GetChilden, matches.
        /// </summary>
        private bool AnyChildMatchesFilter(ColumnsTreeNode node) => node.GetChilden().Any(MatchesFilter) || MatchesFilter(node);

        public void ClearFilter()
        {
            ttbFilter.Text = ttbFilter.FilterEmptyText;
        }

        /// <summary>
        /// Shows the description of the node under the cursor in the language of DisplayMember, 20
        /// pixels right of and 10 below the cursor. Show is called only when the text differs from
        /// what GetToolTip returns for the view.
        /// </summary>
        private void SetTooltip(MouseEventArgs a)
        {
            if (treeView1.GetNodeAt(a.X, a.Y) is not ColumnsTreeNode treeNode)
            {
                toolTipFields.Hide(treeView1);//отображается подсказка без условии
                return;
            }
            var tooltiptext = treeNode.Content.GetDescription(CommonFunc.HeaderTypeToLanguage(DisplayMember));
            if (toolTipFields.GetToolTip(treeView1) != tooltiptext)
            {
                var pos = treeView1.PointToClient(Cursor.Position);
                toolTipFields.Show(tooltiptext, treeView1, pos.X + 20, pos.Y + 10);
            }
        }

        /// <summary>
        /// The components container owns the tooltip, so disposing the container releases the
        /// tooltip too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a one-column table with the filter box in an auto-sized first row and the tree
        /// view filling the rest, using tri-state boxes in the Installer style.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            tableLayoutPanel1 = new TableLayoutPanel();
            ttbFilter = new TimerTextBox();
            toolTipFields = new ToolTip(components);
            treeView1 = new TriStateTreeView();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(ttbFilter, 0, 0);
            tableLayoutPanel1.Controls.Add(treeView1, 0, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.Size = new Size(609, 390);
            tableLayoutPanel1.TabIndex = 1;
            // 
            // ttbFilter
            // 
            ttbFilter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ttbFilter.BackColor = SystemColors.ControlLightLight;
            ttbFilter.Dock = DockStyle.Fill;
            ttbFilter.FilterEmptyText = null;
            ttbFilter.Location = new Point(3, 2);
            ttbFilter.Margin = new Padding(3, 2, 3, 2);
            ttbFilter.Name = "ttbFilter";
            ttbFilter.Size = new Size(603, 23);
            ttbFilter.TabIndex = 1;
            // 
            // treeView1
            // 
            treeView1.Dock = DockStyle.Fill;
            treeView1.Location = new Point(3, 30);
            treeView1.Name = "treeView1";
            treeView1.Size = new Size(603, 357);
            treeView1.TabIndex = 2;
            treeView1.TriStateStyleProperty = TriStateTreeView.TriStateStyles.Installer;
            // 
            // ColumnsTree
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "ColumnsTree";
            Size = new Size(609, 390);
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Tree node that carries a column record and the model links built by LoadFullTree.
        /// </summary>
        internal class ColumnsTreeNode : TreeNode
        {
            /// <summary>
            /// Key used in FullTree and _visibleNodes, and as the tiebreak in the generic comparer.
            /// </summary>
            public string FullCode { get; set; }

            /// <summary>
            /// Check state that outlives filter passes, during which nodes leave and rejoin the
            /// view.
            /// </summary>
            public bool PersistedChecked { get; set; }

            public BaseColumns Content { get; set; }

            /// <summary>
            /// Content that is not a tree column counts as a leaf.
            /// </summary>
            public bool IsLeaf => Content is BaseTreeColumns treeColumns ? treeColumns.IsLeaf : true;

            public string GetParentId() => Content is BaseTreeColumns treeColumns ? treeColumns.GetParentId() : null;

            /// <summary>
            /// Hides TreeNode.Parent: this is the parent in the full model, set by LoadFullTree,
            /// and it stays set while either node is out of the view. The comparers walk it.
            /// </summary>
            public new ColumnsTreeNode Parent { get; set; }

            /// <summary>
            /// Starts as true, matching ExpandAll in BuildTree.
            /// </summary>
            public bool Expanded { get; set; } = true;

            public List<ColumnsTreeNode> Children { get; set; } = new();
        }

        /// <summary>
        /// Orders view nodes by their Order path from the root: the first differing Order decides,
        /// and on a shared prefix the shorter path, the ancestor, comes first. Example: paths [1,3]
        /// and [1,2,5] differ at index 1, so the second sorts first; [1] comes before [1,4].
        /// Objects that are not ColumnsTreeNode compare equal.
        /// </summary>
        private class ColumnsTreeNodesComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                if (x is not ColumnsTreeNode node1 || y is not ColumnsTreeNode node2)
                {
                    return 0;
                }
                var path1 = GetOrderPath(node1);
                var path2 = GetOrderPath(node2);
                var minCount = Math.Min(path1.Count, path2.Count);
                for (var i = 0; i < minCount; i++)
                {
                    var result = path1[i].CompareTo(path2[i]);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                return path1.Count.CompareTo(path2.Count);
            }

            private List<int> GetOrderPath(ColumnsTreeNode node)
            {
                var path = new List<int>();
                for (var current = node; current != null; current = current.Parent)
                {
                    // A missing Content counts as Order 0.
                    path.Insert(0, current.Content?.Order ?? 0);
                }
                return path;
            }
        }

        /// <summary>
        /// Uses the same path order for AllNodes, with an ordinal FullCode tiebreak, because a
        /// SortedSet treats a 0 result as a duplicate and drops the second node. The Order values,
        /// parents and FullCode of nodes in the set must not change while they are in it, or Remove
        /// may not find them.
        /// </summary>
        private class ColumnsTreeNodesComparerGeneric : IComparer<ColumnsTreeNode>
        {
            public int Compare(ColumnsTreeNode node1, ColumnsTreeNode node2)
            {
                var path1 = GetOrderPath(node1);
                var path2 = GetOrderPath(node2);
                var minCount = Math.Min(path1.Count, path2.Count);
                for (var i = 0; i < minCount; i++)
                {
                    var result = path1[i].CompareTo(path2[i]);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                var countResult = path1.Count.CompareTo(path2.Count);
                if (countResult != 0)
                {
                    return countResult;
                }
                return string.CompareOrdinal(node1?.FullCode, node2?.FullCode);
            }

            private List<int> GetOrderPath(ColumnsTreeNode node)
            {
                var path = new List<int>();
                for (var current = node; current != null; current = current.Parent)
                {
                    path.Insert(0, current.Content?.Order ?? 0);
                }
                return path;
            }
        }
    }
}
