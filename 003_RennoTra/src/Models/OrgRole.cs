/*
 * Presents an organisation role as a tree record. RoleCode, ShortNameRus and ShortNameEng are
 * aliases over the inherited Code, NameRus and NameEng, so writing either name of a pair changes
 * the same value. A node's id falls back to the Russian name when there is no code. Its parent id
 * is GroupCode, and it sets no fore colour.
 */
using System;

namespace RennoTra.Models
{
    public class OrgRole : BaseGroupedColumns, ITreeRecord, ITreeNodeStyle
    {
        public string RoleCode
        {
            get => Code;
            set => Code = value;
        }

        public string ShortNameRus
        {
            get => NameRus;
            set => NameRus = value;
        }

        public string ShortNameEng
        {
            get => NameEng;
            set => NameEng = value;
        }

        public long? RoleId { get; set; }

        public string Bond { get; set; }
        public string Share { get; set; }
        public string Depo { get; set; }
        public string Fund { get; set; }
        public string Dfa { get; set; }

        public bool IsLeaf { get; set; }

        public string GetId()
        {
            // Example: Code null and NameRus "X" gives the id "X"; if both are null the id is
            // null.
            return Code ?? NameRus;
        }

        public string GetName()
        {
            // When Code.Is() is false, the Russian name gets a suffix saying the role has no code,
            // which matches the fallback in GetId.
            return Code.Is() ? NameRus : $"{NameRus} (у роли нет кода)";
        }

        public string GetParentId()
        {
            return GroupCode;
        }

        public System.Drawing.Color? GetForeColor()
        {
            return null;
        }
    }
}
