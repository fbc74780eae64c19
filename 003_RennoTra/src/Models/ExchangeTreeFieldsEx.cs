/*
 * Adapts exchange tree rows to a generic tree node. The row's id, its Russian full name and its
 * parent id are given as strings.
 */
using Efir.DataHub.Models.Models.Info;
using System.Drawing;

namespace RennoTra.Models
{
    public class ExchangeTreeFieldsEx : ExchangeTreeFields, ITreeRecord, ITreeNodeStyle
    {
        /// <summary>
        /// Starts as true, so a node counts as a leaf until something sets it to false.
        /// </summary>
        public bool IsLeaf { get; set; } = true;

        public string GetId()
        {
            return id.ToString();
        }

        public string GetName()
        {
            return fullname_rus;
        }

        public string GetParentId()
        {
            // A parent id of 0 is reported as null, meaning no parent. For example, id_parent 15
            // gives "15" and id_parent 0 gives null.
            if (id_parent != 0)
                return id_parent.ToString();

            return null;
        }

        public Color? GetForeColor()
        {
            // No custom color is ever supplied.
            return null;
        }
    }
}
