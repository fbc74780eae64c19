/*
 * Shows a hierarchy of TreeItem values as a flat, vertically stacked list of TreeNode controls in
 * one docked FlowLayoutPanel, where a node's index in the panel's Controls collection is its
 * display position. Assigning Data flattens the hierarchy depth-first and links each node to its
 * parent and children. Later operations read that flat list through Nodes and either change node
 * flags (Selected, Removed, Filtered, Expanded) or reorder the controls. Most bulk changes sit
 * between SuspendLayout and ResumeLayout so the panel lays out once. Node focus and double-clicks
 * are passed out through LastFocused and OnNodeDoubleClick.
 */
using RennoTra.Models;
using RennoTra.SystemEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RennoTra.UI.Controls.Tree
{
    public partial class SelectableTree : UserControl
    {
        /// <summary>
        /// Last value given to Data, stored even when null; nodes are built from it only in the
        /// setter, so changing the collection afterwards does not change the tree.
        /// </summary>
        private IEnumerable<TreeItem> _data;

        public delegate void NodeDoubleClick(TreeNode node);
        /// <summary>
        /// Raised from the DoubleClick handler that CreateTreeNode attaches to every node, with the
        /// clicked node as argument.
        /// </summary>
        public event NodeDoubleClick OnNodeDoubleClick;

        public SelectableTree()
        {
            InitializeComponent(); 
        
            // при ресайзе растягиваем все ноды на всю ширину
            Resize += (s, e) =>
            {
                flowLayoutPanel1.SuspendLayout();
                // Subtracting the scroll bar width keeps nodes from causing a horizontal scroll
                // bar: a 424-pixel panel with a 17-pixel bar gives 407-pixel nodes.
                flowLayoutPanel1.Controls.Cast<Control>().ForEach(v => v.Width = flowLayoutPanel1.Width - SystemInformation.VerticalScrollBarWidth);
                flowLayoutPanel1.ResumeLayout();
            };
        }

        /// <summary> Иерархия элементов для дерева </summary>
        public IEnumerable<TreeItem> Data
        {
            get => _data;
            set
            {
                try
                {
                    flowLayoutPanel1.SuspendLayout();
                    // The old controls are cleared before the null check, so assigning null leaves
                    // an empty tree rather than the previous one.
                    _data = value;
                    flowLayoutPanel1.Controls.Clear();

                    // пустые значения не принимаем
                    if (value == null)
                        return;

                    var nodes = new List<TreeNode>();
                    // SetTree fills the list parent-first, so the order of the list is the
                    // top-to-bottom order of the nodes in the panel.
                    SetTree(value, nodes);

                    flowLayoutPanel1.Controls.AddRange(nodes.ToArray());
                    // RefreshItem runs only after all nodes are in the panel, so every node can
                    // already see its parent and children when it refreshes.
                    nodes.ForEach(v => v.RefreshItem());
                }
                finally
                {
                    flowLayoutPanel1.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Узлы выделенные пользователем (не существующие не попадают в коллекцию)
        /// </summary>
        public IEnumerable<TreeNode> SelectedNodes =>
            Nodes.Where(v => v.Selected&& !v.Filtered && v.Exists);

        /// <summary>
        /// Видимые узлы (находящиеся внутри элемента Except скрытых Filtered и имеющие таргет - существующие в списке элементов)
        /// </summary>
        public IEnumerable<TreeNode> VisibleNodes =>
            Nodes.Where(v => v.Shown && v.Label.ForeColor == System.Drawing.Color.Black);

        /// <summary>
        /// Элементы выделенные пользователем (не существующие не попадают в коллекцию)
        /// </summary>
        public IEnumerable<TreeItem> SelectedItems =>
            SelectedNodes.Select(v => v.Value);

        /// <summary>
        /// Элементы существующие в дереве
        /// </summary>
        public IEnumerable<TreeItem> ExistingItems =>
            Nodes.Where(v => !v.Removed).Select(v => v.Value);

        /// <summary>
        /// Последний элемент получивший фокус
        /// </summary>
        public TreeNode LastFocused { get; private set; }

        /// <summary>
        /// Все узлы в дереве
        /// </summary>
        public List<TreeNode> Nodes =>
            flowLayoutPanel1.Controls.OfType<TreeNode>().ToList();

        /// <summary>
        /// Установить элементы как выделенные
        /// </summary>
        /// <param name="items"></param>
        public void SetSelected(IEnumerable<TreeItem> items)
        {
            flowLayoutPanel1.SuspendLayout();

            Nodes.ForEach(v => v.Selected = false);
            // Nodes are matched to items by Code using EqualsInvariant, not by reference; any node
            // whose Code matches none of the items stays deselected.
            Nodes.Where(n => items.Any(i => i.Code.EqualsInvariant(n.Value.Code))).ForEach(n => n.Selected = true);

            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Удалить элементы из дерева
        /// </summary>
        public void RemoveItems(IEnumerable<TreeItem> items)
        {
            flowLayoutPanel1.SuspendLayout();

            // Called between layout suspension because RemoveItemsPrivate is also reused by
            // RestoreExcept inside its own suspended block.
            RemoveItemsPrivate(items);

            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Снять выделение со всез узлов
        /// </summary>
        public void DeselectItems()
        {
            flowLayoutPanel1.SuspendLayout();
            Nodes.ForEach(v => v.Selected = false);
            flowLayoutPanel1.ResumeLayout();
        }


        /// <summary>
        /// Вставить в дерево элементы
        /// </summary>
        /// <param name="items"></param>
        /// <param name="afterItem"></param>
        public void InsertItems(IEnumerable<TreeItem> items, TreeItem afterItem)
        {
            if (items.HasNothing())
                return;

            flowLayoutPanel1.SuspendLayout();
            // afterItem is matched by reference; if no node holds it, the insertion point falls
            // back to the last visible node.
            var afterNode = Nodes.FirstOrDefault(v => v.Value == afterItem) ?? VisibleNodes.LastOrDefault();
            // The panel only appends, so the nodes after the insertion point are taken out and
            // added back later. For [A,B,C] with afterItem A, till is [B,C] and the panel briefly
            // holds [A].
            var till = Nodes.After(afterNode).ToList();
            till.ForEach(flowLayoutPanel1.Controls.Remove);

            // New nodes are made at level 0 with no parent node, so they are not linked into any
            // existing node's Children.
            flowLayoutPanel1.Controls.AddRange(items.Select(v => {
                var node = CreateTreeNode(v);
                node.RefreshItem();
                return node;
            }).ToArray());
            
            // Re-appending the held nodes completes the example as [A,X,Y,B,C] when X and Y are
            // inserted.
            till.ForEach(flowLayoutPanel1.Controls.Add);
                        
            // Replaces any earlier selection with exactly the inserted items.
            SetSelected(items);
            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Восстановить ранее удаленные элементы
        /// </summary>
        public void RestoreItems(IEnumerable<TreeItem> items)
        {
            flowLayoutPanel1.SuspendLayout();
            // Items are matched by Code as in SetSelected.
            Nodes.Where(n => items.Any(i => i.Code.EqualsInvariant(n.Value.Code))).ForEach(n => n.Removed = false);

            // Any parent with at least one existing child is restored too; the repeated pass lets
            // a parent whose child was only restored in the first pass be caught, reaching one
            // more level up.
            Nodes.Where(n => n.Children.Count > 0 && n.Children.Any(v => v.Exists)).ForEach(n => n.Removed = false);
            Nodes.Where(n => n.Children.Count > 0 && n.Children.Any(v => v.Exists)).ForEach(n => n.Removed = false);

            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Восстановить ранее удаленные элементы кроме указанных
        /// </summary>
        public void RestoreExcept(IEnumerable<TreeItem> items)
        {
            flowLayoutPanel1.SuspendLayout();
            // Restores every node first, so afterwards only the given items and the parents
            // emptied by their removal are marked removed.
            Nodes.ForEach(n => n.Removed = false);
            RemoveItemsPrivate(items);
            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Перенести выделенные узлы выше по списку
        /// </summary>
        public void SelectedUp()
        {
            if (SelectedNodes.HasNothing())
                return;

            var selected = SelectedNodes.ToList();
            // The nearest shown node above the first selected node; if nothing shown is above it,
            // nothing moves.
            var topNextNode = Nodes.Till(selected.First()).Where(v => v.Shown).LastOrDefault();
            if (topNextNode == null)
                return;

            flowLayoutPanel1.SuspendLayout();
            // Nodes after that neighbour other than the selected ones are pulled out, so the
            // selected nodes are left at the end of the panel in their own order. For [A,B,C,D,E]
            // with B and D selected, the neighbour is A, after is [C,E] and the panel holds [B,D].
            var after = Nodes.After(topNextNode).Except(selected).ToList();
            after.ForEach(flowLayoutPanel1.Controls.Remove);
            flowLayoutPanel1.Controls.Remove(topNextNode);
            // Appending selected, then the neighbour, then the rest gives [B,D,A,C,E] in that
            // example.
            selected.ForEach(flowLayoutPanel1.Controls.Add);
            flowLayoutPanel1.Controls.Add(topNextNode);
            after.ForEach(flowLayoutPanel1.Controls.Add);
            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Перенести выделенные узлы ниже по списку
        /// </summary>
        public void SelectedDown()
        {
            if (SelectedNodes.HasNothing())
                return;

            var selected = SelectedNodes.ToList();
            // The nearest shown node below the last selected node; if none exists, nothing moves.
            var firstNext = Nodes.After(selected.Last()).Where(v => v.Shown).FirstOrDefault();
            if (firstNext == null)
                return;
            
            flowLayoutPanel1.SuspendLayout();
            // Takes the first selected node and everything after it, so unselected nodes lying
            // between selected ones move down as well. For [A,B,C,D,E] with B and D selected, this
            // is [B,C,D,E].
            var after = new[] { selected.First() }.Concat(Nodes.After(selected.First())).ToList();
            after.ForEach(flowLayoutPanel1.Controls.Remove);
            // The neighbour goes in first and the rest follow it without it, giving [A,E,B,C,D] in
            // that example.
            flowLayoutPanel1.Controls.Add(firstNext);
            after.Where(v => v != firstNext).ForEach(flowLayoutPanel1.Controls.Add);
            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Раскрывает родителей выделенных узлов
        /// </summary>
        public void ExpandSelected()
        {
            flowLayoutPanel1.SuspendLayout();
            // Each distinct parent of a selected node is expanded along with all its ancestors, so
            // the selected nodes can be shown.
            SelectedNodes.Select(v => v.ParentNode).Distinct().NoNulls().ForEach(Expand);
            void Expand(TreeNode node)
            {
                if (node == null)
                    return;

                node.Expand();
                // Recursion stops at a node with no ParentNode, which is the top level.
                Expand(node.ParentNode);
            }

            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Установить фильтр на дерево
        /// </summary>
        public void SetFilter(string filter)
        {
            flowLayoutPanel1.SuspendLayout();

            // A node is hidden when the text of its Value does not contain the filter, tested with
            // ContainsInvariant.
            Nodes.ForEach(v => v.Filtered = !v.Value.ToString().ContainsInvariant(filter));
            // A hidden parent with any visible child is shown again so that child keeps its
            // context; the repeated pass lifts that one more level up.
            Nodes.Where(v => v.Filtered && v.Children.Any(c => !c.Filtered)).ForEach(v => v.Filtered = false);
            Nodes.Where(v => v.Filtered && v.Children.Any(c => !c.Filtered)).ForEach(v => v.Filtered = false);

            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Убрать фильтр
        /// </summary>
        public void ClearFilter()
        {
            flowLayoutPanel1.SuspendLayout();
            
            var nodes = Nodes.ToList();
            nodes.Reverse(); // по порядку показывает некоторые скрытые ноды
            nodes.ForEach(v => {
                // Walking from the end handles children before their parents, so each parent sees
                // its children already processed; a parent with any existing child is restored.
                if (v.Children.Any(c => c.Exists))
                    v.Removed = false;

                v.Filtered = false;
            });

            flowLayoutPanel1.ResumeLayout();
        }

        /// <summary>
        /// Обновить состояние нод дерева
        /// </summary>
        public void RefreshNodes()
        {
            // Unlike the other public methods, this runs without suspending layout.
            Nodes.ForEach(v => v.RefreshItem());
        }

        /// <summary>
        /// Удалить элементы из дерева
        /// </summary>
        private void RemoveItemsPrivate(IEnumerable<TreeItem> items)
        {
            // Marks nodes whose Code matches any item as removed.
            Nodes.Where(n => items.Any(i => i.Code.EqualsInvariant(n.Value.Code))).ForEach(n => n.Removed = true);
            // A parent with children, all of them removed, is removed too; the repeated pass
            // catches parents whose children were only marked in the first pass.
            Nodes.Where(n => n.Children.Count > 0 && n.Children.All(v => v.Removed)).ForEach(n => n.Removed = true);
            Nodes.Where(n => n.Children.Count > 0 && n.Children.All(v => v.Removed)).ForEach(n => n.Removed = true);
        }

        /// <summary>
        /// Создать Ноды и иерархию
        /// </summary>
        private void SetTree(IEnumerable<TreeItem> items, List<TreeNode> createdNodes, TreeNode parentNode = null, int level = 0)
        {
            foreach (var item in items)
            {
                // Level is the depth: for root R with children X (which has Z) and Y, nodes are
                // made in the order R(0), X(1), Z(2), Y(1).
                var node = CreateTreeNode(item, parentNode, level);

                parentNode?.Children.Add(node);
                createdNodes.Add(node);
                // Recursing right after adding the node puts its whole subtree directly under it
                // in createdNodes.
                SetTree(item.Children, createdNodes, node, level + 1);
            }
        }

        /// <summary> Создать ноду с задачами </summary>
        private TreeNode CreateTreeNode(TreeItem item, TreeNode parentNode = null, int level = 0)
        {
            var node = new TreeNode
            {
                Value = item,
                Width = flowLayoutPanel1.Width - SystemInformation.VerticalScrollBarWidth * 2,
                Level = level,
                ParentNode = parentNode,
                Expanded = item.Children.Count > 0
            };

            // Records the node that most recently got focus for LastFocused.
            node.GotFocus += (s, e) =>
            {
                LastFocused = (TreeNode)s;
            };
            
            node.DoubleClick += (s, e) =>
            {
                // Forwarded only when something has subscribed to OnNodeDoubleClick.
                OnNodeDoubleClick?.Invoke((TreeNode)s);
            };
            
            return node;
        }
    }
}
