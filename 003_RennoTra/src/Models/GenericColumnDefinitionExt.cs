/*
 * Helpers over column definitions: tooltip and caption text, widths, selecting columns from saved
 * setting codes, full codes along a tree's parent chain, and turning a flat list of tree columns
 * into a tree with group nodes. Selection puts a placeholder in place of each unknown code, so a
 * saved layout keeps its length and order. TryAddGroupNodes shares a code-keyed node dictionary
 * with its local SetParent, so each group node is created only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    public static class GenericColumnDefinitionExt
    {
        public static string GetToolTip<T>(this T column, HeaderTypes? headersType)
                   where T : BaseColumns
        {
            // The tooltip prefers the full name, then the short name, then the code. English is
            // used only for EngName, and Russian for any other or a null header type.
            return (headersType == HeaderTypes.EngName ?
                        column.FullNameEng ?? column.NameEng ?? column.Code :
                        column.FullNameRus ?? column.NameRus ?? column.Code);
        }


        public static IEnumerable<double?> GetWidths<T>(this IEnumerable<T> columns)
              where T : BaseColumns
        {
            return columns.Select(c => (c as BaseColumns)?.Width);
        }

        public static IEnumerable<T> GetSelected<T>(this IEnumerable<T> columns, IEnumerable<string> selected)
            where T : BaseColumns, new()
        {
            // With no saved selection, the default columns are returned, or every column when none
            // is marked default.
            if (!selected.HasAny())
            {
                if (!columns.Any(v => v.IsDefault)) return columns;

                return columns.Where(v => v.IsDefault);
            }

            // Each saved code keeps its position. A code with no matching column becomes a
            // placeholder: for example, "PRICE" gives code "PRICE?", DbColumn "PRICE" and English
            // name "PRICE (not found)".
            return selected.Select(f => columns.FirstOrDefault(d => d.IsEqualSetting(f)) ?? NotFoundColumn<T>(f)).NoNulls().ToList<T>();
        }

        private static T NotFoundColumn<T>(string code) where T : BaseColumns, new()
        {
            return new T { Code = code + "?", DbColumn = code, NameRus = code + " (не найдено)", NameEng = code + " (not found)" };
        }

        public static IEnumerable<String> GetCaptions<T>(this IEnumerable<T> columns, HeaderTypes? headersType = HeaderTypes.RusName)
            where T : BaseColumns
        {
            return columns.Select(f => (f as BaseColumns)?.GetHeader(headersType));
        }

        public static string GetFullCode(this BaseColumns column)
        {
            // A tree column's code is joined with its ancestors' codes from the root down using
            // "_". For example, "B" under "A" gives "A_B". Other columns return their own code.
            if (column is BaseTreeColumns treeItem)
            {
                List<String> lst = new List<String>();

                while (treeItem != null)
                {
                    lst.Insert(0, treeItem.Code);
                    treeItem = treeItem.Parent;
                }

                return string.Join("_", lst);
            }

            return column.Code;
        }

        public static IEnumerable<BaseColumns> TryAddGroupNodes(this IEnumerable<BaseColumns> leaves)
        {
            // An empty input, or one whose first item is not a tree column, is returned as a list
            // without building a tree.
            if (leaves.HasNothing() || !typeof(BaseTreeColumns).IsAssignableFrom(leaves.First().GetType()))
                return leaves.ToList();

            List<BaseTreeColumns> result = new List<BaseTreeColumns>();

            Dictionary<String, BaseTreeColumns> addedNodes = new Dictionary<String, BaseTreeColumns>();
            var list = leaves.Cast<BaseTreeColumns>().ToList();
            for (int i = 0; i < leaves.Count(); i++)
            {
                BaseTreeColumns item = list[i];
                item.IsLeaf = true;

                var CompanyInfoField = item as MetadataColumns; 
                if (CompanyInfoField?.SubGroup != null)
                {
                    // A column with a subgroup is hung under a subgroup node, which in turn hangs
                    // under the group node. Both nodes use their code as the name.
                    SetParent(SetParent(item, CompanyInfoField.SubGroup, CompanyInfoField.SubGroup), item.GroupCode, item.GroupCode);
                }
                else
                {
                    SetParent(item, item.GroupCode, item.GroupName);
                }

                result.Add(item);
                // Leaves are registered by code too, so a later group code equal to a leaf's code
                // reuses that leaf as the parent node.
                if (!addedNodes.ContainsKey(item.Code)) addedNodes.Add(item.Code, item);
            }

            // The result holds both leaves and group nodes, ordered by Russian name, and each
            // item's Order is set to its index in that order.
            return result.OrderBy(v => v.NameRus).ForEach((v, i) => v.Order = i);

            BaseTreeColumns SetParent(BaseTreeColumns currentNode, string parentCode, string parentName)
            {
                // A null group code creates no node and leaves the column at the top level.
                if (parentCode == null) return null;

                BaseTreeColumns parentItem = new() { Code = parentCode, NameRus = parentName ?? parentCode };

                // The first node created for a code is kept, so its name wins. A freshly built
                // duplicate is discarded.
                if (!addedNodes.ContainsKey(parentCode))
                {
                    result.Add(parentItem);
                    addedNodes.Add(parentCode, parentItem);
                }
                else
                {
                    parentItem = addedNodes[parentCode];
                }

                currentNode.Parent = parentItem;
                // The Contains check stops a column from being listed twice under the same parent.
                if (!parentItem.Children.Contains(currentNode)) parentItem.Children.Add(currentNode);

                return parentItem;
            }
        }
    }
}
