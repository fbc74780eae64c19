/*
 * General tree node holding content, code, name, description and an optional order. Children and
 * Parent are independent, so adding a child does not set its Parent. ToString returns Code.
 */
using System.Collections.Generic;

namespace RennoTra.Models
{
    public class TreeItem
    {
        public List<TreeItem> Children { get; } = new List<TreeItem>();
        public object Content { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public TreeItem Parent { get; set; }
        public int? Order { get; set; }

        public override string ToString()
        {
            return Code;
        }
    }

}
