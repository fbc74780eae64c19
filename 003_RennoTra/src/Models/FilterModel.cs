/*
 * Holds a named group with an id, shown by its name, and the nodes of a filter expression tree.
 * Leaves wrap one FilterItem, and And and Or nodes hold lists of child expressions, so groups can
 * nest to any depth.
 */
using System.Collections.Generic;

namespace RennoTra.Models
{
    public class FieldGroup
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Returns Name unchanged, so a group without a name displays as null.
        /// </summary>
        public override string ToString() 
        {
            return Name;
        }
    }
    /* ---------------- узлы AST ---------------- */
    public abstract class FilterExpr { protected FilterExpr() { } }
    public sealed class FilterLeaf : FilterExpr
    {
        public FilterItem Item { get; }
        /// <summary>
        /// The item is stored without a null check.
        /// </summary>
        public FilterLeaf(FilterItem item) => Item = item;
    }
    public sealed class FilterAnd : FilterExpr
    {
        public IReadOnlyList<FilterExpr> Terms { get; }
        /// <summary>
        /// The list is stored as given, without copying or checking for null or empty.
        /// </summary>
        public FilterAnd(IReadOnlyList<FilterExpr> terms) => Terms = terms;
    }
    public sealed class FilterOr : FilterExpr
    {
        public IReadOnlyList<FilterExpr> Terms { get; }
        /// <summary>
        /// Like FilterAnd, the list is neither copied nor checked.
        /// </summary>
        public FilterOr(IReadOnlyList<FilterExpr> terms) => Terms = terms;
    }
}
