/*
 * Adapts type tree records for tree display. Ids become strings, the Russian full name is the
 * label, and a parent id of 0 becomes null so the node is a root. The fore color is always null.
 */
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Models
{
    public class TypeTreeFieldsEx : TypeTreeFields, ITreeRecord, ITreeNodeStyle
    {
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
            return id_parent == 0 ? null : id_parent.ToString();
        }

        public System.Drawing.Color? GetForeColor()
        {
            return null;
        }

        [ProviderIgnore]
        public bool IsLeaf { get; set; } = true;
    }
}
