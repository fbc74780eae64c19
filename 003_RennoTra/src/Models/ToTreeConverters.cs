/*
 * Builds TreeItem hierarchies from column metadata and copies trees into TreeItem subtypes.
 * ConvertToTreeItems picks a layout from the runtime type of the first item. MetadataColumns
 * become group, subgroup and field levels; BaseGroupedColumns become group and field levels; any
 * other columns become a flat list. ConvertTo and To make a deep copy of a tree, node by node,
 * into a chosen subclass and point each Parent link at the new nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    /// <summary>
    /// Методы для конвертации в TreeItem
    /// </summary>
    public static class ToTreeConverters
    {
        /// <summary>
        /// Конвертация в дерево
        /// </summary>
        public static List<TreeItem> ConvertToTreeItems<T>(this IEnumerable<T> items) where T : BaseColumns
        {
            // Empty or missing input returns an empty list, which also keeps First below from
            // throwing.
            if (items.HasNothing()) return new List<TreeItem>();
            // Only the first item's type decides the layout; OfType then drops any later item that
            // is not of that type.
            if (typeof(MetadataColumns).IsAssignableFrom(items.First().GetType()))
                return items.OfType<MetadataColumns>().FintoolFieldsToTree();
            if (typeof(BaseGroupedColumns).IsAssignableFrom(items.First().GetType()))
                return items.OfType<BaseGroupedColumns>().GroupedColumnsToTree();
            return items.Select(v => new TreeItem
            {
                Code = v.Code,
                Name = v.NameRus,
                Description = v.FullNameRus,
                Content = v,
                Order = v.Order
            }).ToList();
        }
        
        private static List<TreeItem> GroupedColumnsToTree(this IEnumerable<BaseGroupedColumns> items)
        {
            // Distinct works on the (code, name) pair. For items A(g1,"G"), B(g1,"G") and
            // C(g2,"H") this gives two groups, g1 holding A and B. The same code under two
            // different names would give two group nodes. Group nodes get no Order.
            return items.Select(v => new ValueTuple<string, string>(v.GroupCode, v.GroupName)).Distinct().Select(v =>
            {
                var gr = new TreeItem
                {
                    Code = v.Item1, Name = v.Item2
                };
                // Children are selected by GroupCode alone, keep their own Order, and point Parent
                // at their group node.
                gr.Children.AddRange(items.Where(f => f.GroupCode == v.Item1).Select(f =>
                    new TreeItem
                    {
                        Code = f.Code,
                        Name = f.NameRus,
                        Description = f.FullNameRus,
                        Parent = gr,
                        Content = f,
                        Order = f.Order
                    }));
                return gr;
            }).ToList();
        }

        private static List<TreeItem> FintoolFieldsToTree(this IEnumerable<MetadataColumns> fields)
        {
            return fields.Select(v => v.GroupCode).Distinct().Select(v =>
            {
                var gr = new TreeItem { Code = v, Name = v };
                // Inside each group, every distinct non-null SubGroup becomes a node that holds
                // the fields matching both that group and that subgroup.
                gr.Children.AddRange(fields.Where(f => f.GroupCode == v).Select(f => f.SubGroup).Distinct().NoNulls().Select(f =>
                {
                    var sgr = new TreeItem { Code = f, Name = f, Parent = gr };
                    sgr.Children.AddRange(fields.Where(l => l.GroupCode == v && l.SubGroup == f).Select(l =>
                        new TreeItem { Code = l.Code, Name = l.NameRus, Description = l.FullNameRus, Parent = sgr, Content = l }));
                    return sgr;
                }));
                // Fields whose SubGroup is none are attached straight to the group only when the
                // group has no subgroup nodes. Otherwise such fields are left out. Leaves built
                // here carry no Order.
                if (gr.Children.Count == 0)
                {
                    gr.Children.AddRange(fields.Where(f => f.GroupCode == v && f.SubGroup.IsNone()).Select(f =>
                        new TreeItem { Code = f.Code, Name = f.NameRus, Description = f.FullNameRus, Parent = gr, Content = f }));
                }
                return gr;
            }).ToList();
        }

        /// <summary>
        /// Конвертация из TreeItems в конечные значения
        /// </summary>
        /// <typeparam name="T">Тип конечного значения</typeparam>
        /// <param name="items">Список TreeItems</param>
        public static List<T> ConvertTo<T>(this IEnumerable<TreeItem> items) where T : TreeItem, new()
        {
            return items.Select(v => v.To<T>()).ToList();
        }

        /// <summary>
        /// Конвертация TreeItem в конечные значения
        /// </summary>
        /// <typeparam name="T">Тип конечного значения</typeparam>
        /// <param name="v">TreeItem</param>
        /// <param name="parent">Родительский узел, для реккурсивной конвертации</param>
        internal static T To<T>(this TreeItem v, T parent = null) where T : TreeItem, new()
        {
            // Children are not set here; they are added afterwards so that each copied child can
            // take this new item as its Parent.
            var item = new T
            {
                Code = v.Code,
                Name = v.Name,
                Description = v.Description,
                Parent = parent,
                Content = v.Content,
                Order = v.Order
            };
            // Copies children depth-first, passing the new node down as their parent. The root's
            // Parent is the argument, which is null when called from ConvertTo.
            item.Children.AddRange(v.Children.Select(c => c.To(item)));
            return item;
        }

    }
}
