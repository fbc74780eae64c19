/*
 * Provides shared helpers for the WinForms dialogs of an Excel add-in: checking and comparing cell
 * addresses, reading and writing picker and list controls, walking node trees, and marshalling
 * calls onto the UI thread. The address helpers build on each other: Intersects uses
 * IsValidA1Address to decide whether to resolve a workbook name first, then parses the address and
 * compares row and column bounds taken from AsRect. The tree helpers share one pattern of an
 * explicit stack or recursion over node collections, but they differ in which child collection
 * they read and whether the root is included.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Common;

using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.SystemEx;
using static RennoTra.UI.Controls.ColumnsTree;

using ExcelDna.Integration;

using NetOffice.ExcelApi;

using static Common.RangeExtensions;

namespace RennoTra.UI
{
    internal static class CommonFunc
    {
        /// <summary>
        /// For expamle, 'Sheet1!$A$1'
        /// </summary>
        public static bool IsValidCellAddress(string address)
        {
            // The parsing is done by Address.FromString; this method only requires that both its
            // worksheet part and its range part are present.
            var addr = Address.FromString(address);

            return !addr.Worksheet.IsNone() && !addr.Range.IsNone();
        }

        /// <summary>
        /// The pattern has no IgnoreCase option, so lower-case text such as "a1" fails, and a plain
        /// workbook name fails too, which is what sends Intersects to its name lookup.
        /// </summary>
        public static bool IsValidA1Address(string address) => A1Validator.IsMatch(address);

        public static void SetDate(this DateTimePicker dtp, DateTime? date)
        {
            // A null date leaves the picker as it is, including its checked state, rather than
            // clearing it.
            if (!date.HasValue)
            {
                return;
            }

            // The picker is marked checked before the value is set, so the date shows as active
            // even when a checkbox is displayed.
            dtp.Checked = true;
            dtp.Value = date.Value;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the object passed is not a NetOffice
        /// Worksheet.
        /// </summary>
        public static void SetWorksheet(this IEnumerable<IWorksheet> refEdits, object worksheet)
            => refEdits.ForEach(refEdit => refEdit.Worksheet = (Worksheet)worksheet);

        public static void SetWorksheet(this IWorksheet refEdit, object worksheet) => refEdit.Worksheet = (Worksheet)worksheet;

        public static bool Intersects(this Range range, string address)
        {
            if (address.IsNone())
            {
                return false;
            }

            // Text that does not end in A1 form is treated as a workbook name, looked up by exact,
            // case-sensitive match, and replaced by the address of the range it refers to.
            if (!IsValidA1Address(address))
            {
                var maybeName = ((_Workbook)range.Worksheet.Parent).Names.FirstOrDefault(n => n.Name == address);

                if (maybeName?.RefersToRange == null)
                {
                    return false;
                }

                address = maybeName.RefersToRange.Address;
            }
            

            var addr = Address.FromString(address);

            // An address on another sheet, or one with no range part, cannot overlap and gives
            // false.
            if ((!addr.Worksheet.IsNone() && addr.Worksheet != range.Worksheet.Name) || addr.Range.IsNone())
            {
                return false;
            }

            var refered = addr.Worksheet.IsNone()
                ? range.Worksheet.Range(addr.Range)
                : range.Application.Range(addr.Range);

            var rangeAsRect = range.AsRect();
            var referedAsRect = refered.AsRect();

            // Both boxes are closed intervals, so touching edges count as overlap. For example,
            // with a range of A1:B2 (rows 1 to 2, columns 1 to 2), "B2" gives true, while "C2"
            // starts at column 3, past the last column 2, and gives false.
            return referedAsRect.RowLast >= rangeAsRect.RowFirst
                && referedAsRect.RowFirst <= rangeAsRect.RowLast
                && (referedAsRect.ColumnLast >= rangeAsRect.ColumnFirst
                && referedAsRect.ColumnFirst <= rangeAsRect.ColumnLast);
        }

        public static string GetItemsText(this IEnumerable<ListViewItem> items)
        {
            // SubItems includes the item's own text at index 0, so each row holds every column
            // joined by tabs, and rows are joined by CRLF; items {"a","b"} and {"c","d"} give
            // "a\tb\r\nc\td".
            return string.Join("\r\n", items.Select(item => string.Join("\t", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(subItem => subItem.Text))));
        }

        /// <summary>
        /// The ExcelReference is used only as a box of first and last row and column for the
        /// comparison in Intersects.
        /// </summary>
        private static ExcelReference AsRect(this Range range) => new(range.Row, range.LastRow(), range.Column, range.LastColumn());

        /// <summary>
        /// Кажется, самый верхний <see cref="TreeNode"/>, в котором отмечены ВСЕ невидимые для пользователя <see cref="TreeNode"/> (и его родительские)
        /// </summary>
        public static TreeNode GetSelfOrParentCheckedNode(this TreeNode item)
        {
            var aggregatedItem = item;

            // The climb stops at the first parent that is unchecked or has any unchecked child.
            // With parent A checked and its children B and C checked, starting from B returns A;
            // if C is unchecked, B itself is returned.
            while (aggregatedItem.Parent != null && aggregatedItem.Parent.Checked && aggregatedItem.Parent.Nodes.Cast<TreeNode>().All(childNode => childNode.Checked))
            {
                aggregatedItem = aggregatedItem.Parent;
            }

            return aggregatedItem;
        }

        public static List<ColumnsTreeNode> ToList(this TreeNodeCollection nodes) => nodes.Cast<ColumnsTreeNode>().ToList();

        /// <summary>
        /// Collects every descendant through the Children property, depth first, with the root left
        /// out; the last child pushed is expanded first.
        /// </summary>
        public static List<ColumnsTreeNode> GetAllChildren(this ColumnsTreeNode root)
        {
            var result = new List<ColumnsTreeNode>();
            var stack = new Stack<ColumnsTreeNode>();

            stack.Push(root);

            while (stack.Count > 0)
            {
                foreach (var child in stack.Pop().Children)
                {
                    result.Add(child);
                    stack.Push(child);
                }
            }

            return result;
        }

        /// <summary>
        /// Same walk as GetAllChildren, but it reads the WinForms Nodes collection instead of
        /// Children.
        /// </summary>
        public static List<ColumnsTreeNode> GetChilden(this ColumnsTreeNode root)
        {
            var result = new List<ColumnsTreeNode>();
            var stack = new Stack<ColumnsTreeNode>();

            stack.Push(root);

            while (stack.Count > 0)
            {
                foreach (object child in stack.Pop().Nodes)
                {
                    result.Add(child as ColumnsTreeNode);
                    stack.Push(child as ColumnsTreeNode);
                }
            }

            return result;
        }

        public static List<ColumnsTreeNode> GetLeafNodes(this ColumnsTreeNode root)
        {
            var result = new List<ColumnsTreeNode>();
            var stack = new Stack<ColumnsTreeNode>();

            stack.Push(root);

            while (stack.Count > 0)
            {
                // A root that is itself a leaf is returned as the only result.
                var node = stack.Pop();

                if (node.IsLeaf)
                {
                    result.Add(node);
                    continue;
                }

                // Children are pushed in reverse, so they are popped left to right and leaves come
                // out in on-screen order.
                for (int i = node.Nodes.Count - 1; i >= 0; i--)
                {
                    stack.Push(node.Nodes[i] as ColumnsTreeNode);
                }
            }

            return result;
        }

        /// <summary>
        /// Same as GetLeafNodes, but it descends through Children instead of Nodes.
        /// </summary>
        public static List<ColumnsTreeNode> GetAllLeafNodes(this ColumnsTreeNode root)
        {
            var result = new List<ColumnsTreeNode>();
            var stack = new Stack<ColumnsTreeNode>();

            stack.Push(root);

            while (stack.Count > 0)
            {
                var node = stack.Pop();

                if (node.IsLeaf)
                {
                    result.Add(node);
                    continue;
                }

                for (int i = node.Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(node.Children[i]);
                }
            }

            return result;
        }

        public static List<TreeNode> SearchSelfAndAllChildNodes(this List<TreeNode> theNodes, Func<TreeNode, bool> IsSearchedNode, Func<TreeNode, bool> goDeepFromIteratedNode = null)
        {
            var resultNodes = new List<TreeNode>();

            // идёт проверка входящиго значения
            if (theNodes == null)
            {
                return resultNodes; // IF WE DIDNT PASS ANY NODE - RETURN EMPTY LIST
            }

            // By default every node is descended into; a node for which goDeepFromIteratedNode
            // returns false can still match, but its subtree is skipped.
            goDeepFromIteratedNode = goDeepFromIteratedNode ?? new Func<TreeNode, bool>(aNode => true);

            foreach (var aNode in theNodes)
            {
                if (IsSearchedNode(aNode))
                {
                    resultNodes.Add(aNode);
                }

                if (goDeepFromIteratedNode(aNode))
                {
                    // Results come in pre-order: a matching node is added before any matches below
                    // it.
                    resultNodes.AddRange(SearchSelfAndAllChildNodes(aNode.Nodes.Cast<TreeNode>().ToList(), IsSearchedNode, goDeepFromIteratedNode));
                }
            }

            return resultNodes;
        }

        public static void ExpandParentNodesOfCheckedNodes(this List<TreeNode> nodesToCheck)
        {
            HashSet<TreeNode> alreadyExpanded = new HashSet<TreeNode>();

            // Expanding any collapsed parents of the node we are about to check
            foreach (var nodeToCheck in nodesToCheck)
            {
                TreeNode parent = nodeToCheck.Parent;

                if (parent == null)
                {
                    continue;
                }

                do
                {
                    // Reaching a parent that was already expanded in this call means all of its
                    // ancestors were expanded then too, so the climb stops. Siblings under one
                    // collapsed chain therefore expand that chain only once.
                    if (alreadyExpanded.Contains(parent))
                    {
                        break;
                    }

                    parent.Expand();
                    alreadyExpanded.Add(parent);
                    parent = parent.Parent;
                } while (parent != null);
            }
        }

        public static DateTime? GetDate(this DateTimePicker dtp)
        {
            // Null is returned only when the checkbox is shown and unchecked; a picker without a
            // checkbox always gives a date, with the time part dropped.
            if (dtp.ShowCheckBox && !dtp.Checked)
            {
                return null;
            }

            return dtp.Value.Date;
        }

        public static T CombineSettings<T>(this T setting, params ICommandSettings[] settings) where T : ICommandSettings
        {
            return setting;
        }

        public static IEnumerable<TreeNode> SelectAllNodes(this TreeNodeCollection nodes)
        {
            List<TreeNode> resultNodes = new List<TreeNode>();

            if (nodes == null)
            {
                return resultNodes;
            }

            // All nodes of this level are added before any of their descendants. For top nodes
            // A(A1) and B(B1), the order is A, B, A1, B1.
            resultNodes.AddRange(nodes.Cast<TreeNode>());

            foreach (TreeNode node in nodes)
            {
                resultNodes.AddRange(SelectAllNodes(node.Nodes));
            }

            return resultNodes;
        }

        public static ColumnsTreeNode GetColumnsTreeNode(this BaseColumns item, HeaderTypes displayMember, string fullCode)
        {
            return new ColumnsTreeNode()
            {
                Content = item,
                Text = item.GetHeader(displayMember),
                FullCode = fullCode,
                Expanded = true,
                StateImageIndex = 0
            };
        }

        public static void StopStart(this Timer timer)
        {
            // Stopping before starting resets the countdown, so Tick fires only after a full
            // interval passes with no further calls.
            timer.Stop();
            timer.Start();
        }

        public static Language HeaderTypeToLanguage(this HeaderTypes headersType)
        {
            // Only RUNameHeader maps to Russian; every other header type falls back to English.
            return headersType switch
            {
                HeaderTypes.RUNameHeader => Language.RU,
                _ => Language.EN,
            };
        }

        public static Point ScreenToClient(this Control control, int x, int y)
        {
            NativeMethods.POINT pt = new() { X = x, Y = y };

            // Win32 ScreenToClient converts the point in place to coordinates relative to the
            // control's client area. Reading Handle creates the window handle if it does not exist
            // yet.
            NativeMethods.ScreenToClient(control.Handle, ref pt);

            return new Point(pt.X, pt.Y);
        }

        public static int[] GetSelectedIndices(this ListBox listBox)
        {
            try
            {
                return listBox.SelectedIndices.Cast<int>().ToArray();
            }
            // because in some cases, WinForms throws errors on selected index
            catch (IndexOutOfRangeException)
            {
                return listBox.SelectedIndices.Count > 1 ? new[] { listBox.SelectedIndices[0] } : Array.Empty<int>();
            }
        }

        public static VeryLightCache<RatingCacheItem> CreateRatingsCache(this IRatingsProvider ratingsProvider)
        {
            // The async call runs on the thread pool, so blocking on Result does not wait on the
            // caller's synchronization context. A failure surfaces here as an AggregateException.
            var ratings = Task.Run(async () => await ratingsProvider.GetRatingsExAsync()).Result;

            // Each rating is wrapped with its rating_id as ID and its code_name as Code, and the
            // second argument lists those two property names to the cache.
            return new VeryLightCache<RatingCacheItem>(ratings.Select(v => new RatingCacheItem { RatingItem = v, ID = v.rating_id, Code = v.code_name }), 
                new[] { nameof(RatingCacheItem.ID), nameof(RatingCacheItem.Code) });
        }

        /// <summary>
        /// Simplify getting comma delimited enum names from enum type
        /// </summary>
        /// <typeparam name="T">Enum type</typeparam>
        /// <returns>Comma delimited enum names</returns>
        public static string GetEnumNamesText<T>() where T : struct
        {
            // Enum.GetNames returns names ordered by their underlying values, not by declaration
            // order.
            return Enum.GetNames(typeof(T)).ToCommaDelimitedText();
        }

        /// <summary>
        /// To simplify explicit typecast
        /// </summary>
        public static T GetTagValue<T>(this Control control)
        {
            // A Tag of another type throws InvalidCastException; a null Tag throws
            // NullReferenceException when T is a value type.
            return (T)control.Tag;
        }

        /// <summary>
        /// Выполняет действие в потоке элемента управления; для уничтоженного элемента ничего не делает.
        /// </summary>
        public static void InvokeExt<T>(this T control, Action<T> action) where T : Control
        {
            // The disposal check comes first because Invoke on a disposed control throws.
            if (control.IsDisposed || control.Disposing)
                return;
            if (control.InvokeRequired)
                control.Invoke(action, control);
            else
                action(control);
        }

        /// <summary>
        /// Заполняет список значениями перечисления в порядке объявления: элемент строит createItem
        /// по значению и описанию, без него в список идет описание.
        /// </summary>
        public static void FillCombo<T>(this ComboBox combo, Func<T, string, object> createItem) where T : struct
        {
            // Clearing first lets the method be called again without duplicating items.
            combo.Items.Clear();
            // A createItem that returns null also falls back to the description.
            combo.Items.AddRange(EnumExtensions.GetEnumItems<T>().Select(v => createItem?.Invoke(v.Val, v.Descr) ?? v.Descr).ToArray());
        }

        /// <summary>
        /// Показывает направление сортировки стрелкой в заголовке колонки; у остальных колонок стрелка снимается.
        /// </summary>
        public static void SetSortIcon(this ListView listView, int column, SortOrder order)
        {
            foreach (ColumnHeader header in listView.Columns)
            {
                // Any earlier arrow and its space are stripped from every header, so repeated
                // calls never stack arrows. For example, "Name ▲" on the sorted column with
                // Descending becomes "Name ▼", and other columns lose their arrows.
                var text = header.Text.TrimEnd(' ', '▲', '▼');
                header.Text = header.Index == column && order != SortOrder.None
                    ? text + (order == SortOrder.Ascending ? " ▲" : " ▼")
                    : text;
            }
        }

        /// <summary>
        /// The pattern is anchored only at the end, so any text ending in letters followed by
        /// digits, each optionally preceded by a dollar sign, matches, such as "Sheet1!$A$1" or "XA1".
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex A1Validator = new(@"\$?[A-Z]+\$?\d+$", System.Text.RegularExpressions.RegexOptions.Compiled);
    }
}
