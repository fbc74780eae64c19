/*
 * Tree record for a board hierarchy that supplies its id, parent id, display name and a null fore
 * color through ITreeRecord and ITreeNodeStyle. IsLeaf starts as true.
 */
using System.Drawing;

namespace RennoTra.Models.UI
{
    public class MoexBoardTreeRecord : ITreeRecord, ITreeNodeStyle
    {
        const int BOARD_LEVEL_ID = 4;

        public bool IsLeaf { get; set; } = true;

        public MoexBoardTreeRecord(int level, string boardId, string name, string id, string parentId = null)
        {
            Level = level;
            BoardId = boardId;
            ParentId = parentId;
            // Name is fixed at construction: board 'B1' with name 'Main' gives 'B1 - Main', and a
            // null boardId gives ' - Main'. Changing BoardId later does not update Name.
            Name = boardId + " - " + name;
            Id = id;
        }

        public string BoardId { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
        public string Id { get; set; }

        public Color? GetForeColor()
        {
            return null;
        }

        public string GetId()
        {
            return Id;
        }

        public string GetName()
        {
            return Name;
        }

        public string GetParentId()
        {
            return ParentId;
        }

        public bool IsBoardLevel()
        {
            // Only level 4 counts as the board level; any other level returns false.
            return Level == BOARD_LEVEL_ID;
        }
    }
}
